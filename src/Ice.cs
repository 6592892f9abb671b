using UnityEngine;

/// <summary>
/// Ice obstacle of a card (prefab part), in layers: each Cure takes layers off, and the sprite shows
/// how many are left ("ice_2", "ice_1").
/// </summary>
public class Ice : MonoBehaviour {

	public GameObject ice_pf;

	int _layers = 2;

	/// <summary>
	/// Takes n layers off. True once the last layer is gone.
	/// </summary>
	public bool Cure(int n){
		_layers -= n;
		if(_layers < 1){
			return true;
		}
		ice_pf.GetComponent<UISprite>().spriteName = "ice_" + _layers;
		return false;
	}

	/// <summary>
	/// The ice breaks away: its sprite fades out.
	/// </summary>
	public void CureAnim(){
		TweenAlpha.Begin(ice_pf, 0.5f, 0f);
	}
}
