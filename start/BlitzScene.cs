/*
 * Assembles a blitz card table in code and hands it the list of faces to deal. Build keeps the
 * table object inactive while it adds the components and wires in the card container, the HUD, the
 * card prefab and the pop-up controller. It then activates the object and only after that calls
 * BuildMe and ShowCardsAnimation, so both run against a fully wired table. CardPrefab puts the
 * card together from FacePrefab and one prefab object per card overlay, and HudParts fills in the
 * HUD. The HUD reads the LevelModel and AppConfig singletons, so both must be set before Build is
 * called.
 */
using static SceneParts;
using UnityEngine;

/// <summary>
/// Builds the blitz scene: the card prefab with every part prefab its fields name, and a table with
/// TableWithCardsBlitz that lays the given faces out and drops them in. The cards are named
/// "Card0".."CardN" by id, so `click Card3` clicks the fourth face.
/// </summary>
public static class BlitzScene
{
	/// <summary>
	/// Program splits the blitz command's comma list into faces, so "3,5,7" arrives as three
	/// entries and is passed to BuildMe unchanged.
	/// </summary>
	public static TableWithCardsBlitz Build(string[] faces)
	{
		GameObject table_go = new GameObject("TableBlitz");
		// In Unity, components added to an inactive object run neither Awake nor OnEnable until it
		// is activated, so everything wired below is already in place when they wake.
		table_go.SetActive(false);
		TableWithCardsBlitz table = table_go.AddComponent<TableWithCardsBlitz>();

		GameObject container = Child(table_go, "table_cards_container");
		container.AddComponent<TableCardsContainerBlitz>();
		GameObject hud = Child(table_go, "hud_game");
		hud.AddComponent<HUDGameBlitz>();
		HudParts(hud);

		table.table_cards_container = container;
		table.hud_game = hud;
		table.card_cont_pf = CardPrefab();
		// This is read from AppConfig.Instance when Build is called, so the pop-up controller must
		// already exist by then.
		table._pop_ups_controller = AppConfig.Instance.popupsController;

		// Activating before BuildMe means the table's components have woken before the cards are
		// made; the animation then plays over cards that BuildMe has already created.
		table_go.SetActive(true);
		table.BuildMe(faces);
		table.ShowCardsAnimation();
		return table;
	}

	/// <summary>
	/// The level's HUD: the number of the level in play (none without one), three booster slots
	/// "booster_slot_1".."booster_slot_3", the tutorial text panel "tutorial_text", and the tutorial
	/// panel "tutorial" with its boxes and the in-level circle "tutorial_circle".
	/// </summary>
	static void HudParts(GameObject hud)
	{
		// Without a level in LevelModel the HUD gets no level_number child at all, so a lookup of
		// that name finds nothing.
		if (LevelModel.Instance.level != null)
		{
			GameObject level = Child(hud, "level_number");
			LevelNumberIngame number = level.AddComponent<LevelNumberIngame>();
			number.background = Sprite(level, "background", "level_number_bg");
			number.number = Label(level, "number");
		}

		// The names are 1-based: i = 0 gives "booster_slot_1" and i = 2 gives "booster_slot_3".
		for (int i = 0; i < 3; i++)
		{
			GameObject slot_go = Child(hud, "booster_slot_" + (i + 1));
			BoosterSlot slot = slot_go.AddComponent<BoosterSlot>();
			slot.backgroundSprite = Sprite(slot_go, "background", "selected_booster_bg");
			slot.boosterIcon = Sprite(slot_go, "booster_icon");
			// The icon widget starts disabled and the lock object starts inactive; `show` lists
			// the first with (off) and leaves the second out.
			slot.boosterIcon.enabled = false;
			slot.lockedSprite = Sprite(slot_go, "locked", "selected_booster_locked");
			slot.lockedSprite.gameObject.SetActive(false);
			// The tablet flag is read once, when the HUD is built, and copied into each slot.
			slot.tablet_mode = AppConfig.Instance.isTablet();
		}

		GameObject text_go = Child(hud, "tutorial_text");
		TutorialTextPanelManager text = text_go.AddComponent<TutorialTextPanelManager>();
		text.background = Sprite(text_go, "background", "tutorial_text_bg");
		text.title = Label(text_go, "title");
		text.description = Label(text_go, "description");

		GameObject tutorial_go = Child(hud, "tutorial");
		TutorialPanelManager tutorial = tutorial_go.AddComponent<TutorialPanelManager>();
		TutorialBoxes(tutorial_go, tutorial);
		GameObject circle = Sprite(tutorial_go, "tutorial_circle", "tutorial_circle").gameObject;
		// The collider gives the circle a hit area; without it, clicks would reach the circle's
		// object with no collider to gate them.
		circle.AddComponent<BoxCollider>();
		circle.AddComponent<TutorialCircleManagerInLevel>().panelManager = tutorial;
	}

