/*
 * Drives the map scene from start to finish. TestScenes.Open builds it from login JSON,
 * Engine.RunSeconds lets the opening sequence settle (three seconds in most tests), and the
 * asserts read the scene by object path. The Player helper shapes a login with a chosen level,
 * lives and star count, and other tests edit the JSON directly for entry flags, lives and areas.
 * The device name and Application.persistentDataPath are shared statics, so the tests that change
 * them put them back in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The map screen (Intro) as the start builds it: its jobs and the rules they rest on.
/// </summary>
public class MapTests
{
	/// <summary>Player data on level max (current = max), with stars on the first starred levels.</summary>
	private static JsonNode Player(int max, int starred, int lives = 3)
	{
		JsonNode data = TestScenes.Data();
		data["player"]["maxLevel"] = max;
		data["player"]["currentLevel"] = max;
		data["player"]["lives"] = lives;
		// Every starred level gets the entry 1500-2, so each of those levels shows two stars.
		data["player"]["highScores"] = string.Join(",", Enumerable.Repeat("1500-2", starred));
		data["isBonus"] = false;
		return data;
	}

	private static bool Active(string path)
	{
		// An object counts as shown when GameObject.Find reaches it by path. An inactive pop-up
		// therefore reads as false here.
		return GameObject.Find(path) != null;
	}

	private static string Sprite(string path)
	{
		return GameObject.Find(path).GetComponent<UISprite>().spriteName;
	}

	[Fact]
	public void OpeningTheMapPlacesMarkersStarsPhotoChestsAndCentres()
	{
		JsonNode data = TestScenes.Data();
		// The player photo is one of the shipped map backgrounds, so it loads from disk. The
		// waiting pop-up is up after a single step and gone once the map has settled.
		data["player"]["photoPath"] = Path.Combine(AppContext.BaseDirectory, "Resources", "MapBackgrounds", "iPad", "map_1.png");
		TestScenes.Open("map", data);
		Engine.Step();
		Assert.True(Active("PopUpsController/waiting"));
		Engine.RunSeconds(3);

		// With the default data, level 13 has 3 stars, and level 14 is the new level and carries
		// the photo. The markers stop at 14, the first chest is opened at 15/15 and the second is
		// closed at 30/40. The map is scrolled so that level 14 sits at x = 512, which means map x
		// = 512 − level14.x.
		Assert.Equal("stars_3", Sprite("Level13/stars"));
		Assert.Equal("level_normal", Sprite("Level13/sprite"));
		Assert.Equal("level_new", Sprite("Level14/sprite"));
		Assert.True(Active("Level14/photo"));
		Assert.False(Active("Level13/photo"));
		Assert.True(Active("Level1") && !Active("Level15"));
		Chest[] chests = GameObject.Find("levelsContainer").GetComponentsInChildren<Chest>();
		Assert.Equal(new[] { "chest_opened 15/15", "chest_closed 30/40" }, chests.Select(c => c.sprite.spriteName + " " + c.label_txt.text));
		Assert.Equal("Background2", Backgrounds());
		float level14 = GameObject.Find("Level14").transform.localPosition.x;
		Assert.Equal(-level14 + 512, GameObject.Find("Map").transform.localPosition.x, 2);
		Assert.False(Active("PopUpsController/waiting"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ClickingAMarkerStartsItsLevelOrAsksForLives()
	{
		// The device name is shared by every test, so it is saved here and restored in finally
		// even when an assert fails.
		string device = retinaProAtlasController.currentDeviceName;
		try
		{
			TestScenes.Open("map", Player(14, 13));
			Engine.RunSeconds(3);
			// Level 5 is a blitz level with 90 s. On the default device it opens pre_level_puzzle,
			// and with iPad@2x it opens the tablet variant instead.
			Program.Press(GameObject.Find("Level5"), 0);
			Assert.Equal(5, LevelModel.Instance.current_level);
			Assert.Equal("blitz", LevelModel.Instance.level.mode);
			Assert.Equal(90, LevelModel.Instance.level.level_time);
			Assert.True(Active("PopUpsController/pre_level_puzzle"));

			retinaProAtlasController.currentDeviceName = "iPad@2x";
			TestScenes.Open("map", Player(14, 13));
			Engine.RunSeconds(3);
			Program.Press(GameObject.Find("Level13"), 0);
			Assert.True(Active("PopUpsController/pre_level_puzzle_tablet"));
			Assert.False(Active("PopUpsController/pre_level_puzzle"));
			retinaProAtlasController.currentDeviceName = device;

			// With 0 lives a press opens the life pop-up. With freeLives 600, after
			// UpdateLivesFromServer, the level opens even at 0 lives.
			TestScenes.Open("map", Player(14, 13, 0));
			Engine.RunSeconds(3);
			Program.Press(GameObject.Find("Level13"), 0);
			Assert.True(Active("PopUpsController/life"));
			Assert.False(Active("PopUpsController/pre_level_puzzle"));

			JsonNode unlimited = Player(14, 13, 0);
			unlimited["player"]["freeLives"] = 600;
			TestScenes.Open("map", unlimited);
			Engine.RunSeconds(3);
			GameObject.Find("Map").SendMessage("UpdateLivesFromServer");
			Engine.RunSeconds(1);
			Program.Press(GameObject.Find("Level13"), 0);
			Assert.True(Active("PopUpsController/pre_level_puzzle"));
			Assert.False(Active("PopUpsController/life"));
		}
		finally
		{
			retinaProAtlasController.currentDeviceName = device;
		}
	}

	[Fact]
	public void EntryFlagsFromTheLoginOpenTheirPopUpsOneAtATimeInOrder()
	{
		JsonNode data = TestScenes.Data();
		// tryAgain with current level 13 opens that level's pre-level pop-up first. Each Panels
		// message then shows the next queued pop-up: daily bonus, then cross promo. After that the
		// showFbLogin pop-up is not shown in this login.
		data["tryAgain"] = true;
		data["showPromo"] = true;
		data["showFbLogin"] = true;
		data["player"]["currentLevel"] = 13;
		TestScenes.Open("map", data);
		Engine.RunSeconds(3);
		Assert.True(Active("PopUpsController/pre_level_puzzle"));
		Assert.Equal(13, LevelModel.Instance.current_level);
		Assert.Equal("puzzle", LevelModel.Instance.level.mode);
		Assert.False(Active("PopUpsController/bonus_daily"));

		GameObject map = GameObject.Find("Map");
		map.SendMessage("Panels");
		Assert.True(Active("PopUpsController/bonus_daily"));
		Assert.False(Active("PopUpsController/cross_promo"));
		map.SendMessage("Panels");
		Assert.True(Active("PopUpsController/cross_promo"));
		map.SendMessage("Panels");
		Assert.False(Active("PopUpsController/facebook_login"));

		// On its own, showFbLogin opens its pop-up. A player on current level 10 with max 11 gets
		// rate_us.
		JsonNode login = Player(14, 13);
		login["showFbLogin"] = true;
		TestScenes.Open("map", login);
		Engine.RunSeconds(3);
		Assert.True(Active("PopUpsController/facebook_login"));

		JsonNode rate = Player(11, 10);
		rate["player"]["currentLevel"] = 10;
		TestScenes.Open("map", rate);
		Engine.RunSeconds(3);
		Assert.True(Active("PopUpsController/rate_us"));
	}

	[Fact]
	public void LivesFromTheServerSetTheRefillAndTheTimerAddsLives()
	{
		// Lives are floored, and the fraction already earned shortens the refill. 2.25 lives give
		// 2, with (1 − 0.25) × 1800 = 1350 s to the next life, and 1350 s later lives reach 3.
		JsonNode data = Player(14, 13);
		data["player"]["lives"] = 2.25;
		data["player"]["lifeSlots"] = 4;
		TestScenes.Open("map", data);
		Engine.RunSeconds(3);
		GameObject.Find("Map").SendMessage("UpdateLivesFromServer");
		Engine.RunSeconds(1);
		PlayerVO player = PlayerModel.Instance.player;
		Assert.Equal(2, player.lives);
		Assert.Equal(4, player.life_slots);
		Assert.Equal(1350, ChronoModel.Instance.life_refill_time);
		Engine.RunSeconds(1350);
		Assert.Equal(3, player.lives);

		// An offline login makes the lives update fail, and connection_problem opens.
		data["offline"] = true;
		TestScenes.Open("map", data);
		Engine.RunSeconds(3);
		GameObject.Find("Map").SendMessage("UpdateLivesFromServer");
		Engine.RunSeconds(1);
		Assert.True(Active("PopUpsController/connection_problem"));
	}

	[Fact]
	public void LivesArithmeticCapsAtTheSlotsAndCountsUnlimitedDown()
	{
		// 4.5 lives give 4 with a refill of 0.5 × 1800 = 900 s. freeLives 6 starts an unlimited
		// timer that reads 5–6 s and then −1 once it runs out. After 900 s lives reach 5 and the
		// refill rests at 0, and a further 1800 s adds nothing.
		JsonNode data = Player(14, 13);
		data["player"]["lives"] = 4.5;
		data["player"]["freeLives"] = 6;
		TestScenes.Open("map", data);
		GameObject.Find("Map").SendMessage("UpdateLivesFromServer");
		Engine.RunSeconds(0.5f);
		PlayerVO player = PlayerModel.Instance.player;
		Assert.Equal(4, player.lives);
		Assert.Equal(900, ChronoModel.Instance.life_refill_time);
		Assert.InRange(ChronoModel.Instance.unlimited_lifes_time, 5, 6);
		Engine.RunSeconds(8);
		Assert.Equal(-1, ChronoModel.Instance.unlimited_lifes_time);
		Engine.RunSeconds(900);
		Assert.Equal(5, player.lives);
		Assert.Equal(0, ChronoModel.Instance.life_refill_time);
		Engine.RunSeconds(1800);
		Assert.Equal(5, player.lives);

		// Full lives with no free lives leave both timers idle: 0 for the refill and −1 for
		// unlimited.
		data["player"]["lives"] = 5;
		data["player"]["freeLives"] = 0;
		TestScenes.Open("map", data);
		GameObject.Find("Map").SendMessage("UpdateLivesFromServer");
		Engine.RunSeconds(0.5f);
		Assert.Equal(0, ChronoModel.Instance.life_refill_time);
		Assert.Equal(-1, ChronoModel.Instance.unlimited_lifes_time);
	}

	[Fact]
	public void FinishingAnAreaClaimsTheNextOneOnOpening()
	{
		// With max 20 and all 20 levels starred, the area is finished. By 0.5 s area 2 is owned,
		// ten levels have been added (30 in all) and max_level is 21. Marker 21 only appears once
		// the opening has run: it shows as new and level 20 as normal.
		TestScenes.Open("map", Player(20, 20));
		Engine.RunSeconds(0.5f);
		Assert.Equal(21, PlayerModel.Instance.player.max_level);
		Assert.Equal(30, AppModel.Instance.levels_library.Count);
		Assert.Equal(10, AppModel.Instance.areas_library[2].levels_library.Count);
		Assert.True(AppModel.Instance.areas_library[2].owned);
		Assert.False(Active("Level21"));
		Engine.RunSeconds(2.5f);
		Assert.Equal("level_new", Sprite("Level21/sprite"));
		Assert.Equal("level_normal", Sprite("Level20/sprite"));

		// With max 40 and every area owned, nothing is claimed. Max stays 40, a simple message is
		// shown and moreLevelsSign appears.
		JsonNode last = Player(40, 40);
		foreach (JsonNode area in last["areas"].AsArray())
		{
			area["owned"] = true;
		}
		TestScenes.Open("map", last);
		Engine.RunSeconds(3);
		Assert.Equal(40, PlayerModel.Instance.player.max_level);
		Assert.True(Active("PopUpsController/simple_message"));
		Assert.True(Active("Map/moreLevelsSign"));
	}

	[Fact]
	public void AnAreaIsClaimedOnlyFromItsStarredLastLevelBelowTheBatchingCap()
	{
		// None of these logins claims area 2: 19 of 20 levels starred, the 20th level with 0
		// stars, max 19, or offline. The offline login also leaves connection_problem open.
		JsonNode zero = Player(20, 19);
		zero["player"]["highScores"] += ",1500-0";
		JsonNode offline = Player(20, 20);
		offline["offline"] = true;
		foreach (JsonNode data in new[] { Player(20, 19), zero, Player(19, 19), offline })
		{
			TestScenes.Open("map", data);
			Engine.RunSeconds(3);
			Assert.Equal(data["player"]["maxLevel"].GetValue<int>(), PlayerModel.Instance.player.max_level);
			Assert.False(AppModel.Instance.areas_library[2].owned);
		}
		Assert.True(Active("PopUpsController/connection_problem"));

		// With LEVEL_BATCHING_MAX at 20, a finished area keeps max at 20 and shows moreLevelsSign
		// instead.
		TestScenes.Open("map", Player(20, 20));
		AppConfig.Instance.LEVEL_BATCHING_MAX = 20;
		Engine.RunSeconds(3);
		Assert.Equal(20, PlayerModel.Instance.player.max_level);
		Assert.True(Active("Map/moreLevelsSign"));
	}

	[Fact]
	public void AreaWindowIsTwoEitherSideOfTheFocusCappedAtTheMax()
	{
		// Areas hold ten levels. With focus on 40, levels 11–40 are loaded and 10 is not. With
		// focus on current level 5 and mapFirstLoad off, 1–30 are loaded. With max 4 only 1–4 are
		// loaded, along with Background1.
		TestScenes.Open("map", Player(40, 39));
		Engine.RunSeconds(3);
		Assert.True(Active("Level11") && Active("Level40"));
		Assert.False(Active("Level10"));

		JsonNode data = Player(40, 39);
		data["player"]["currentLevel"] = 5;
		TestScenes.Open("map", data);
		AppConfig.Instance.mapFirstLoad = false;
		Engine.RunSeconds(3);
		Assert.True(Active("Level1") && Active("Level30"));
		Assert.False(Active("Level31"));

		TestScenes.Open("map", Player(4, 3));
		Engine.RunSeconds(3);
		Assert.True(Active("Level1") && Active("Level4") && !Active("Level5"));
		Assert.Equal("Background1", Backgrounds());
	}

	private static string Backgrounds()
	{
		Transform t = GameObject.Find("Map/texture_container").transform;
		// Sorting by name length, then by name, puts Background10 after Background9 and gives a
		// stable string to compare.
		return string.Join(",", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name).OrderBy(n => n.Length).ThenBy(n => n));
	}

	[Fact]
	public void TreasureWonAtLoginShowersTheChestNearTheStarsFiveCashACoin()
	{
		JsonNode data = Player(14, 7);
		// The scores give 3+3+3+3+3+2+0 = 17 stars. With treasureWon, ten TweenPosition pieces fly
		// inside levelsContainer and the map scrolls vertically. After six more seconds cash is
		// 90, the HUD label agrees, and is_treasure_won has been cleared.
		data["player"]["highScores"] = "1-3,1-3,1-3,1-3,1-3,1-2,1-0";
		data["treasureWon"] = true;
		TestScenes.Open("map", data);
		Engine.RunSeconds(3);
		Assert.Equal(10, GameObject.Find("levelsContainer").GetComponentsInChildren<TweenPosition>().Length);
		Assert.NotEqual(0f, GameObject.Find("Map").transform.localPosition.y);
		Engine.RunSeconds(6);
		Assert.Equal(90, PlayerModel.Instance.player.cash);
		Assert.Equal("90", GameObject.Find("HUD/CashIcon/cash_label").GetComponent<UILabel>().text);
		Assert.False(LevelModel.Instance.is_treasure_won);
	}

	[Fact]
	public void DraggingTheMapKeepsSlicesWithinThreeAndAddsThePacksBelow()
	{
		string path = Application.persistentDataPath;
		string dir = Path.Combine(Path.GetTempPath(), "maptests-" + Guid.NewGuid());
		try
		{
			// The data path points at a fresh temp folder that holds map slices 3–5, each a copy
			// of the shipped map_1 saved as .jpg. The path is restored and the folder removed in
			// finally.
			Application.persistentDataPath = dir;
			string slices = Path.Combine(dir, "MapBackgrounds_07_2015", "android720");
			Directory.CreateDirectory(slices);
			byte[] png = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "MapBackgrounds", "android720", "map_1.png"));
			for (int i = 3; i <= 5; i++)
			{
				File.WriteAllBytes(Path.Combine(slices, "map_" + i + ".jpg"), png);
			}
			// Slices 6 and 7 have no file: their entries are kept empty, then dropped after the drag.
			TestScenes.Run("wait 3\nsend Map UpdateSlices\nwait 1\nquit\n", Player(40, 39));
			// Without a drag, five backgrounds are loaded and level 10 is not shown.
			Assert.Equal("Background1,Background2,Background3,Background4,Background5", Backgrounds());
			Assert.False(Active("Level10"));

			TestScenes.Run("wait 3\nsend Map UpdateSlices\nwait 1\ndrag texture_container 3000 0\nsend Map UpdateSlices\nwait 1\nquit\n", Player(40, 39));
			// After a 3000-unit drag and a new UpdateSlices, four backgrounds remain, levels 1 and
			// 10 are shown, and no engine errors are logged.
			Assert.Equal("Background1,Background2,Background3,Background4", Backgrounds());
			Assert.True(Active("Level1") && Active("Level10"));
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			Application.persistentDataPath = path;
			Directory.Delete(dir, true);
		}
	}
}
