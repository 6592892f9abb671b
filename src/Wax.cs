using UnityEngine;

/// <summary>
/// Wax obstacle of a card (prefab part). wax_pf is a direct child of this container, so Card finds
/// this component through wax_pf's parent.
/// </summary>
public class Wax : MonoBehaviour {

	public UISprite wax_pf;
	public UISprite wax_circle;
	public UISprite wax_decor_b;
	public UISprite wax_decor_t;
	public UISprite wax_decor_l;
	public UISprite wax_decor_r;
}
