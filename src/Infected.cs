using UnityEngine;

/// <summary>
/// Infection obstacle of a card (prefab part).
/// </summary>
public class Infected : MonoBehaviour {

	public GameObject infected_pf;
}
