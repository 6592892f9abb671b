using UnityEngine;

/// <summary>
/// The tip shown while a booster is held: its title, price and info, and a currency icon.
/// </summary>
public class TipPrice : MonoBehaviour {

	public UILabel  title_txt;
	public UILabel  price_txt;
	public UILabel  info_txt;
	public UISprite icon;

	public void DressMe(string title, string price, string info, Vector3 position) {
		title_txt.text = title;
		price_txt.text = price;
		info_txt.text = info;

		transform.localPosition = position;
	}

	public void ShowIcon(string icon_name) {
		icon.spriteName = icon_name;
		icon.MakePixelPerfect();
	}
}
