using UnityEngine;

/// <summary>
/// Key shown on a key card (prefab part).
/// </summary>
public class KeyIcon : MonoBehaviour {

	public UISprite key_sprite;
}
