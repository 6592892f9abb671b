using UnityEngine;

/// <summary>
/// Sand obstacle of a card (prefab part).
/// </summary>
public class Sand : MonoBehaviour {

	public GameObject sand_pf;
}
