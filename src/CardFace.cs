using UnityEngine;
using System.Collections;

/// <summary>
/// The face of a card (prefab part of Card): the number sprites, the colour sprites, the wild
/// picture, the uncovered mark and the wood pieces. Sprite names carry the face ("num_big_A",
/// "num_small_A") and the colour ("color_2").
/// </summary>
public class CardFace : MonoBehaviour {

	public Card card;
	public UISprite face_num_big;
	public UISprite face_num_small_left;
	public UISprite face_num_small_right;
	public UISprite color_left;
	public UISprite color_right;
	public UISprite num_front_bg;
	public UISprite wild;
	public UISprite uncovered_pf;
	public CardWood cardWood;
	public int max_depth;

	string _face;
	int _color;

	public void SetFace(string face){
		_face = face;
		face_num_big.spriteName = "num_big_" + face;
		face_num_small_left.spriteName = "num_small_" + face;
		face_num_small_right.spriteName = "num_small_" + face;
	}

	public string getFace(){
		return _face;
	}

	public void ApplyColor(int color){
		_color = color;
		color_left.spriteName = "color_" + color;
		color_right.spriteName = "color_" + color;
	}

	public int getColor(){
		return _color;
	}

	public void WildMode(bool b){
		NGUITools.SetActive(wild.gameObject, b);
	}

	public void UncoverPartOfCard(bool b){
		NGUITools.SetActive(uncovered_pf.gameObject, b);
	}

	/// <summary>
	/// A booster card shows the booster in place of the big number.
	/// </summary>
	public void BoosterMode(string booster){
		face_num_big.spriteName = "booster_" + booster;
	}

	public void ActivateFace(){
		UISprite[] sprites = Sprites();
		for(int i=0; i<sprites.Length; i++){
			sprites[i].color = Color.white;
		}
	}

	/// <summary>
	/// Greys the face as Card.Deactivate greys the front.
	/// </summary>
	public void DeactivateFace(){
		UISprite[] sprites = Sprites();
		for(int i=0; i<sprites.Length; i++){
			sprites[i].color = new Color(0.75f,0.75f,0.75f);
		}
	}

	/// <summary>
	/// From the given depth up: the number background at d, the numbers and colours at d+1, the wild
	/// picture, the uncovered mark and the wood pieces at d+2, which is the top, max_depth.
	/// </summary>
	public void SetDepth(int d){
		num_front_bg.depth = d;
		face_num_big.depth = d + 1;
		face_num_small_left.depth = d + 1;
		face_num_small_right.depth = d + 1;
		color_left.depth = d + 1;
		color_right.depth = d + 1;
		wild.depth = d + 2;
		uncovered_pf.depth = d + 2;
		for(int i=0; i<cardWood.woods.Length; i++){
			cardWood.woods[i].GetComponent<UISprite>().depth = d + 2;
		}
		max_depth = d + 2;
	}

	/// <summary>
	/// The face sprites fade out over 0.5 s after the delay, as the card does.
	/// </summary>
	public void FadeAway(float delay){
		UISprite[] sprites = Sprites();
		for(int i=0; i<sprites.Length; i++){
			TweenAlpha tw = TweenAlpha.Begin(sprites[i].gameObject, 0.5f, 0f);
			tw.delay = delay;
		}
	}

	/// <summary>
	/// Tints the face as Card.DimMe tints the card.
	/// </summary>
	public void DimMe(bool b){
		Color cur_color = b? new Color(0.7f, 0.7f, 0.7f, 1f) : Color.white;
		UISprite[] sprites = Sprites();
		for(int i=0; i<sprites.Length; i++){
			TweenColor.Begin(sprites[i].gameObject, 0.01f, cur_color);
		}
	}

	/// <summary>
	/// Shows the first pieces of wood one by one.
	/// </summary>
	public IEnumerator TurnWood(int pieces){
		for(int i=0; i<pieces; i++){
			NGUITools.SetActive(cardWood.woods[i].gameObject, true);
			yield return new WaitForSeconds(0.1f);
		}
	}

	UISprite[] Sprites(){
		return new UISprite[]{num_front_bg, face_num_big, face_num_small_left, face_num_small_right, color_left, color_right, wild};
	}
}
