/*
 * Shows a chosen booster's icon in a pre-level slot, building the sprite name from the booster
 * name and tablet_mode. Lock and Unlock swap the slot background between its disabled and normal
 * sprite and alpha.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoosterSlot : MonoBehaviour {
	
	public UISprite boosterIcon;
	public UISprite lockedSprite;
	public UISprite backgroundSprite;

	public bool tablet_mode;
	
	private Dictionary<string,GameObject> _boosters;
	
	void Init() {
		
	}
	
	public void ShowBooster(string booster_name) {
		boosterIcon.enabled = true;
		boosterIcon.spriteName = GetSpriteName(booster_name);
		boosterIcon.MakePixelPerfect();
	}
	
	/// <summary>
	/// The name starts as "pre_level_" and gets one suffix, plus "_mobile" outside tablet mode, so
	/// BOOST_EXTRA_TIME on a phone gives "pre_level_time_15_mobile". Several boosters share the
	/// joker or five-card sprite, and an unmatched name leaves just "pre_level_" or
	/// "pre_level__mobile".
	/// </summary>
	string GetSpriteName(string booster_name){
		string spriteName = "pre_level_";
		if (booster_name == AppConfig.BOOST_EXTRA_CARDS) {
			spriteName += "add_5_cards";
		}
		
		if (booster_name == AppConfig.BOOST_EXTRA_JOKER) {
			spriteName += "joker";
		}
		
		if (booster_name == AppConfig.BOOST_SAVE_CARD) {
			spriteName += "save_card";
		}
		
		if (booster_name == AppConfig.BOOST_WILD_CARD) {
			spriteName += "wild";
		}
		
		if (booster_name == AppConfig.BOOST_EXTRA_TIME) {
			spriteName += "time_15";
		}
		
		if (booster_name == "start_with_joker") {
			spriteName += "joker";
		}
		
		if (booster_name == "unlock_all_slotes") {
			spriteName += "unlock_slotes";
		}
		
		if (booster_name == "add_jokers") {
			spriteName += "joker";
		}
		
		if (booster_name == "add_cards_and_joker") {
			spriteName += "add_5_cards";	
		}

		if (!tablet_mode) {
			spriteName += "_mobile";
		}
		
		
		return spriteName;
	}
	
	public void ShowQuantity(int quant) {
		
	}
	
	public void HideBooster() {
		boosterIcon.enabled = false;
	}
	
	public void Lock() {
		backgroundSprite.spriteName = "selected_booster_bg_disabled";
		backgroundSprite.alpha = 0.5f;
	}
	
	public void Unlock() {
		backgroundSprite.spriteName = "selected_booster_bg";
		backgroundSprite.alpha = 1.0f;
		
	}
}
