using UnityEngine;

/// <summary>
/// Wax cure marker of a card (prefab part).
/// </summary>
public class WaxCure : MonoBehaviour {

	public UISprite wax_cure_pf;
}
