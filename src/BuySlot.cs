/*
 * A shop row. DressMe fills the info and price labels and shows the cash or coin icon. It calls
 * Start itself, so the labels are found even when it runs before Unity's Start.
 */
using UnityEngine;

public class BuySlot : MonoBehaviour {

	public GameObject info;
	public GameObject price;
	public GameObject coin_icon;
	public GameObject cash_icon;
	
	
	private UILabel _info;
	private UILabel _price;
	
	// Use this for initialization
	void Start () {
		_info = info.GetComponent<UILabel>();
		_price = price.GetComponent<UILabel>();
	}
	
	public void DressMe(string info_s, string price_s, string icon_s)	{
		Start();
		_info.text 	= info_s;
		_price.text = price_s;
		
		// Any value other than "cash" or "coins" leaves both icons as they were.
		if (icon_s == "cash") {
			cash_icon.SetActive(true);
			coin_icon.SetActive(false);
		}else if (icon_s == "coins") {
			cash_icon.SetActive(false);
			coin_icon.SetActive(true);
		}

	}

	
	
}
