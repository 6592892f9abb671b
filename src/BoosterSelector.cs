/*
 * A booster choice tile in an NGUI menu. Start subscribes to this object's ClickSender holds and,
 * outside tablet mode, enlarges the backgrounds and collider. Init reads item_name, already_owned
 * and tablet_mode, so they need setting before it runs; it then shows either the price or the
 * check mark and picks the icon sprite. Holding the tile opens a price tip from the item library
 * and text lookups, and the "up" hold ClickSender sends when a long press ends removes it. GrayMe
 * switches the same owned or priced look that Init sets, and GrayBoosterSprites dims the parts
 * instead.
 */
using UnityEngine;

public class BoosterSelector : MonoBehaviour {
	
	public GameObject tip_pf;
	public GameObject bg;
	public UISprite booster_icon;
	public UISprite coin_icon;
	public UILabel label;
	public UISprite selected_bg;
	public UISprite box_bg;
	public GameObject qty_txt_go;
	public UISprite booster_plus_2;
	public GameObject price_go;
	public GameObject checkbox_go;
	
	[HideInInspector]
	public string item_name;
	
	[HideInInspector]
	public bool already_owned;

	[HideInInspector]
	public bool tablet_mode;
	
	private GameObject _tip_go;
	
	void Start () {
		ClickSender cs = this.gameObject.GetComponent<ClickSender>();
		cs.MouseHold += OnMouseHold;
		
		if (!tablet_mode) {
			if (selected_bg != null) {
				// Widens by 1.2 and heightens by 1.4, so a 100 by 50 highlight becomes 120 by 70.
				selected_bg.gameObject.transform.localScale = new Vector3(selected_bg.gameObject.transform.localScale.x*1.2f, selected_bg.gameObject.transform.localScale.y*1.4f,1f);
			}

			if (bg != null) {
				bg.transform.localScale = new Vector3(bg.transform.localScale.x * 1.2f, bg.transform.localScale.y * 1.4f, 1f);
				// The collider is sized from the already enlarged background, so a 120 by 70
				// background gives a 132 by 84 hit area.
				this.gameObject.GetComponent<BoxCollider>().size = new Vector3(bg.transform.localScale.x * 1.1f, bg.transform.localScale.y * 1.2f, 1f);
			}
		}

	}
	
	public void Init(){
		NGUITools.SetActive(this.gameObject, true);
		
		// The price or check mark toggles only when selected_bg is assigned; without it neither
		// branch changes anything.
		if (already_owned) {
			if (selected_bg != null) {
				selected_bg.enabled = true;
				NGUITools.SetActive(price_go, false);
				NGUITools.SetActive(checkbox_go, true);
				coin_icon.enabled = false;
				label.enabled = false;
			}
			
		}else{
			if (selected_bg != null) {
				selected_bg.enabled = false;
				NGUITools.SetActive(price_go, true);
				NGUITools.SetActive(checkbox_go, false);
				coin_icon.enabled = true;
				label.enabled = true;
			}
		}
		
		
		// An item name matching none of these keeps whatever sprite the icon already had.
		if (item_name == "take_away_cards") {
			booster_icon.spriteName = "booster_icon_frog";	
		}
		
		if (item_name == "extra_joker") {
			booster_icon.spriteName = "booster_icon_joker";
		}
		
		if (item_name == "show_all_cards") {
			booster_icon.spriteName = "booster_icon_rhino";
		}
		
		if (item_name == "extra_cards") {
			booster_icon.spriteName = "booster_icon_5_cards";
		}
		
		if (item_name == "remove_selected_card") {
			booster_icon.spriteName = "booster_icon_vulture";
		}

		if (item_name == "extra_time") {
			booster_icon.spriteName = "booster_icon_extra_time";
		}

		// Resizes the icon to its sprite's pixel size, so the 1.4 enlargement has to come after it
		// or it would be undone.
		booster_icon.MakePixelPerfect();	

		if (!tablet_mode) {
			booster_icon.transform.localScale *= 1.4f;
		}
		
	}
	
	public void InitForTutorial(){
		if (label != null) {
			label.text = "0";	
		}
		
	}
	
	/// <summary>
	/// The first hold creates the tip; while a tip exists, only an event whose action is "up"
	/// removes it.
	/// </summary>
	private void OnMouseHold(ClickSenderEvent cse) {
		
		if (_tip_go == null) {
			_tip_go = NGUITools.AddChild(this.gameObject,tip_pf);
			TipPrice mtip = _tip_go.GetComponent<TipPrice>();

			ItemVO itemVO = AppModel.Instance.items_library[item_name];
			// Text keys are built from the item name, so "extra_joker" looks up
			// "booster_extra_joker" and "info_extra_joker".
			string title_text 	= TextUtil.Instance.GetText("booster_"+itemVO.name);
			string price_text 	= "" + itemVO.price;
			string info_text 	= TextUtil.Instance.GetText("info_"+itemVO.name);

			// The tip is placed 70 units above the tile.
			mtip.DressMe(title_text, price_text, info_text, new Vector3(0f, 70f, 0f));
			mtip.ShowIcon("coin");
		}else {
			
			if (cse.action == "up") {
				HideTip();
			}
			
		}
	}
	
	private void HideTip() {
		Destroy(_tip_go);
		// Clearing the reference lets the next hold build a new tip.
		_tip_go = null;
	}
	
	public void SetQty(int qty){
		
	}
	
	public void GrayBoosterSprites(bool b){
		
		// Passing true dims each assigned part to half alpha; false restores full alpha.
		float coef = 1.0f;
		if (b) {
			coef = 0.5f;
		}
		if (bg != null) {
			bg.GetComponent<UISprite>().alpha = coef;	
		}
		if (booster_icon != null) {
			booster_icon.GetComponent<UISprite>().alpha = coef;
		}
		if (coin_icon != null) {
			coin_icon.GetComponent<UISprite>().alpha = coef;
		}
		if (label != null) {
			label.GetComponent<UILabel>().alpha = coef;
		}
		
	}
	
	
	public void GrayMe(bool b){
		if (b) {
			if (selected_bg != null) {
				selected_bg.enabled = true;
			}
			
			if (box_bg != null) {
				box_bg.enabled = false;
			}
			
			// Unlike Init, these are not null-checked, so coin_icon and label must be assigned
			// before GrayMe is called.
			coin_icon.enabled = false;
			label.enabled = false;
			NGUITools.SetActive(price_go, false);
			NGUITools.SetActive(checkbox_go, true);
		}else{
			if (selected_bg != null) {
				selected_bg.enabled = false;
			}

			if (box_bg != null) {
				box_bg.enabled = true;
			}

			coin_icon.enabled = true;
			label.enabled = true;
			NGUITools.SetActive(price_go, true);
			NGUITools.SetActive(checkbox_go, false);
		}
	}
}
