using UnityEngine;

public class BuyLifeSlot : MonoBehaviour {

	public GameObject info;
	public GameObject price;
	public UISprite background;
	public UISprite icon;
	
	private UILabel _info;
	private UILabel _price;
	
	// Use this for initialization
	void Start () {
		_info = info.GetComponent<UILabel>();
		_price = price.GetComponent<UILabel>();
	}
	
	/// <summary>
	/// Calls Start itself so the labels are fetched even if DressMe runs before Unity's Start.
	/// </summary>
	public void DressMe(string info_s, string price_s)	{
		Start();
		_info.text 	= info_s;
		_price.text = price_s;
		
		// Undoes what Disable may have left from an earlier use: the collider off and the half alpha.
		this.gameObject.GetComponent<BoxCollider>().enabled = true;
		this.icon.alpha = 1;
		this.background.alpha = 1;
		this._info.alpha = 1;
		this._price.alpha = 1;
		
	}
	
	
	/// <summary>
	/// Turns off the collider so the slot cannot be clicked, and dims it.
	/// </summary>
	public void Disable(){
		this.gameObject.GetComponent<BoxCollider>().enabled = false;
		this.icon.alpha = 0.5f;
		this.background.alpha = 0.5f;
		this._info.alpha = 0.5f;
		this._price.alpha = 0.5f;
	}


}
