/*
 * Builds the map's UI hierarchy in code and returns its Intro. Build creates the root inactive and
 * adds a disabled console. It then builds the pop-up controller with its panels and the HUD. Last
 * it builds the Map, pointing Intro's fields at new containers and at prefab objects made by the
 * Build*Prefab helpers. Activating the root at the end lets components wake with their fields
 * already set. BuildPreLevel reads AppModel.items_library, so GameLoader.Login must have run
 * before Build.
 */
using static SceneParts;
using UnityEngine;

/// <summary>
/// Builds the map scene as the editor scene would hold it: the map (Intro) with its containers and
/// prefabs, the pop-up controller with its panels, the HUD and the UI root with the console.
/// Everything is wired while the root is inactive, then the root is activated.
/// </summary>
public static class MapScene {

	/// <summary>
	/// The panel ids the code shows that have no component of their own.
	/// </summary>
	private static readonly string[] PlainPanels = {
		"connection_problem", "simple_message", "rate_us", "cross_promo", "facebook_login"
	};

	public static Intro Build() {
		GameObject root = new GameObject("UI Root (2D)");
		root.SetActive(false);
		// The console starts disabled, which `show` prints as console=off on the root.
		root.AddComponent<Console>().enabled = false;

		PopUpsController popups = BuildPopUps(root);
		// The HUD must be built before the Map, because Intro's hud field is found under the root
		// by name further down.
		BuildHud(root);

		GameObject map = Child(root, "Map");
		Intro intro = map.AddComponent<Intro>();
		map.AddComponent<RemoteManager>();

		// Intro is given the controller's GameObject, not the PopUpsController component.
		intro.pop_ups_controller = popups.gameObject;

		intro.texture_container = Child(map, "texture_container");
		// The collider takes the touch and UIDragObject moves the whole Map, so dragging the
		// texture pans every container under the Map with it.
		intro.texture_container.AddComponent<BoxCollider>();
		intro.texture_container.AddComponent<UIDragObject>().target = map.transform;
		intro.levelsContainer = Child(map, "levelsContainer").transform;
		intro.chestsContainer = Child(map, "chestsContainer").transform;
		intro.gatesContainer = Child(map, "gatesContainer").transform;

		GameObject sign = Child(map, "moreLevelsSign");
		sign.AddComponent<UISprite>().spriteName = "more_levels";
		// The sign starts inactive and is handed to Intro for it to show.
		sign.SetActive(false);
		intro.moreLevelsSign = sign;

		intro.top_left_anchor = Child(root, "top_left_anchor");
		// Transform.Find also searches inactive children; GameObject.Find would miss "HUD" here
		// because the root is still inactive.
		intro.hud = root.transform.Find("HUD").gameObject;

		intro.btn_pf = BuildButtonPrefab();
		intro.coin_pf = BuildCoinPrefab("coin");
		intro.cash_pf = BuildCoinPrefab("cash");
		intro.levelPlaceHolder_pf = BuildLevelPlaceholderPrefab();
		intro.levelAvatar = BuildLevelAvatarPrefab();
		intro.placeholdersPack_pf = BuildPackPrefab();
		intro.gate_pf = BuildGatePrefab();
		intro.chest_pf = BuildChestPrefab();
		intro.jeep_pf = BuildJeepPrefab();

		// Activation wakes every component under the root except those on objects made inactive
		// above.
		root.SetActive(true);
		return intro;
	}

