/*
 * Displays a named sprite on this object's UISprite, sized to its pixel dimensions.
 */
using UnityEngine;

public class CardBody : MonoBehaviour {	

	public CardBody(){}

	
	public void ShowCard( string body ){

		UISprite sprite = gameObject.GetComponent<UISprite>();
		if(sprite != null){
			sprite.spriteName = body;
			sprite.MakePixelPerfect();
		}
	}

}
