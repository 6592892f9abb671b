using UnityEngine;

/// <summary>
/// Cobweb obstacle of a card (prefab part).
/// </summary>
public class Cobweb : MonoBehaviour {

	public GameObject cobweb_pf;
}