	private static PopUpsController BuildPopUps(GameObject root) {
		GameObject go = Child(root, "PopUpsController");
		PopUpsController popups = go.AddComponent<PopUpsController>();
		popups.Audio_Source = go.AddComponent<AudioSource>();

		GameObject waiting_go = Child(go, "waiting");
		WaitingPanel waiting = waiting_go.AddComponent<WaitingPanel>();
		UISprite background = Sprite(waiting_go, "waiting_background");
		background.spriteName = "waiting_background";
		waiting.background = background;
		UISprite loader = Sprite(waiting_go, "waiting_loader");
		loader.spriteName = "waiting_loader";
		waiting.loader = loader;
		// Each panel starts inactive, so `show` and GameObject.Find skip it until it is activated.
		waiting_go.SetActive(false);
		popups.waiting = waiting;

		BuildBonusDaily(go).SetActive(false);
		BuildBuyCash(go).SetActive(false);
		BuildBuyCoins(go).SetActive(false);
		// The phone and tablet variants are built side by side, and each passes its flag to every
		// booster selector it makes.
		BuildPreLevel(go, "pre_level_puzzle", false).SetActive(false);
		BuildPreLevel(go, "pre_level_puzzle_tablet", true).SetActive(false);
		BuildLife(go).SetActive(false);

		foreach (string id in PlainPanels) {
			Child(go, id).SetActive(false);
		}

		return popups;
	}

	private static GameObject BuildBonusDaily(GameObject popups) {
		GameObject go = Child(popups, "bonus_daily");
		BonusDaily panel = go.AddComponent<BonusDaily>();
		go.AddComponent<RemoteManager>();

		// The panel is given the controller's GameObject.
		panel.pop_ups_controller_go = popups;
		panel.label_txt_go = Label(go, "label_txt").gameObject;
		panel.close_btn_go = Button(go, "close_btn", false);
		panel.collect_btn_go = Button(go, "collect_btn", true);
		// The collect button's ClickSender already holds label_go from Button; a second label,
		// label_2, is hung on it here.
		ClickSender collect = panel.collect_btn_go.GetComponent<ClickSender>();
		collect.label_2_go = Label(panel.collect_btn_go, "label_2").gameObject;

		// Five slots named "slot_1" to "slot_5", each with the "daily_bonus_day" sprite; slots[4]
		// ends up in slot_5_go.
		GameObject[] slots = new GameObject[5];
		for (int i = 0; i < 5; i++) {
			GameObject slot = Child(go, "slot_" + (i + 1));
			slot.AddComponent<UISprite>().spriteName = "daily_bonus_day";
			DailyBonusSlot slot_cs = slot.AddComponent<DailyBonusSlot>();
			slot_cs.label_3_txt_go = Label(slot, "label_3_txt").gameObject;
			slots[i] = slot;
		}
		panel.slot_1_go = slots[0];
		panel.slot_2_go = slots[1];
		panel.slot_3_go = slots[2];
		panel.slot_4_go = slots[3];
		panel.slot_5_go = slots[4];

		panel.doub_daily_go = Child(go, "doub_daily");
		panel.doub_daily_go.AddComponent<UISprite>().spriteName = "doub_daily";

		// This coin is a separate object from Intro's coin_pf and has no tween or ClickSender.
		GameObject coin = Prefab("coin");
		coin.AddComponent<UISprite>().spriteName = "coin";
		panel.coinPrefab = coin;

		return go;
	}

	private static GameObject BuildBuyCash(GameObject popups) {
		GameObject go = Child(popups, "buy_cash");
		BuyCash panel = go.AddComponent<BuyCash>();
		go.AddComponent<RemoteManagerSimple>();

		panel.pop_ups_controller = popups;
		panel.label_txt = Label(go, "label_txt").gameObject;
		panel.close_btn = Button(go, "close_btn", false);
		panel.buy_btn = Button(go, "buy_btn", true);

		// Passing null skips the pack icons, so cash slots have no "icon" child.
		GameObject[] slots = BuySlots(go, null);
		panel.slot_1_btn = slots[0];
		panel.slot_2_btn = slots[1];
		panel.slot_3_btn = slots[2];
		panel.slot_4_btn = slots[3];
		panel.slot_5_btn = slots[4];

		return go;
	}

