/*
 * Drives the map and blitz scenes through TestScenes and the Engine clock, then checks named scene
 * objects (labels, sprites, tints, colliders) against PlayerModel and the game server's cash. Each
 * test opens a scene on a freshly parsed copy of the server state file, sometimes edited first
 * (streak days, bonus flag, cash, lives, gifts, user type), so no edit carries over to another
 * test. Paid billing answers are switched on only inside try/finally, so tests that follow still
 * get unpaid answers. The helpers look objects up by path through F, and Assert.Null(F(...))
 * relies on F returning null for an object that is absent.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using Prime31;
using UnityEngine;
using Xunit;

// Pop-ups, shops, boosters, HUD and tutorial pieces, driven as the start's typed commands do.
public class PanelsTests
{
	/// <summary>
	/// The HUD cash label is read after credits to show that the HUD follows the player model, not
	/// only the model itself.
	/// </summary>
	private const string CashLabel = "HUD/CashIcon/cash_label";
	private const string Gifts = "HUD/GiftsButton/gifts_counter";

	/// <summary>
	/// Each call parses the state file again, so edits stay local to one test. For example, Data(2,
	/// true) asks for a two-day streak with the daily bonus shown.
	/// </summary>
	private static JsonNode Data(int days = 3, bool bonus = false)
	{
		JsonNode data = TestScenes.Data();
		data["consecutiveDays"] = days;
		data["isBonus"] = bonus;
		return data;
	}

	private static void Map() => TestScenes.Open("map", Data());

	private static GameObject F(string path) => GameObject.Find(path);

	private static void Click(string path) => Program.Press(F(path), 0f);

	private static string Text(string path) => F(path).GetComponent<UILabel>().text;

	private static string Sprite(string path) => F(path).GetComponent<UISprite>().spriteName;

	private static Color Tint(string path) => F(path).GetComponent<UIWidget>().color;

	private static bool Checked(string path) => F(path).GetComponent<UICheckbox>().isChecked;

	private static int Cash() => PlayerModel.Instance.player.cash;

	/// <summary>
	/// Reads cash from the login reply's player object, so server-side state can be compared with
	/// the local PlayerModel cash.
	/// </summary>
	private static int ServerCash() => (int)((Amf.Amf3Object)GameServer.Instance.Login()["player"])["cash"];

	/// <summary>
	/// The child is named so that path lookups such as "sender/label" can find it.
	/// </summary>
	private static T Add<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = NGUITools.AddChild(parent);
		go.name = name;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// The clock runs for one second before ShowPanel and one second after it, so the map and then
	/// the panel are in place when the asserts run.
	/// </summary>
	private static void OpenShop(string id, JsonNode data = null)
	{
		TestScenes.Open("map", data ?? Data());
		Engine.RunSeconds(1f);
		F("PopUpsController").SendMessage("ShowPanel", id);
		Engine.RunSeconds(1f);
	}

	[Fact]
	public void DailyBonusSlidesInTellsTheServerAndCollectCreditsTheDay()
	{
		// At a two-day streak the panel starts offset to the right after three frames and reaches
		// x = 0 within a second.
		TestScenes.Open("map", Data(2, true));
		Engine.RunFrames(3);
		Assert.True(F("bonus_daily").transform.localPosition.x > 0f);
		Engine.RunSeconds(1f);
		Assert.Equal(0f, F("bonus_daily").transform.localPosition.x);
		// Slot 2 and the collect button both show 200. The server already holds 40 + 200 = 240,
		// while local cash stays at 40 until collect is pressed.
		Assert.Equal("200", Text("bonus_daily/slot_2/label_3_txt"));
		Assert.Equal("200", Text("collect_btn/label_2"));
		Assert.Equal(240, ServerCash());
		Assert.Equal(40, Cash());

		// Collecting brings local cash and the HUD label up to the server's 240 and removes the
		// panel.
		Click("bonus_daily/collect_btn");
		Engine.RunSeconds(1f);
		Assert.Equal(240, Cash());
		Assert.Equal("240", Text(CashLabel));
		Assert.Null(F("bonus_daily"));
	}

	[Fact]
	public void DailyBonusGreysDaysPastTheStreakWhichStopsAtFive()
	{
		TestScenes.Open("map", Data(2, true));
		Engine.RunSeconds(1f);
		Assert.Equal(Color.white, Tint("bonus_daily/slot_2"));
		Assert.Equal(Color.gray, Tint("bonus_daily/slot_3"));
		Assert.Equal(Color.gray, Tint("bonus_daily/slot_5/label_3_txt"));

		// A nine-day streak is clamped to slot 5: that slot is white and the button offers 500.
		TestScenes.Open("map", Data(9, true));
		Engine.RunSeconds(1f);
		Assert.Equal(Color.white, Tint("bonus_daily/slot_5"));
		Assert.Equal("500", Text("collect_btn/label_2"));
	}

	[Fact]
	public void CashShopShowsPacksSixToTenAndUnpaidBillingCreditsNothing()
	{
		// The consumed count is taken first because earlier tests may have added entries. The
		// unpaid path must leave it unchanged.
		int consumed = GoogleIAB.consumed.Count;
		OpenShop("buy_cash");
		Assert.Equal("10", Text("buy_cash/slot_1/info"));
		Assert.Equal("400", Text("buy_cash/slot_5/info"));
		Assert.Equal("$19.99", Text("buy_cash/slot_5/price"));
		Assert.Equal("Buy now", Text("buy_cash/buy_btn/label"));
		Assert.True(Checked("buy_cash/slot_1"));

		// The slots act as a single choice, so selecting slot 3 unchecks slot 1.
		Click("buy_cash/slot_3");
		Assert.True(Checked("buy_cash/slot_3"));
		Assert.False(Checked("buy_cash/slot_1"));

		Click("buy_cash/buy_btn");
		// After an unpaid answer, the connection_problem pop-up shows, no waiting pop-up remains,
		// the shop stays open and neither side's cash moves.
		Engine.RunSeconds(1.5f);
		Assert.NotNull(F("PopUpsController/connection_problem"));
		Assert.Null(F("PopUpsController/waiting"));
		Assert.NotNull(F("buy_cash"));
		Assert.Equal(40, Cash());
		Assert.Equal(40, ServerCash());
		Assert.Equal(consumed, GoogleIAB.consumed.Count);
	}

	[Fact]
	public void CashShopPaidOnlyByTheTestsCallIsVerifiedConsumedAndCredited()
	{
		// Tests share one world, so the paid answer is reset in finally even if opening or
		// clicking throws.
		try
		{
			GoogleIAB.AnswerPaidForTest(true);
			OpenShop("buy_cash");
			Click("buy_cash/slot_3");
			Click("buy_cash/buy_btn");
			Engine.RunSeconds(1.5f);
		}
		finally
		{
			GoogleIAB.AnswerPaidForTest(false);
		}
		// Slot 3 credits 70, so 40 becomes 110. The last consumed id is PRODUCT_ID with "8"
		// appended.
		Assert.Equal(110, Cash());
		Assert.Equal("110", Text(CashLabel));
		Assert.Equal(110, ServerCash());
		Assert.Equal(AppConfig.Instance.PRODUCT_ID + "8", GoogleIAB.consumed[GoogleIAB.consumed.Count - 1]);
		Assert.Null(F("buy_cash"));
		Assert.Null(F("PopUpsController/connection_problem"));
	}

	[Fact]
	public void CoinsShopWhitensTheSelectedIconAndUnpaidClosesWithNothing()
	{
		OpenShop("buy_coins");
		Assert.Equal("20000", Text("buy_coins/slot_5/info"));
		Assert.Equal(Color.white, Tint("buy_coins/slot_1/icon"));
		Assert.NotEqual(Color.white, Tint("buy_coins/slot_2/icon"));

		// Two frames are run before the tint is checked, so the newly selected icon is white and
		// slot 1's icon no longer is.
		Click("buy_coins/slot_2");
		Engine.RunFrames(2);
		Assert.Equal(Color.white, Tint("buy_coins/slot_2/icon"));
		Assert.NotEqual(Color.white, Tint("buy_coins/slot_1/icon"));

		Click("buy_coins/buy_btn");
		Engine.RunSeconds(1.5f);
		Assert.Null(F("buy_coins"));
		Assert.Equal(40, Cash());
		Assert.Equal(40, ServerCash());
		// An unpaid coins purchase closes the shop with no credit and leaves buyAfterCoinsPurchase
		// false.
		Assert.False(AppModel.Instance.buyAfterCoinsPurchase);
	}

	[Fact]
	public void CoinsShopPaidBySignedInUserCreditsSendsStatsAndMarksTheBuy()
	{
		JsonNode data = Data();
		data["userType"] = "fb";
		// Console output is captured so the stats line can be found, and it is restored in finally
		// along with the billing answer.
		TextWriter output = System.Console.Out;
		StringWriter printed = new StringWriter();
		try
		{
			GoogleIAB.AnswerPaidForTest(true);
			System.Console.SetOut(printed);
			OpenShop("buy_coins", data);
			Click("buy_coins/slot_2");
			Click("buy_coins/buy_btn");
			Engine.RunSeconds(1.5f);
		}
		finally
		{
			GoogleIAB.AnswerPaidForTest(false);
			System.Console.SetOut(output);
		}
		// Slot 2 credits 1200, so 40 becomes 1240 on both sides, and the same amount appears in
		// the printed stats line.
		Assert.Equal(1240, Cash());
		Assert.Equal(1240, ServerCash());
		Assert.Contains("[SendStats_purchase_award] [coins] 1200", printed.ToString());
		Assert.True(AppModel.Instance.buyAfterCoinsPurchase);
		Assert.Null(F("buy_coins"));
	}

	[Fact]
	public void PreLevelPanelsPickBoostersByTheirLooksAndTheTutorialCountsSteps()
	{
		Map();
		Engine.RunSeconds(1f);
		Click("Level13");
		Engine.RunFrames(1);
		// Level13 opens pre_level_puzzle with six booster selectors. Joker shows a coin price and
		// no checkbox, while extra cards shows a checkbox and no price.
		Assert.Equal(6, F("pre_level_puzzle").GetComponentsInChildren<BoosterSelector>().Length);
		Assert.Equal("booster_icon_joker", Sprite("booster_extra_joker/booster_icon"));
		Assert.Equal("booster_icon_5_cards", Sprite("booster_extra_cards/booster_icon"));
		Assert.NotNull(F("booster_extra_joker/price/coin_icon"));
		Assert.Null(F("booster_extra_joker/checkbox"));
		Assert.NotNull(F("booster_extra_cards/checkbox"));
		Assert.Null(F("booster_extra_cards/price"));
		Assert.Equal(1.4f, F("booster_extra_joker/booster_icon").transform.localScale.x, 3);

		// GrayMe(false) swaps the checkbox for a price label, and GrayBoosterSprites(true) halves
		// the icon's alpha.
		F("booster_extra_cards").SendMessage("GrayMe", false);
		Assert.NotNull(F("booster_extra_cards/price/label"));
		Assert.Null(F("booster_extra_cards/checkbox"));
		F("booster_extra_cards").SendMessage("GrayBoosterSprites", true);
		Assert.Equal(0.5f, F("booster_extra_cards/booster_icon").GetComponent<UISprite>().alpha);

		// Each tutorial click raises stepsDone by one, and the first one also hides box_1's
		// renderer.
		PreLevelTutorialPanelManager tutorial = F("pre_level_puzzle").GetComponent<PreLevelTutorialPanelManager>();
		Click("pre_level_puzzle/tutorial_boxes");
		Assert.Equal(1, tutorial.stepsDone);
		Assert.False(F("pre_level_puzzle/tutorial_boxes/box_1").GetComponent<Renderer>().enabled);
		Click("pre_level_puzzle/tutorial_circle");
		Assert.Equal(2, tutorial.stepsDone);

		F("PopUpsController").SendMessage("ShowPanel", "pre_level_puzzle_tablet");
		// The tablet panel keeps the icon at unit scale, against 1.4 in the phone panel.
		Assert.Equal(Vector3.one, F("pre_level_puzzle_tablet/booster_extra_joker/booster_icon").transform.localScale);
	}

	[Fact]
	public void BuySlotsDressWithTheirCurrencyIcon()
	{
		OpenShop("buy_cash");
		Assert.NotNull(F("buy_cash/slot_1/cash_icon"));
		Assert.Null(F("buy_cash/slot_1/coin_icon"));
		F("buy_cash/slot_1").GetComponent<BuySlot>().DressMe("7", "$7", "coins");
		Assert.Equal("7", Text("buy_cash/slot_1/info"));
		Assert.Null(F("buy_cash/slot_1/cash_icon"));
		Assert.NotNull(F("buy_cash/slot_1/coin_icon"));
	}

	[Fact]
	public void LifePanelSlotsDressAndADisabledOneDimsAndTakesNoClicks()
	{
		JsonNode data = Data();
		// With zero lives, the Level13 click brings up the life panel whose slot is tested below.
		data["player"]["lives"] = 0;
		TestScenes.Open("map", data);
		Engine.RunSeconds(1f);
		Click("Level13");
		Engine.Send(F("life/slot_1"), "DressMe", new[] { "1 life", "9" });
		Assert.Equal("1 life", Text("life/slot_1/info"));
		Assert.Equal("9", Text("life/slot_1/price"));
		// Disable turns off the slot's collider and halves its icon alpha. Dressing it again
		// restores full alpha and the collider.
		F("life/slot_1").SendMessage("Disable");
		Assert.False(F("life/slot_1").GetComponent<BoxCollider>().enabled);
		Assert.Equal(0.5f, Tint("life/slot_1/icon").a);
		Engine.Send(F("life/slot_1"), "DressMe", new[] { "2 lives", "15" });
		Assert.Equal(1f, Tint("life/slot_1/background").a);
		Assert.True(F("life/slot_1").GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void HudCashLabelFollowsThePlayersCash()
	{
		JsonNode data = Data();
		data["player"]["cash"] = 77;
		TestScenes.Open("map", data);
		Engine.RunFrames(2);
		Assert.Equal("77", Text(CashLabel));
		// Updated() is what pushes the new cash to the label. The HUD is then switched off and on
		// to check that the label still follows.
		PlayerModel.Instance.player.cash = 90;
		PlayerModel.Instance.Updated();
		Assert.Equal("90", Text(CashLabel));

		GameObject hud = F("HUD");
		hud.SetActive(false);
		hud.SetActive(true);
		PlayerModel.Instance.player.cash = 95;
		PlayerModel.Instance.Updated();
		Assert.Equal("95", Text(CashLabel));
	}

	[Fact]
	public void HudGiftsCountsUnacceptedGiftsEveryThreeSeconds()
	{
		JsonNode data = Data();
		JsonArray gifts = data["gifts"].AsArray();
		// Each copy is re-parsed from JSON because a JsonNode that already has a parent cannot be
		// added to a second array. The two copies plus the original give a count of 3.
		gifts.Add(JsonNode.Parse(gifts[0].ToJsonString()));
		gifts.Add(JsonNode.Parse(gifts[0].ToJsonString()));
		TestScenes.Open("map", data);
		Engine.RunFrames(2);
		Assert.Equal("3", Text(Gifts));
		Assert.Same(F("HUD/GiftsButton").GetComponent<GiftsButtonManager>(), AppConfig.Instance.giftsButton);

		PlayerModel.Instance.gifts_pending[0].accepted = true;
		// The counter refreshes on a three-second cycle: 2.5 s after one gift is accepted it still
		// shows 3, and by 3.5 s it shows 2. Once no gifts are left unaccepted it shows an empty
		// string.
		Engine.RunSeconds(2.5f);
		Assert.Equal("3", Text(Gifts));
		Engine.RunSeconds(1f);
		Assert.Equal("2", Text(Gifts));
		PlayerModel.Instance.gifts_pending.ForEach(g => g.accepted = true);
		Engine.RunSeconds(3f);
		Assert.Equal(string.Empty, Text(Gifts));
	}

	[Fact]
	public void ConsoleSwitchTogglesAndTheMapAppliesTheStoredChoice()
	{
		Map();
		Engine.RunFrames(2);
		Console console = F("UI Root (2D)").GetComponent<Console>();
		Assert.False(console.enabled);
		// Each double click toggles the console and stores the choice in PlayerPrefs "console".
		// Turning it on also sets timeConsoleEnabled.
		F("HUD/ConsoleSwitcher").SendMessage("OnDoubleClick");
		Assert.True(console.enabled);
		Assert.Equal(1, PlayerPrefs.GetInt("console"));
		Assert.True(AppConfig.Instance.timeConsoleEnabled);
		F("HUD/ConsoleSwitcher").SendMessage("OnDoubleClick");
		Assert.False(console.enabled);
		Assert.Equal(0, PlayerPrefs.GetInt("console"));

		// The third toggle leaves the console on, so reopening the map has to apply the stored 1.
		F("HUD/ConsoleSwitcher").SendMessage("OnDoubleClick");
		Program.OpenScene("map", null);
		Engine.RunFrames(2);
		Assert.True(F("UI Root (2D)").GetComponent<Console>().enabled);
	}

	/// <summary>
	/// The object stays inactive while the collider, label and handlers are attached, then it is
	/// activated and one frame is run before it is returned.
	/// </summary>
	private static ClickSender Sender(List<string> events)
	{
		Map();
		GameObject go = new GameObject("sender");
		go.SetActive(false);
		go.AddComponent<BoxCollider>();
		ClickSender cs = go.AddComponent<ClickSender>();
		cs.label_go = Add<UILabel>(go, "label").gameObject;
		cs.MouseClick += e => events.Add("click");
		cs.MouseHold += e => events.Add("hold");
		cs.Press += e => events.Add("press " + e.bool_var);
		cs.SetLabel("Go");
		go.SetActive(true);
		Engine.RunFrames(1);
		return cs;
	}

	[Fact]
	public void ClickSenderClicksUnlessLockedSendsPressesLabelAndHitArea()
	{
		List<string> events = new List<string>();
		ClickSender cs = Sender(events);
		Assert.Equal("Go", Text("sender/label"));

		// A press reports press True, press False and then click. While is_locked is set, both
		// presses are still reported but the click is not.
		Program.Press(cs.gameObject, 0f);
		Assert.Equal(new[] { "press True", "press False", "click" }, events);
		cs.is_locked = true;
		Program.Press(cs.gameObject, 0f);
		Assert.Equal(new[] { "press True", "press False", "click", "press True", "press False" }, events);

		// The collider size is taken from SetHitArea's first vector.
		cs.SetHitArea(new Vector3(5f, 6f, 1f), new Vector3(1f, 2f, 0f));
		Assert.Equal(new Vector3(5f, 6f, 1f), cs.GetComponent<BoxCollider>().size);
	}

	[Fact]
	public void ClickSenderPressUnderSixTenthsIsAClickLongerIsOneHold()
	{
		List<string> events = new List<string>();
		ClickSender cs = Sender(events);
		// Presses of 0.5 s and 0.4 s end as clicks, and 0.7 s ends as a hold with no click.
		Program.Press(cs.gameObject, 0.5f);
		Assert.Equal(new[] { "press True", "press False", "click" }, events);
		events.Clear();
		// Released off the object: no click, and the next short press is timed on its own.
		cs.SendMessage("OnPress", true);
		Engine.RunSeconds(0.4f);
		cs.SendMessage("OnPress", false);
		Program.Press(cs.gameObject, 0.4f);
		Assert.Equal(new[] { "press True", "press False", "press True", "press False", "click" }, events);
		events.Clear();
		Program.Press(cs.gameObject, 0.7f);
		Assert.Contains("hold", events);
		Assert.DoesNotContain("click", events);

		events.Clear();
		// Holding for three seconds fires hold once while the press is still down. A click after
		// the release reports another hold rather than a click.
		cs.SendMessage("OnPress", true);
		Engine.RunSeconds(3f);
		Assert.Equal(new[] { "press True", "hold" }, events);
		cs.SendMessage("OnPress", false);
		cs.SendMessage("OnClick");
		Assert.Equal(new[] { "press True", "hold", "press False", "hold" }, events);
	}

	[Fact]
	public void GateShowsTheTouchArrowOverItselfAfterASecondOnce()
	{
		Map();
		Intro intro = F("UI Root (2D)/Map").GetComponent<Intro>();
		Gate gate = NGUITools.AddChild(intro.gatesContainer.gameObject, intro.gate_pf).GetComponent<Gate>();
		gate.ShowTutorial();
		// At 0.9 s there is no arrow yet. By 1.2 s it shows "Touch here" at (10, 120, 0).
		Engine.RunSeconds(0.9f);
		Assert.Null(gate.transform.Find("arrow"));
		Engine.RunSeconds(0.3f);
		Assert.Equal("Touch here", Text("gate/arrow/text_txt"));
		Assert.Equal(new Vector3(10f, 120f, 0f), F("gate/arrow").transform.localPosition);

		// A second ShowTutorial keeps the gate at two children, so no second arrow is added.
		gate.ShowTutorial();
		Engine.RunSeconds(2f);
		Assert.Equal(2, gate.transform.childCount);
	}

	[Fact]
	public void TableHudShowsTheLevelItsBoostersAndTutorialText()
	{
		Map();
		Engine.RunSeconds(1f);
		Click("Level5");
		// Choosing Level5 on the map and then opening blitz with three faces makes the table HUD
		// show level 5.
		Program.OpenScene("blitz", "A,2,3");
		Engine.RunFrames(1);
		Assert.Equal("5", Text("hud_game/level_number/number"));

		BoosterSlot slot = F("hud_game/booster_slot_1").GetComponent<BoosterSlot>();
		// Each pair maps a booster id to its sprite stem. Phone mode appends "_mobile" and tablet
		// mode does not, so "unknown" gives "pre_level__mobile".
		string[] pairs = {
			"extra_cards:add_5_cards", "extra_joker:joker", "save_card:save_card", "wild_card:wild",
			"extra_time:time_15", "start_with_joker:joker", "unlock_all_slotes:unlock_slotes",
			"add_jokers:joker", "add_cards_and_joker:add_5_cards", "unknown:"
		};
		foreach (string pair in pairs)
		{
			string[] p = pair.Split(':');
			slot.SendMessage("ShowBooster", p[0]);
			Assert.Equal("pre_level_" + p[1] + "_mobile", Sprite("booster_slot_1/booster_icon"));
			slot.tablet_mode = true;
			slot.SendMessage("ShowBooster", p[0]);
			Assert.Equal("pre_level_" + p[1], Sprite("booster_slot_1/booster_icon"));
			slot.tablet_mode = false;
		}
		slot.SendMessage("HideBooster");
		Assert.False(slot.boosterIcon.enabled);
		// Lock switches the background to the disabled sprite at half alpha, and Unlock restores
		// the normal sprite at full alpha.
		slot.SendMessage("Lock");
		Assert.Equal("selected_booster_bg_disabled", Sprite("booster_slot_1/background"));
		Assert.Equal(0.5f, Tint("booster_slot_1/background").a);
		slot.SendMessage("Unlock");
		Assert.Equal("selected_booster_bg", Sprite("booster_slot_1/background"));
		Assert.Equal(1f, Tint("booster_slot_1/background").a);

		F("hud_game/tutorial_text").SendMessage("SetTitle", "Hi");
		Assert.Equal("Hi", Text("tutorial_text/title"));
		Assert.Equal(new Vector3(280f, 120f, 1f), F("tutorial_text/background").transform.localScale);
		Click("hud_game/tutorial/tutorial_circle");
		Assert.Equal(1, F("hud_game/tutorial").GetComponent<TutorialPanelManager>().stepsDone);
		Assert.False(F("tutorial/tutorial_boxes/box_1").GetComponent<Renderer>().enabled);

		// Blitz opened directly, without a level chosen on the map, has no level number, and no
		// engine errors are logged.
		TestScenes.Open("blitz", null, "A");
		Engine.RunFrames(1);
		Assert.Null(F("hud_game/level_number"));
		Assert.Empty(Engine.Errors);
	}
}
