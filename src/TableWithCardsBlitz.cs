/*
 * A Blitz card table built on TableWithCards. BuildMe must run first, since it fetches the
 * TableCardsContainerBlitz, has it add one card per face, and forwards each card's MouseOver as
 * CardSelected. ShowCardsAnimation pauses the level and, only on its first call after a build,
 * starts every card's entry animation with staggered delays. Most other methods pass straight
 * through to the container, such as game-over, timeline and remaining-card checks, or filter its
 * cards, such as move checks and the lists of open cards.
 */
using UnityEngine;
using System.Collections.Generic;

public class TableWithCardsBlitz : TableWithCards
{
	public GameObject table_cards_container;
	public GameObject card_cont_pf;
	public GameObject hud_game;
	public int min_depth;
	public int max_depth;
	private TableCardsContainerBlitz _tcc_cs;
	private Card [] _cards;
	private int _cards_quantity = 5;
	private List<CardProperties> _cards_properties;
	private bool _start_animation_finished = false;
	
	public delegate void SendEvent(Card this_card);
	public event SendEvent CardSelected;
	
	public void BuildMe(string [] faces)
	{
		_start_animation_finished = false;
		_cards_quantity = faces.Length;
		
		
		_tcc_cs = table_cards_container.GetComponent<TableCardsContainerBlitz>();
		// The container's cards start one depth above this table's min_depth, and max_depth is
		// read back from it after the cards are added.
		_tcc_cs.min_depth = this.min_depth+1;
		
		_tcc_cs.AddCards(faces, card_cont_pf);
		// The count comes from faces.Length, so the container must hold at least that many cards
		// after AddCards.
		for (int i = 0; i < _cards_quantity; i++)
		{
			Card tmp_card = _tcc_cs.GetCard(i);
			tmp_card.MouseOver += SelectedCard;
		}
		
		HUDGameBlitz hgba = hud_game.GetComponent<HUDGameBlitz>();
		
		
		max_depth = _tcc_cs.max_depth;
		
	}
	
	public void ShowCardsAnimation()
	{
		// The level is paused on every call, even when the animation has already run.
		LevelModel.Instance.PauseLevel(true);
		if (!_start_animation_finished)
		{
			// Spreads the start delays so the last card finishes when the table animation ends: a
			// 2s table, 0.5s card and 6 cards give 0.3s steps, the last card starting at 1.5s. A
			// single card starts at once.
			float total_delay = (AppConfig.Instance.Start_table_animation_duration - AppConfig.Instance.Start_single_card_animation_duration) / Mathf.Max(_tcc_cs.CardsQuantity() - 1, 1);
			int counted = _tcc_cs.CardsQuantity();
			
			for (int i = 0; i < _cards_quantity; i++)
			{
				// Only the last card gets true as StartAnimation's second argument.
				if (i == _cards_quantity - 1)
				{
					_tcc_cs.GetCard(i).StartAnimation(total_delay*i, true);
				}
				else
				{
					_tcc_cs.GetCard(i).StartAnimation(total_delay*i);
				}
			}
		}
		// Set after the loop so later calls skip the animation until BuildMe resets it.
		_start_animation_finished = true;
	}
	
	public bool Start_animation_finished {
		get {return _start_animation_finished;}
	}
	
	private void SelectedCard(Card selected_card)
	{
		if (CardSelected != null )
		{
			CardSelected(selected_card);
		}
	}
	
	public void UncoverNextCard(int card_id)
	{
		Card tmp_card = _tcc_cs.GetCard(card_id);
		tmp_card.UncoverCard();
	}
	
	public bool CheckGameOver()
	{
		return _tcc_cs.CheckGameOver();
	}
	
	public bool CheckMissedMove(string card_face)
	{
		bool res = false;
		return res;
	}
	
	/// <summary>
	/// Returns true at the first pair where an activated visible card matches a given value under
	/// CompareCards; an empty list of values gives false.
	/// </summary>
	public bool CheckMovePossibility(List<string> open_cards_values)
	{
		CardOperations card_operations = new CardOperations();
		
		List<Card> open_cards = _tcc_cs.VisibleCards();
		
		string card_value;
		bool result;
		for (int i = 0; i < open_cards_values.Count; i++)
		{
			card_value = open_cards_values[i];
			for(int j = 0; j < open_cards.Count; j++)
			{
				if (open_cards[j].activated)
				{
					result = card_operations.CompareCards(card_value, open_cards[j].getFace());
					if (result)
					{
						return true;
					}
				}
				
				
			}
		}
		return false;
	}
	
	public List<Card> AddExplosivesHorizontal()
	{
		
		Card [] all_cards = _tcc_cs.Cards();
		Card card;
		List<Card> opened_cards = new List<Card>();
		for (int i = 0; i < all_cards.Length; i++)
		{
			card = all_cards[i];
			// Keeps cards that are activated and not killed, in the container's array order; the
			// result is a new list of the same cards.
			if (!card.killed && card.activated)
			{
				opened_cards.Add(card);
			}
		}
		
		
		
		List<Card> result_cards = new List<Card>();
		for (int i = 0; i < opened_cards.Count; i++)
		{
			card = opened_cards[i];
			result_cards.Add(card);
		}
		return result_cards;
	}
	
	public List<Card> AddExplosivesVertical()
	{
		return _tcc_cs.GetCardsLine(-1);
	}

	public void SetDepth(int my_depth) {
		// Only changes min_depth, which the next BuildMe hands to the container.
		min_depth = my_depth;
	}

	public void DisableKeyCards()
	{
		
		// Turns off key mode on every card in the container's key list.
		for(int i = 0; i < _tcc_cs.key_cards.Count; i++)
		{
			Card card = _tcc_cs.key_cards[i];
			card.KeyMode(false);
		}
	}
	
	public bool CheckTimeLine()
	{
		bool is_over = _tcc_cs.CheckTimeLine();
		return is_over;
	}
	
	public int RemainingCards()
	{
		return _tcc_cs.RemainingCards();
		
	}
	
	public void PointsAnim(Card c, double points)
	{
	}
}