	private static GameObject BuildBuyCoins(GameObject popups) {
		GameObject go = Child(popups, "buy_coins");
		BuyCoins panel = go.AddComponent<BuyCoins>();
		go.AddComponent<RemoteManagerSimple>();

		panel.pop_ups_controller = popups;
		panel.label_txt = Label(go, "label_txt").gameObject;
		panel.close_btn = Button(go, "close_btn", false);
		panel.buy_btn = Button(go, "buy_btn", true);

		// The array is created before BuySlots and filled in place, so panel.icons[i] ends up as
		// slot i's icon.
		panel.icons = new UISprite[5];
		GameObject[] slots = BuySlots(go, panel.icons);
		panel.slot_1_btn = slots[0];
		panel.slot_2_btn = slots[1];
		panel.slot_3_btn = slots[2];
		panel.slot_4_btn = slots[3];
		panel.slot_5_btn = slots[4];

		return go;
	}

	/// <summary>
	/// Five shop slots "slot_1" to "slot_5", one radio group; with icons given, each slot gets a
	/// pack icon stored there.
	/// </summary>
	private static GameObject[] BuySlots(GameObject panel, UISprite[] icons) {
		// Every call makes exactly five slots, and both callers read all five back.
		GameObject[] slots = new GameObject[5];

		for (int i = 0; i < 5; i++) {
			GameObject slot = Child(panel, "slot_" + (i + 1));
			slot.AddComponent<BoxCollider>();
			slot.AddComponent<ClickSender>();
			// Every slot points at the same panel transform, and that shared root is what ties the
			// five checkboxes into one group.
			slot.AddComponent<UICheckbox>().radioButtonRoot = panel.transform;

			BuySlot slot_cs = slot.AddComponent<BuySlot>();
			slot_cs.info = Label(slot, "info").gameObject;
			slot_cs.price = Label(slot, "price").gameObject;
			UISprite coin_icon = Sprite(slot, "coin_icon");
			coin_icon.spriteName = "coin";
			slot_cs.coin_icon = coin_icon.gameObject;
			UISprite cash_icon = Sprite(slot, "cash_icon");
			cash_icon.spriteName = "cash";
			slot_cs.cash_icon = cash_icon.gameObject;

			// The icons array needs at least five elements; slot i gets "coins_pack_" plus i + 1,
			// so i = 2 shows "coins_pack_3".
			if (icons != null) {
				icons[i] = Sprite(slot, "icon");
				icons[i].spriteName = "coins_pack_" + (i + 1);
			}

			slots[i] = slot;
		}

		return slots;
	}

	/// <summary>
	/// A pre-level panel: the booster picker, one BoosterSelector "booster_<item name>" for each item
	/// of the game data, owned when the player has some, each Inited; and the tutorial, boxes and a
	/// circle reporting to the panel's PreLevelTutorialPanelManager.
	/// </summary>
	private static GameObject BuildPreLevel(GameObject popups, string id, bool tablet_mode) {
		GameObject go = Child(popups, id);
		PreLevelTutorialPanelManager tutorial = go.AddComponent<PreLevelTutorialPanelManager>();
		// One tip prefab is shared by all selectors of this panel, and each pre-level panel builds
		// its own tip.
		GameObject tip = BuildTipPrefab();

		// One selector is made per item in the library, so an empty library gives a panel with no
		// boosters. Dictionary enumeration order is not guaranteed, so the children's order may
		// not match the order the server sent the items in.
		foreach (ItemVO item in AppModel.Instance.items_library.Values) {
			GameObject booster = Child(go, "booster_" + item.name);
			booster.AddComponent<BoxCollider>();
			booster.AddComponent<ClickSender>();
			BoosterSelector selector = booster.AddComponent<BoosterSelector>();
			selector.bg = Sprite(booster, "bg", "pre_level_booster_bg").gameObject;
			selector.box_bg = Sprite(booster, "box_bg", "pre_level_box_bg");
			selector.selected_bg = Sprite(booster, "selected_bg", "pre_level_selected_bg");
			selector.booster_icon = Sprite(booster, "booster_icon");
			selector.price_go = Sprite(booster, "price", "pre_level_price_bg").gameObject;
			selector.coin_icon = Sprite(selector.price_go, "coin_icon", "coin");
			selector.label = Label(selector.price_go, "label");
			selector.checkbox_go = Sprite(booster, "checkbox", "pre_level_checkbox").gameObject;
			selector.qty_txt_go = Label(booster, "qty_txt").gameObject;
			selector.booster_plus_2 = Sprite(booster, "booster_plus_2", "pre_level_plus_2");
			selector.booster_plus_2.gameObject.SetActive(false);
			selector.tip_pf = tip;
			selector.item_name = item.name;
			// A quantity of 0 or less counts as not owned.
			selector.already_owned = item.quantity > 0;
			selector.tablet_mode = tablet_mode;
			// Init runs here, while the root is still inactive, so it runs before this selector's
			// Awake and Start.
			selector.Init();
		}

		TutorialBoxes(go, tutorial);
		GameObject circle = Sprite(go, "tutorial_circle", "tutorial_circle").gameObject;
		circle.AddComponent<BoxCollider>();
		// The pre-level circle uses TutorialCircleManager; the blitz HUD uses the in-level
		// variant.
		circle.AddComponent<TutorialCircleManager>().panelManager = tutorial;

		return go;
	}

