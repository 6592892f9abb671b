/*
 * Runs Card and TableWithCardsBlitz inside a blitz scene that TestScenes opens with a fixed deck.
 * Engine.RunSeconds and RunFrames move time forward, so deals, animations and delayed cures finish
 * before the asserts run. Most tests start from the Table helper, then look up cards by their
 * scene names CardN and sprites by their hierarchy paths. The state sits in scene objects and in
 * the LevelModel and AppModel singletons. For that reason, a test that needs level data first
 * initialises a library level with InitLevelData and installs it in LevelModel.Instance.level.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CardTests
{
	/// <summary>
	/// Opens the scene with no login data and the deck A,2,3,K,Q,5, then runs four seconds. The
	/// Animations test shows the deal is still paused at 1 s and finished by 2.1 s, so four seconds
	/// leaves every card landed.
	/// </summary>
	static TableWithCardsBlitz Table()
	{
		TestScenes.Open("blitz", null, "A,2,3,K,Q,5");
		Engine.RunSeconds(4f);
		return GameObject.Find("TableBlitz").GetComponent<TableWithCardsBlitz>();
	}

	static Card C(int i)
	{
		return GameObject.Find("Card" + i).GetComponent<Card>();
	}

	static UISprite Sprite(string path)
	{
		return GameObject.Find(path).GetComponent<UISprite>();
	}

	[Fact]
	public void CardState_FaceColourCoverUncoverAndHighlight()
	{
		TableWithCardsBlitz table = Table();
		Card a = C(0);
		// The expected sprite names show the rule: the big face sprite is num_big_ plus the face,
		// and the colour sprite is color_ plus the number.
		a.ApplyFace("K");
		a.ApplyColor(2);
		Assert.Equal("num_big_K", Sprite("Card0/card_face/face_num_big").spriteName);
		Assert.Equal("color_2", Sprite("Card0/card_face/color_left").spriteName);
		// GetMainProperties returns an editable MainCardProperties that can be pushed to another
		// card. C(1) receives face Q and highlight mode from it.
		MainCardProperties mcp = a.GetMainProperties();
		Assert.Equal("K", mcp.face);
		Assert.Equal(2, mcp.color);
		mcp.face = "Q";
		mcp.highlight_mode = true;
		C(1).SetMainProperties(mcp);
		Assert.Equal("Q", C(1).getFace());
		Assert.True(C(1).GetMainProperties().highlight_mode);

		// In this deal C(2) starts face down and inactive and shows the back sprite.
		// UncoverNextCard(2) flips it, enables its collider bc and switches to the front sprite.
		Card covered = C(2);
		Assert.False(covered.face_visible);
		Assert.False(covered.activated);
		Assert.Equal("card_back_bg", Sprite("Card2/front").spriteName);
		table.UncoverNextCard(2);
		Assert.True(covered.face_visible && covered.activated && covered.bc.enabled);
		Assert.Equal("card_front_bg", Sprite("Card2/front").spriteName);

		a.TurnHighlight(true);
		Assert.True(a.highlight.enabled);
		// AddCoveringCard returns the new cover count, here 1. Being covered takes away
		// activation, collider and highlight in the same call.
		Assert.Equal(1, a.AddCoveringCard());
		Assert.False(a.activated || a.bc.enabled || a.highlight.enabled);
	}

	[Fact]
	public void Obstacles_WaxCobwebWoodSandKeyAndCures()
	{
		Table();
		Card wax = C(0);
		// Wax deactivates the card. After CureWax, activation returns only after one frame, the
		// wax child is removed and a wax_cure_anim child is left in its place.
		wax.TurnWax(true);
		Assert.False(wax.activated);
		wax.CureWax();
		Engine.RunFrames(1);
		Assert.True(wax.activated);
		Assert.Null(GameObject.Find("Card0/wax"));
		Assert.NotNull(GameObject.Find("Card0/wax_cure_anim"));

		// Cobweb leaves the card active; the Activation test relies on this too. The cure plays a
		// knife animation, and Cobweb() turns false somewhere between 0.1 s and 0.3 s.
		wax.TurnCobweb(true);
		Assert.True(wax.activated);
		wax.CureCobweb();
		Assert.NotNull(GameObject.Find("Card0/knife_anim"));
		Engine.RunSeconds(0.1f);
		Assert.True(wax.Cobweb());
		Engine.RunSeconds(0.2f);
		Assert.False(wax.Cobweb());
		Assert.Null(GameObject.Find("Card0/cobweb"));
		Assert.True(wax.activated);

		Card wood = C(1);
		// Wood pieces stack. With pieces 1 and 2 added, curing piece 2 leaves the card inactive,
		// and only curing piece 1 activates it.
		wood.AddWood(1);
		wood.AddWood(2);
		Assert.False(wood.activated);
		Assert.NotNull(GameObject.Find("Card1/card_face/wood/wood_2"));
		wood.CureWood(2);
		Assert.False(wood.activated);
		wood.CureWood(1);
		Assert.True(wood.activated);
		Engine.RunSeconds(2f);
		Assert.Null(GameObject.Find("Card1/card_face/wood/wood_1"));
		// TurnWood(3) replaces the shown pieces: wood_2 is gone at once and wood_3 appears within
		// 0.3 s.
		wood.TurnWood(3);
		Assert.False(wood.activated);
		Assert.Null(GameObject.Find("Card1/card_face/wood/wood_2"));
		Engine.RunSeconds(0.3f);
		Assert.NotNull(GameObject.Find("Card1/card_face/wood/wood_3"));
		// CureAllWood works against the current level, so a library level is initialised and
		// installed first. The card is freed after the 0.5 s delay. Two seconds later wood_1 is
		// gone while wood_3 is still present.
		LevelModel.Instance.level = AppModel.Instance.levels_library[2];
		LevelModel.Instance.level.InitLevelData();
		wood.CureAllWood(0.5f);
		Assert.False(wood.IsWoodMode() || wood.activated);
		Engine.RunSeconds(0.6f);
		Assert.True(wood.activated);
		Engine.RunSeconds(2f);
		Assert.Null(GameObject.Find("Card1/card_face/wood/wood_1"));
		Assert.NotNull(GameObject.Find("Card1/card_face/wood/wood_3"));

		Card sand = C(2);
		// The card is uncovered first, so sand is the only thing blocking it. CureSand activates
		// the card at once, and the sand sprite has faded to alpha 0 one second later.
		C(2).UncoverCard();
		sand.TurnSand(true);
		Assert.False(sand.activated);
		sand.CureSand();
		Assert.True(sand.activated);
		Engine.RunSeconds(1f);
		Assert.Equal(0f, Sprite("Card2/sand/sand").color.a);

		Card key = C(3);
		key.UncoverCard();
		// Key, wild, booster, ice cure, goal and viewfinder marks all sit on one card without
		// deactivating it. The booster replaces the big face sprite, TurnIceCure adds one to
		// LevelModel.iceCures, and the false argument leaves the viewfinder unanimated.
		key.KeyMode(true);
		key.WildMode(true);
		key.SetBooster("bomb");
		key.TurnIceCure(true);
		key.turnGoal(true);
		key.ViewfinderMode(true, false);
		Assert.False(GameObject.Find("Card3/viewfinder").GetComponent<ViewFinderManager>().Animated);
		Assert.NotNull(GameObject.Find("Card3/goal/goal"));
		Assert.True(key.activated);
		Assert.NotNull(GameObject.Find("Card3/key/key"));
		Assert.NotNull(GameObject.Find("Card3/card_face/wild"));
		Assert.Equal("booster_bomb", Sprite("Card3/card_face/face_num_big").spriteName);
		Assert.Equal(1, LevelModel.Instance.iceCures);
	}

	[Fact]
	public void Animations_DropLandFallFadeDisapMatchShakeTint()
	{
		// Opens the scene directly so the deal itself can be watched. At 1 s the first card has
		// landed on its iks/igrek spot and is active, while the last card is still moving and the
		// level is paused. By 2.1 s every card has landed and play is unpaused.
		TestScenes.Open("blitz", null, "A,2,3,K,Q,5");
		Card first = C(0), fade = C(1), last = C(5);
		Engine.RunSeconds(1f);
		Assert.True(LevelModel.Instance.paused);
		Assert.Equal(new Vector3(first.iks, first.igrek, 0f), first.transform.localPosition);
		Assert.True(first.activated);
		Assert.NotEqual(new Vector3(last.iks, last.igrek, 0f), last.transform.localPosition);
		Engine.RunSeconds(1.1f);
		Assert.False(LevelModel.Instance.paused);
		Assert.Equal(new Vector3(last.iks, last.igrek, 0f), last.transform.localPosition);

		// With zero delay, FallDown and FadeAway keep their objects active through 0.3 s and
		// deactivate them by 1.1 s.
		first.FallDown(0f);
		fade.FadeAway(0f);
		Engine.RunSeconds(0.3f);
		Assert.True(first.gameObject.activeSelf && fade.gameObject.activeSelf);
		Engine.RunSeconds(0.8f);
		Assert.False(first.gameObject.activeSelf || fade.gameObject.activeSelf);

		Card gone = C(2);
		// CardDisap shows flying points of 20 by default and 100 when its third argument is true.
		// The card is deactivated within a second.
		gone.CardDisap(false);
		Assert.Equal("20", GameObject.Find("card_disap_anim/flying_points").GetComponent<UILabel>().text);
		Engine.RunSeconds(1f);
		Assert.False(gone.gameObject.activeSelf);
		C(3).CardDisap(false, 0, true);
		Assert.Equal("100", GameObject.Find("card_disap_anim/flying_points").GetComponent<UILabel>().text);

		// CardMatchAnim shows LevelModel.scoreLastAdded, so the test sets that value to 7 first.
		LevelModel.Instance.scoreLastAdded = 7;
		Card card = GameObject.Find("Card4").GetComponent<Card>();
		card.CardMatchAnim();
		Assert.Equal("7", GameObject.Find("card_match_anim/flying_points").GetComponent<UILabel>().text);

		// ShakeMe tilts the card around z. A second later the card is back at exactly its own rot
		// angle.
		card.ShakeMe();
		Engine.RunSeconds(0.1f);
		Assert.NotEqual(0f, card.transform.localRotation.eulerAngles.z);
		Engine.RunSeconds(1f);
		Assert.Equal(Quaternion.Euler(0f, 0f, card.rot), card.transform.localRotation);

		// GrayMe tints the front sprite gray. After GrayMe(false), BlackMe tints it to 0.3 grey.
		card.GrayMe();
		Engine.RunSeconds(0.1f);
		Assert.Equal(Color.gray, card.card_front_pf.color);
		card.GrayMe(false);
		card.BlackMe();
		Engine.RunSeconds(0.1f);
		Assert.Equal(new Color(0.3f, 0.3f, 0.3f, 1f), card.card_front_pf.color);
	}

	[Fact]
	public void BlitzTable_LandsSelectsAndAnswers()
	{
		TableWithCardsBlitz table = Table();
		// Show lists a card's sprites. Face-up Card0 shows its A, while face-down Card2 has no
		// card_face entry at all. A press on Card0 raises CardSelected with that card.
		Assert.Contains("face_num_big sprite=num_big_A", TestScenes.Show("Card0"));
		Assert.DoesNotContain("card_face", TestScenes.Show("Card2"));
		Card selected = null;
		table.CardSelected += c => selected = c;
		Program.Press(GameObject.Find("Card0"), 0f);
		Assert.Same(C(0), selected);

		// Each list asks whether any listed face pairs with a playable card. K pairs with the A in
		// C(0), and 3 pairs with the 2, but neither 7 nor 9 pairs with anything. Once C(0) is
		// deactivated, K no longer pairs.
		Assert.True(table.CheckMovePossibility(new List<string> { "K" }));
		Assert.True(table.CheckMovePossibility(new List<string> { "7", "3" }));
		Assert.False(table.CheckMovePossibility(new List<string> { "7", "9" }));
		C(0).Deactivate();
		Assert.False(table.CheckMovePossibility(new List<string> { "K" }));

		// In this deal the horizontal explosives give C(1) and the vertical ones give C(4) and
		// C(5). Once those two are killed, the vertical list becomes C(2) and C(3). CheckTimeLine
		// turns true when C(0) and C(1) are killed, and CheckGameOver only when all six are.
		Assert.Equal(new List<Card> { C(1) }, table.AddExplosivesHorizontal());
		Assert.Equal(new List<Card> { C(4), C(5) }, table.AddExplosivesVertical());
		Assert.False(table.CheckTimeLine());
		C(0).killed = true;
		C(1).killed = true;
		Assert.True(table.CheckTimeLine());
		C(4).killed = true;
		C(5).killed = true;
		Assert.Equal(new List<Card> { C(2), C(3) }, table.AddExplosivesVertical());
		Assert.Equal(2, table.RemainingCards());
		Assert.False(table.CheckGameOver());
		C(2).killed = true;
		C(3).killed = true;
		Assert.True(table.CheckGameOver());
	}

	[Fact]
	public void BlitzLevel_LinesKeysAndTimeLine()
	{
		// The scene's own TableBlitz is disabled and BlitzScene.Build lays out twelve cards from
		// library level 4. That level is initialised and installed before the build reads it.
		TestScenes.Open("blitz", null, "A");
		LevelVO level = AppModel.Instance.levels_library[4];
		level.InitLevelData();
		LevelModel.Instance.level = level;
		GameObject.Find("TableBlitz").SetActive(false);
		TableWithCardsBlitz table = BlitzScene.Build("A,2,3,4,5,6,7,8,9,10,J,Q".Split(','));
		Engine.RunSeconds(3f);
		// After three seconds C(3) is active, C(4) is face down and C(11) has one card over it.
		// The key cards are C(7) and C(11), and C(4) is drawn below C(0), with C(8) below C(4).
		Assert.True(C(3).activated && !C(4).face_visible && C(11).Over_cards == 1);
		Assert.True(C(7).IsKeyMode() && C(11).IsKeyMode() && !C(6).IsKeyMode());
		Assert.True(C(4).min_depth < C(0).min_depth && C(8).max_depth < C(4).min_depth);
		table.DisableKeyCards();
		Assert.False(C(7).IsKeyMode() || C(11).IsKeyMode());
		// Killing the first four cards does not finish the timeline; killing the first eight does.
		for (int i = 0; i < 4; i++)
		{
			C(i).killed = true;
		}
		Assert.False(table.CheckTimeLine());
		for (int i = 4; i < 8; i++)
		{
			C(i).killed = true;
		}
		Assert.True(table.CheckTimeLine());
	}

	[Fact]
	public void Activation_BlockedByCoverWaxInfectedSandIceWood_NotCobwebOrKey()
	{
		// Activate is refused while a card is covered, waxed, infected, sanded, iced or wooded,
		// but cobweb and key mode do not block it. C(0) is both waxed and covered, so curing the
		// wax keeps it inactive until UncoverCard.
		Table();
		C(0).TurnWax(true);
		C(1).TurnInfected(true);
		C(0).AddCoveringCard();
		C(2).UncoverCard();
		C(2).TurnSand(true);
		C(3).UncoverCard();
		C(3).TurnIce(true);
		C(4).UncoverCard();
		C(4).AddWood(1);
		C(5).UncoverCard();
		C(5).TurnCobweb(true);
		C(5).KeyMode(true);
		for (int i = 0; i < 6; i++)
		{
			C(i).Activate();
		}
		Assert.False(C(0).activated || C(1).activated || C(2).activated || C(3).activated || C(4).activated);
		Assert.True(C(5).activated);
		C(0).CureWax();
		Assert.False(C(0).activated);
		C(0).UncoverCard();
		Assert.True(C(0).activated);
		C(1).CureInfected();
		Assert.True(C(1).activated);
	}

	[Fact]
	public void ShowFace_RefusesToHideAnUncoveredCard()
	{
		Table();
		Card up = C(0);
		up.TurnHighlight(true);
		// ShowFace(false) on an uncovered card keeps the face visible and only drops the
		// highlight. With both extra flags true, the face is hidden, initially_face_visible is
		// cleared and card_face is removed. A covered card shown with ShowFace(true) can be hidden
		// again.
		up.ShowFace(false);
		Assert.True(up.face_visible);
		Assert.False(up.highlight.enabled);
		Assert.Equal("card_front_bg", Sprite("Card0/front").spriteName);
		up.ShowFace(false, true, true);
		Assert.False(up.face_visible || up.initially_face_visible);
		Assert.Null(GameObject.Find("Card0/card_face"));
		C(2).ShowFace(true);
		C(2).ShowFace(false);
		Assert.False(C(2).face_visible);
	}

	[Fact]
	public void Ice_CuresInLayers_AllAtOnce_EventOutsideTutorial()
	{
		Table();
		// Ice takes two cures. The first changes the sprite to ice_1 and raises no event. The
		// second activates the card and raises one deactivate_cure event carrying
		// BOOST_CURE_ALL_FROZEN.
		List<GameEventArgs> events = new List<GameEventArgs>();
		LevelModel.Instance.DataUpdate += e => events.Add(e);
		Card ice = C(0);
		ice.TurnIce(true);
		ice.CureIce();
		Assert.False(ice.activated);
		Assert.Equal("ice_1", Sprite("Card0/ice/ice").spriteName);
		Assert.Empty(events);
		ice.CureIce();
		Assert.True(ice.activated);
		Assert.Equal("deactivate_cure", events[0].action);
		Assert.Equal(AppConfig.BOOST_CURE_ALL_FROZEN, events[0].action_value);

		C(1).TurnIce(true);
		// CureIce with all and true frees C(1) at once. With an empty type C(2) stays blocked, and
		// neither call adds a second event.
		C(1).CureIce("all", true);
		Assert.True(C(1).activated);
		C(2).UncoverCard();
		C(2).TurnIce(true);
		C(2).CureIce("", true);
		Assert.False(C(2).activated);
		Assert.Single(events);
	}

	[Fact]
	public void SetDepth_LayerOrderAsItsCommentGives()
	{
		Table();
		Card card = C(0);
		// SetDepth(10) stacks the layers upward from the base: highlight 10, front 11, number
		// background 12, big face 13, wax 14 and wax circle 15. max_depth is one past the top
		// layer, 16, and delta_depth is max minus base, 16 − 10 = 6.
		card.TurnWax(true);
		card.SetDepth(10);
		Assert.Equal(10, card.highlight.depth);
		Assert.Equal(11, card.card_front_pf.depth);
		Assert.Equal(12, Sprite("Card0/card_face/num_front_bg").depth);
		Assert.Equal(13, Sprite("Card0/card_face/face_num_big").depth);
		Assert.Equal(14, Sprite("Card0/wax/wax").depth);
		Assert.Equal(15, Sprite("Card0/wax/wax_circle").depth);
		Assert.Equal(16, card.max_depth);
		Assert.Equal(6, card.delta_depth);

		card = C(1);
		// The ice-cure sprite goes one below the base, at 9. The key takes 14, after the face,
		// which gives max_depth 15.
		card.TurnIceCure(true);
		card.KeyMode(true);
		card.SetDepth(10);
		Assert.Equal(9, Sprite("Card1/ice_cure/ice_cure").depth);
		Assert.Equal(14, Sprite("Card1/key/key").depth);
		Assert.Equal(15, card.max_depth);
	}

	[Fact]
	public void CompareCards_PairsOneApartAndWrapsKingAce()
	{
		// CompareCards is true for faces one rank apart in either order, with K and A counted as
		// adjacent. Equal faces, a gap of two and A–Q are all false.
		CardOperations ops = new CardOperations();
		Assert.True(ops.CompareCards("K", "A"));
		Assert.True(ops.CompareCards("A", "K"));
		Assert.True(ops.CompareCards("10", "J"));
		Assert.True(ops.CompareCards("2", "A"));
		Assert.False(ops.CompareCards("A", "Q"));
		Assert.False(ops.CompareCards("5", "5"));
		Assert.False(ops.CompareCards("3", "5"));
	}
}
