using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the cards of a blitz table. The cards lie in rows (the level's lines, 3 without a blitz
/// level), filled from the top row down; each card covers the card under it in the next row, so
/// only the top row starts face up. Row 0 is the top row. The level's key_card ids carry keys, and
/// its timelines is the number of rows above the time line.
/// </summary>
public class TableCardsContainerBlitz : MonoBehaviour {

	public int min_depth;
	public int max_depth;
	public List<Card> key_cards = new List<Card>();

	List<Card> _cards = new List<Card>();
	int _lines = 3;
	int _in_line;
	int _timelines = 1;

	/// <summary>
	/// One card per face, made from the prefab as a child of this container, named "Card" + id.
	/// Each card gets its resting spot (iks, igrek), its depth (lower rows lower, a row starting
	/// above the top layer of the row under it) and starts one screen height above that spot, so
	/// StartAnimation drops it in.
	/// </summary>
	public void AddCards(string [] faces, GameObject prefab){
		int key_card_1 = -1;
		int key_card_2 = -1;
		LevelVO level = LevelModel.Instance.level;
		if(level!=null && level.mode == "blitz"){
			_lines = level.lines;
			key_card_1 = level.key_card_1;
			key_card_2 = level.key_card_2;
			_timelines = level.timelines;
		}
		_in_line = (faces.Length + _lines - 1) / _lines;

		TableWithCards table = transform.parent.GetComponent<TableWithCards>();
		float step_x = AppConfig.Instance.card_width * AppConfig.Instance.dialogsMulty;
		float step_y = AppConfig.Instance.card_height / 2f * AppConfig.Instance.dialogsMulty;

		_cards.Clear();
		key_cards.Clear();
		for(int i=0; i<faces.Length; i++){
			GameObject go = NGUITools.AddChild(gameObject, prefab);
			go.name = "Card" + i;
			Card card = go.GetComponent<Card>();
			card.id = i;
			card.table = table;
			card.AddCardFace(faces[i]);

			card.iks = (i % _in_line - (_in_line - 1) / 2f) * step_x;
			card.igrek = ((_lines - 1) / 2f - i / _in_line) * step_y;
			go.transform.localPosition = new Vector3(card.iks, card.igrek + Screen.height, 0f);

			card.childs_ids = new List<int>();
			if(i + _in_line < faces.Length){
				card.childs_ids.Add(i + _in_line);
			}
			_cards.Add(card);
		}

		//Depths from the bottom row up.
		int row_depth = min_depth;
		for(int line = _lines - 1; line >= 0; line--){
			int top = row_depth;
			for(int i = line * _in_line; i < (line + 1) * _in_line && i < _cards.Count; i++){
				Card card = _cards[i];
				card.depth = row_depth;
				card.SetDepth(row_depth);
				if(i == key_card_1 || i == key_card_2){
					card.KeyMode(true);
					key_cards.Add(card);
				}
				if(card.max_depth > top){
					top = card.max_depth;
				}
			}
			row_depth = top + 1;
		}
		max_depth = row_depth - 1;

		for(int i=0; i<_cards.Count; i++){
			if(i >= _in_line){
				_cards[i].AddCoveringCard();
			}
			_cards[i].ShowFace(i < _in_line, true, true);
		}
	}

	public Card GetCard(int i){
		return _cards[i];
	}

	public int CardsQuantity(){
		return _cards.Count;
	}

	public Card[] Cards(){
		return _cards.ToArray();
	}

	/// <summary>
	/// Cards face up and not killed.
	/// </summary>
	public List<Card> VisibleCards(){
		List<Card> visible = new List<Card>();
		for(int i=0; i<_cards.Count; i++){
			if(_cards[i].face_visible && !_cards[i].killed){
				visible.Add(_cards[i]);
			}
		}
		return visible;
	}

	/// <summary>
	/// The cards not killed in a row; -1 gives the lowest row that still has cards.
	/// </summary>
	public List<Card> GetCardsLine(int line){
		if(line == -1){
			for(int i=0; i<_cards.Count; i++){
				if(!_cards[i].killed){
					line = i / _in_line;
				}
			}
		}
		List<Card> line_cards = new List<Card>();
		for(int i=0; i<_cards.Count; i++){
			if(i / _in_line == line && !_cards[i].killed){
				line_cards.Add(_cards[i]);
			}
		}
		return line_cards;
	}

	/// <summary>
	/// Over when no card is left.
	/// </summary>
	public bool CheckGameOver(){
		return RemainingCards() == 0;
	}

	/// <summary>
	/// True when every row above the time line is cleared.
	/// </summary>
	public bool CheckTimeLine(){
		for(int i=0; i<_cards.Count && i < _timelines * _in_line; i++){
			if(!_cards[i].killed){
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Cards not killed.
	/// </summary>
	public int RemainingCards(){
		int remaining = 0;
		for(int i=0; i<_cards.Count; i++){
			if(!_cards[i].killed){
				remaining++;
			}
		}
		return remaining;
	}
}