	/// <summary>
	/// The card: Card, its collider (off until the card is activated), the drop and fade tweens
	/// (off until used), the front with CardBody, the highlight (off), and the part prefabs.
	/// </summary>
	static GameObject CardPrefab()
	{
		GameObject go = Prefab("Card");
		Card card = go.AddComponent<Card>();
		// The card's collider starts disabled, so Program's touch commands answer "takes no clicks
		// now" until Card enables bc.
		card.bc = go.AddComponent<BoxCollider>();
		card.bc.enabled = false;
		// Both tweens are disabled so that neither runs when a card is created from this prefab.
		go.AddComponent<TweenPosition>().enabled = false;
		go.AddComponent<TweenAlpha>().enabled = false;

		card.card_front_pf = Sprite(go, "front", "card_back_bg");
		card.card_front_pf.gameObject.AddComponent<CardBody>();
		card.highlight = Sprite(go, "highlight", "card_highlight");
		card.highlight.enabled = false;

		card.card_face_cont_pf = FacePrefab();

		GameObject goal = Prefab("goal");
		// The Goal component is added here and fetched back on the next line, so goal_cont_pf is
		// that same instance.
		goal.AddComponent<Goal>().goal_pf = Sprite(goal, "goal", "goal").gameObject;
		card.goal_cont_pf = goal.GetComponent<Goal>();

		GameObject wax = Prefab("wax");
		Wax wax_cs = wax.AddComponent<Wax>();
		wax_cs.wax_pf = Sprite(wax, "wax", "wax");
		wax_cs.wax_circle = Sprite(wax, "wax_circle", "wax_circle");
		wax_cs.wax_decor_b = Sprite(wax, "wax_decor_b", "wax_decor_b");
		wax_cs.wax_decor_t = Sprite(wax, "wax_decor_t", "wax_decor_t");
		wax_cs.wax_decor_l = Sprite(wax, "wax_decor_l", "wax_decor_l");
		wax_cs.wax_decor_r = Sprite(wax, "wax_decor_r", "wax_decor_r");
		// Some of Card's prefab fields take the component (wax, goal, wax cure animation) and
		// others take the GameObject, so a new part must match the type of its field.
		card.wax_cont_pf = wax_cs;

		GameObject wax_cure = Prefab("wax_cure");
		wax_cure.AddComponent<WaxCure>().wax_cure_pf = Sprite(wax_cure, "wax_cure", "wax_cure");
		card.wax_cure_cont_pf = wax_cure;

		GameObject wax_cure_anim = Prefab("wax_cure_anim");
		card.wax_cure_anim_cont_pf = wax_cure_anim.AddComponent<WaxCureAnim>();

		GameObject infected = Prefab("infected");
		infected.AddComponent<Infected>().infected_pf = Sprite(infected, "infected", "infected").gameObject;
		card.infected_cont_pf = infected;
		card.infected_anim_cont_pf = SpritePrefab("infected_anim");
		card.infected_cure_cont_pf = SpritePrefab("infected_cure");

		GameObject sand = Prefab("sand");
		sand.AddComponent<Sand>().sand_pf = Sprite(sand, "sand", "sand").gameObject;
		card.sand_cont_pf = sand;
		card.sand_anim_cont_pf = SpritePrefab("sand_anim");
		card.sand_cure_cont_pf = SpritePrefab("sand_cure");

		GameObject ice = Prefab("ice");
		// The ice sprite is "ice_2", not "ice" like the object's name.
		ice.AddComponent<Ice>().ice_pf = Sprite(ice, "ice", "ice_2").gameObject;
		card.ice_cont_pf = ice;

		GameObject ice_cure = Prefab("ice_cure");
		ice_cure.AddComponent<IceCure>().ice_cure_pf = Sprite(ice_cure, "ice_cure", "ice_cure").gameObject;
		card.ice_cure_cont_pf = ice_cure;

		GameObject cobweb = Prefab("cobweb");
		cobweb.AddComponent<Cobweb>().cobweb_pf = Sprite(cobweb, "cobweb", "cobweb").gameObject;
		card.cobweb_cont_pf = cobweb;
		card.cobweb_anim_cont_pf = SpritePrefab("cobweb_anim");

		GameObject knife = Prefab("knife_anim");
		// KnifeAnim gets the GAFMovie added to the same object.
		knife.AddComponent<KnifeAnim>().GAFMovie = knife.AddComponent<GAFMovie>();
		card.knife_anim_cont_pf = knife;

		GameObject key = Prefab("key");
		key.AddComponent<KeyIcon>().key_sprite = Sprite(key, "key", "key");
		card.key_pf = key;

		GameObject viewfinder = Prefab("viewfinder");
		viewfinder.AddComponent<ViewFinderManager>();
		// The viewfinder sprite's return value is dropped, and ViewFinderManager is given no field
		// here.
		Sprite(viewfinder, "viewfinder", "viewfinder");
		card.viewfinder_pf = viewfinder;

		GameObject points = Prefab("flying_points");
		// The label and FlyingPoints share one object, which becomes flying_points_pf.
		points.AddComponent<UILabel>();
		points.AddComponent<FlyingPoints>();
		card.flying_points_pf = points;

		card.card_disap_anim = Prefab("card_disap_anim").AddComponent<CardDisapAnim>();
		card.card_match_anim = Prefab("card_match_anim").AddComponent<CardMatchAnim>();

		return go;
	}