	/// <summary>
	/// The tip a held booster shows: its title, price, info and currency icon.
	/// </summary>
	private static GameObject BuildTipPrefab() {
		GameObject go = Prefab("tip");
		go.AddComponent<UISprite>().spriteName = "tip_bg";
		TipPrice tip = go.AddComponent<TipPrice>();
		tip.title_txt = Label(go, "title_txt");
		tip.price_txt = Label(go, "price_txt");
		tip.info_txt = Label(go, "info_txt");
		tip.icon = Sprite(go, "icon");
		return go;
	}

	/// <summary>
	/// The lives shop: two slots "slot_1" and "slot_2" with their labels and sprites.
	/// </summary>
	private static GameObject BuildLife(GameObject popups) {
		// The life panel itself gets no component; only its two slots do.
		GameObject go = Child(popups, "life");

		for (int i = 0; i < 2; i++) {
			GameObject slot = Child(go, "slot_" + (i + 1));
			slot.AddComponent<BoxCollider>();
			slot.AddComponent<ClickSender>();
			BuyLifeSlot slot_cs = slot.AddComponent<BuyLifeSlot>();
			slot_cs.background = Sprite(slot, "background", "life_slot_bg");
			slot_cs.icon = Sprite(slot, "icon", "life_icon");
			slot_cs.info = Label(slot, "info").gameObject;
			slot_cs.price = Label(slot, "price").gameObject;
		}

		return go;
	}

	private static void BuildHud(GameObject root) {
		GameObject hud = Child(root, "HUD");

		GameObject cash = Child(hud, "CashIcon");
		cash.AddComponent<UISprite>().spriteName = "cash_icon";
		cash.AddComponent<CashIcon>().label = Label(cash, "cash_label");

		GameObject gifts = Child(hud, "GiftsButton");
		gifts.AddComponent<UISprite>().spriteName = "gifts_button";
		gifts.AddComponent<GiftsButtonManager>().counter = Label(gifts, "gifts_counter");

		GameObject console = Child(hud, "ConsoleSwitcher");
		// The switcher gets a hit area but no sprite.
		console.AddComponent<BoxCollider>();
		console.AddComponent<ConsoleSwitcher>();
	}

	private static GameObject BuildButtonPrefab() {
		GameObject go = Prefab("btn");
		go.AddComponent<UISprite>().spriteName = "btn";
		go.AddComponent<BoxCollider>();
		// The prefab button's ClickSender is given a "label" child as label_go.
		go.AddComponent<ClickSender>().label_go = Label(go, "label").gameObject;
		return go;
	}

