using UnityEngine;

/// <summary>
/// Points that rise over a card (prefab part): a label.
/// </summary>
public class FlyingPoints : MonoBehaviour {

	public void DressMe(string text){
		UILabel label = gameObject.GetComponent<UILabel>();
		label.text = text;
	}
}
