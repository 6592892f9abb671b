/*
 * A treasure chest marker. Awake scales its label by the dialog multiplier. Lock and Unlock hide
 * and show the chest, Open and Close swap its sprite, and Descripion writes star progress toward
 * the chest.
 */
using UnityEngine;

public class Chest : MonoBehaviour {
	
	public UISprite sprite;
	public UILabel label_txt;
	
	// Use this for initialization
	void Awake () {
		label_txt.transform.localPosition *= AppConfig.Instance.dialogsMulty;
		label_txt.transform.localScale *= AppConfig.Instance.dialogsMulty;
	}
	
	public void Lock()
	{
		NGUITools.SetActive(this.gameObject, false);
	}
	
	public void Unlock(){
		NGUITools.SetActive(this.gameObject, true);
		sprite.MakePixelPerfect();
	}
	
	public void Open()
	{
		sprite.spriteName = "chest_opened";
		sprite.MakePixelPerfect();
	}
	
	public void Close()
	{
		sprite.spriteName = "chest_closed";
		sprite.MakePixelPerfect();
	}
	
	public void Descripion(int treasure_stars)
	{
		
		// Progress is capped at the target: 7 of 10 stars shows "7/10", while 12 stars shows
		// "10/10".
		if (PlayerModel.Instance.player.overall_stars < treasure_stars) {
			label_txt.text = "" + PlayerModel.Instance.player.overall_stars + "/" + treasure_stars;	
		}else {
			label_txt.text = "" + treasure_stars + "/" + treasure_stars;	
		}

	}
}