	/// <summary>
	/// A coin or cash piece of a shower: it flies by its TweenPosition, which waits disabled.
	/// </summary>
	private static GameObject BuildCoinPrefab(string name) {
		GameObject go = Prefab(name);
		go.AddComponent<UISprite>().spriteName = name;
		// The tween is disabled so it does not run until it is used.
		go.AddComponent<TweenPosition>().enabled = false;
		go.AddComponent<ClickSender>();
		return go;
	}

	private static GameObject BuildLevelPlaceholderPrefab() {
		GameObject go = Prefab("LevelPlaceholder");
		LevelPlaceholderParts(go);
		return go;
	}

	/// <summary>
	/// A marker's parts: its look, number, stars and a hidden photo; the collider takes the click.
	/// </summary>
	private static LevelPlaceholder LevelPlaceholderParts(GameObject go) {
		go.AddComponent<BoxCollider>();
		LevelPlaceholder placeholder = go.AddComponent<LevelPlaceholder>();
		placeholder.sprite = Sprite(go, "sprite");
		placeholder.number_txt = Label(go, "number_txt");
		placeholder.stars = Sprite(go, "stars");

		// The photo holds a UITexture but starts inactive, so `show` leaves it out.
		GameObject photo = Child(go, "photo");
		placeholder.photo = photo.AddComponent<UITexture>();
		photo.SetActive(false);

		return placeholder;
	}

	private static GameObject BuildLevelAvatarPrefab() {
		GameObject go = Prefab("levelAvatar");
		go.AddComponent<UITexture>();
		return go;
	}

	/// <summary>
	/// Ten hidden markers; the map activates the ones it places.
	/// </summary>
	private static GameObject BuildPackPrefab() {
		GameObject go = Prefab("placeholdersPack");
		PlaceholdersPackManager pack = go.AddComponent<PlaceholdersPackManager>();

		// pack.levels is indexed here but never created, so it must already hold at least ten
		// elements. All ten markers share the name "LevelPlaceholder".
		for (int i = 0; i < 10; i++) {
			GameObject marker = Child(go, "LevelPlaceholder");
			pack.levels[i] = LevelPlaceholderParts(marker);
			marker.SetActive(false);
		}

		return go;
	}

	private static GameObject BuildGatePrefab() {
		GameObject go = Prefab("gate");
		Gate gate = go.AddComponent<Gate>();
		UISprite gate_sprite = Sprite(go, "gate_sprite");
		gate_sprite.spriteName = "gate";
		gate.gate = gate_sprite.gameObject;

		// The arrow is a prefab object of its own, stored in the gate's arrow_go.
		GameObject arrow = Prefab("arrow");
		arrow.AddComponent<UISprite>().spriteName = "tutorial_arrow";
		arrow.AddComponent<TutorialView>().text_txt = Label(arrow, "text_txt");
		gate.arrow_go = arrow;

		return go;
	}

	private static GameObject BuildChestPrefab() {
		GameObject go = Prefab("chest");
		Chest chest = go.AddComponent<Chest>();
		chest.sprite = Sprite(go, "sprite");
		// A chest starts with the "chest_closed" sprite.
		chest.sprite.spriteName = "chest_closed";
		chest.label_txt = Label(go, "label_txt");
		return go;
	}

	private static GameObject BuildJeepPrefab() {
		GameObject go = Prefab("jeep");
		go.AddComponent<UISprite>().spriteName = "jeep";
		go.AddComponent<JeepAnimation>();
		return go;
	}

	/// <summary>
	/// A button with its click sender and hit area; with a label, the label child the sender sets.
	/// </summary>
	private static GameObject Button(GameObject parent, string name, bool with_label) {
		GameObject go = Child(parent, name);
		// The sprite name equals the child's name, so "close_btn" shows the "close_btn" sprite.
		go.AddComponent<UISprite>().spriteName = name;
		go.AddComponent<BoxCollider>();
		ClickSender cs = go.AddComponent<ClickSender>();

		if (with_label) {
			cs.label_go = Label(go, "label").gameObject;
		}

		return go;
	}
}
