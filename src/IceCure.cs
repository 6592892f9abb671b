using UnityEngine;

/// <summary>
/// Ice cure marker of a card (prefab part).
/// </summary>
public class IceCure : MonoBehaviour {

	public GameObject ice_cure_pf;
}