	/// <summary>
	/// The face: number background, big and small numbers, colours, wild (off), uncovered mark
	/// (off) and the wood with three pieces (off until shown).
	/// </summary>
	static CardFace FacePrefab()
	{
		GameObject go = Prefab("card_face");
		CardFace face = go.AddComponent<CardFace>();
		face.num_front_bg = Sprite(go, "num_front_bg", "num_front_bg");
		face.face_num_big = Sprite(go, "face_num_big", "num_big_A");
		face.face_num_small_left = Sprite(go, "face_num_small_left", "num_small_A");
		face.face_num_small_right = Sprite(go, "face_num_small_right", "num_small_A");
		face.color_left = Sprite(go, "color_left", "color_0");
		face.color_right = Sprite(go, "color_right", "color_0");
		face.wild = Sprite(go, "wild", "wild");
		face.wild.gameObject.SetActive(false);
		face.uncovered_pf = Sprite(go, "uncovered", "uncovered");
		face.uncovered_pf.gameObject.SetActive(false);

		GameObject wood = Child(go, "wood");
		face.cardWood = wood.AddComponent<CardWood>();
		// The array length drives the loop, so three pieces are made, named and sprited "wood_1"
		// to "wood_3" (i = 0 gives "wood_1").
		face.cardWood.woods = new UISpriteAnimation[3];
		for(int i=0; i<face.cardWood.woods.Length; i++)
		{
			UISprite piece = Sprite(wood, "wood_" + (i + 1), "wood_" + (i + 1));
			face.cardWood.woods[i] = piece.gameObject.AddComponent<UISpriteAnimation>();
			// The animation is added first and the piece is then made inactive, so each piece
			// starts hidden while keeping its UISpriteAnimation in woods.
			piece.gameObject.SetActive(false);
		}
		return face;
	}

	/// <summary>
	/// The sprite name equals the object's name, so SpritePrefab("sand_anim") shows the "sand_anim"
	/// sprite.
	/// </summary>
	static GameObject SpritePrefab(string name)
	{
		GameObject go = Prefab(name);
		go.AddComponent<UISprite>().spriteName = name;
		return go;
	}
}
