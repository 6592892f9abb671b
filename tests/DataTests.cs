/*
 * Checks how login JSON from TestScenes.Data reaches PlayerModel, AppModel and LevelModel and then
 * the map. That covers marker stars and photos, level properties parsed by InitLevelData, pending
 * gifts and per-user cooldowns, avatar loading, and high-score parsing and capping. Photos are
 * real image files that Image writes into a fresh temp folder, and the Data helper points the
 * player and the first friend at them. Tests that wait on loads or cooldowns move the clock with
 * Engine.RunSeconds or RunFrames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Amf;
using UnityEngine;
using Xunit;

public class DataTests
{
	/// <summary>
	/// Two embedded PNG images. The avatar test expects Png2 to load as a texture 2 pixels wide,
	/// and expects a friend whose photo is Png8 to get no avatar.
	/// </summary>
	private const string Png2 = "iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR42mP4z8AARAwQCgAf7gP9Y167WwAAAABJRU5ErkJggg==";
	private const string Png8 = "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAEUlEQVR42mP4z8CAFTEMLQkAKP8/wc53yE8AAAAASUVORK5CYII=";

	private static string Image(string base64)
	{
		// A folder named with a GUID gives every call its own path. The file name is always
		// face.png, and the map tests expect textures named face.
		string dir = Path.Combine(Path.GetTempPath(), "t6-" + Guid.NewGuid());
		Directory.CreateDirectory(dir);
		string path = Path.Combine(dir, "face.png");
		File.WriteAllBytes(path, Convert.FromBase64String(base64));
		return path;
	}

	// Player at level 6 with five high scores, a photo; friend Maria (level 9) with a photo.
	private static JsonNode Data(string photo, string friendPhoto)
	{
		JsonNode data = TestScenes.Data();
		data["player"]["photoPath"] = photo;
		// Each entry is score-dash-stars. The map should show 1, 2, 3, 0 and 1 stars on levels 1
		// to 5, and overall_stars is their sum, 7.
		data["player"]["highScores"] = "1000-1,1100-2,1200-3,1300-0,1400-1";
		data["player"]["maxLevel"] = 6;
		data["player"]["currentLevel"] = 4;
		data["friends"][0]["photoPath"] = friendPhoto;
		return data;
	}

	private static LevelPlaceholder Marker(int level)
	{
		return GameObject.Find("Level" + level).GetComponent<LevelPlaceholder>();
	}

	[Fact]
	public void MapShowsServerStarsAndPhotos()
	{
		string photo = Image(Png2);
		TestScenes.Open("map", Data(photo, "file://" + photo));
		Engine.RunSeconds(3);

		int[] stars = { 1, 2, 3, 0, 1 };
		for (int i = 1; i <= 5; i++)
		{
			Assert.Equal("stars_" + stars[i - 1], Marker(i).stars.spriteName);
		}
		Assert.Equal("stars_0", Marker(6).stars.spriteName);
		Assert.Contains("photo texture=face", TestScenes.Show("Level6"));
		Assert.Equal("face", Marker(6).photo.mainTexture.name);
		Assert.Equal("face", Marker(9).photo.mainTexture.name);
		Assert.False(Marker(5).photo.gameObject.activeSelf);

		PlayerVO player = PlayerModel.Instance.player;
		Assert.Equal(7, player.overall_stars);
		Assert.Equal(1300, player.hi_scores[3]);
		Assert.Equal(3, PlayerModel.Instance.friends["2001"].stars[1]);
		GiftVO gift = PlayerModel.Instance.gifts_pending[0];
		Assert.Equal("life", gift.label);
		Assert.Equal(1700000000d, gift.timestamp);
		Assert.Equal(0, AppModel.Instance.items_library["show_all_cards"].quantity);
		Assert.Equal("Glacier", AppModel.Instance.areas_library[2].name);
		Assert.Equal(20, AppModel.Instance.levels_library.Count);
		Assert.Equal(10, AppModel.Instance.areas_library[1].levels_library.Count);
	}

	[Fact]
	public void LevelMarkersStartLevelsThroughInitLevelData()
	{
		TestScenes.Open("map", Data("", ""));
		Engine.RunSeconds(3);

		// Pressing a marker runs InitLevelData for that level. Level 6 is a puzzle with seven
		// cards. Its second card is face down, has sand_cure and lists children 5 and 6.
		Program.Press(GameObject.Find("Level6"), 0);
		LevelVO level = LevelModel.Instance.level;
		Assert.Equal("puzzle", level.mode);
		Assert.Equal(new[] { 40, 70, 100 }, level.i_b_percent);
		Assert.Equal(26, level.i_b_moves);
		Assert.Equal(new[] { 2, 4 }, level.i_b_strength);
		Assert.Equal(0, level.quantity_of_wood_pieces);
		Assert.Equal(new List<int> { 0, 2 }, level.tasks);
		Assert.Equal(7, level.cards.Count);
		CardProperties card = level.cards[1];
		Assert.True(card.sand_cure);
		Assert.Equal(new List<int> { 5, 6 }, card.childs_ids);
		Assert.Equal(-136f, level.cards[0].iks);
		Assert.Equal(75f, card.igrek);
		Assert.False(card.face_up);
		Assert.Equal(-10, level.cards[3].rot);
		Assert.True(level.cards[3].face_up && level.cards[3].activated);
		Assert.Equal(2, level.cards[3].depth);

		Program.Press(GameObject.Find("Level3"), 0);
		Assert.Equal(2, LevelModel.Instance.level.quantity_of_wood_pieces);
		Assert.True(LevelModel.Instance.level.cards[1].cobweb_mode);

		// Level 5 is a blitz level. Its lines, table size, key cards, timelines, bonus and time
		// are compared as one array, and the press also sets current_level.
		Program.Press(GameObject.Find("Level5"), 0);
		level = LevelModel.Instance.level;
		Assert.Equal("blitz", level.mode);
		Assert.Equal(new[] { 3, 12, 7, 11, 2, 5, 90 }, new[] { level.lines, level.cards_table, level.key_card_1, level.key_card_2, level.timelines, level.time_bonus, level.level_time });
		Assert.Equal(5, LevelModel.Instance.current_level);
	}

	[Fact]
	public void PlayerModelFindsUsersRemovesGiftsAndCountsCooldowns()
	{
		TestScenes.Open("map", Data("", ""));
		PlayerModel model = PlayerModel.Instance;
		// A pending gift's sender is the same UserVO object as the entry in friends. GetUser also
		// searches facebook_friends and gives null for an unknown id.
		Assert.Same(model.friends["2001"], model.gifts_pending[0].sender);
		UserVO fb = new UserVO();
		model.facebook_friends["3001"] = fb;
		Assert.Same(fb, model.GetUser("3001"));
		Assert.Null(model.GetUser("4004"));

		// RemovePendingGift ignores an unknown id and removes the gift with a matching id.
		model.RemovePendingGift("nope");
		Assert.Single(model.gifts_pending);
		model.RemovePendingGift("req_1");
		Assert.Empty(model.gifts_pending);

		List<string> told = new List<string>();
		model.FriendDataUpdate += id => told.Add(id);
		// With a 10 s cooldown, saving raises FriendDataUpdate for that user and blocks the gift.
		// Four seconds later GetGiftCooldown gives about 10 − 4 = 6 s.
		AppConfig.Instance.giftsCooldowns["life"] = 10;
		Assert.True(model.CheckGiftCooldown("2001", "life"));
		model.SaveGiftCooldown("2001", "life");
		Assert.Equal(new[] { "2001" }, told);
		Assert.False(model.CheckGiftCooldown("2001", "life"));
		Engine.RunSeconds(4);
		Assert.InRange(model.GetGiftCooldown("2001", "life"), 5.9f, 6.1f);

		// device_id is not cached: after the PlayerPrefs key is set it reads back kept, and the
		// first read was already non-empty.
		string id1 = model.device_id;
		PlayerPrefs.SetString("deviceUniqueIdentifier", "kept");
		Assert.Equal("kept", model.device_id);
		Assert.False(string.IsNullOrEmpty(id1));
	}

	[Fact]
	public void AvatarReachesEveryListenerAndSkipsTinyImages()
	{
		// Two requests made before the load are both answered, after two frames, with the same
		// friend object, and nothing is called before frames run. A request made once the texture
		// is loaded is answered straight away, which brings the count to 3.
		TestScenes.Open("map", Data("", Image(Png2)));
		UserVO maria = PlayerModel.Instance.friends["2001"];
		Assert.Equal("Maria", maria.FirstName());
		List<UserVO> got = new List<UserVO>();
		maria.GetFriendsTexture(u => got.Add(u));
		maria.GetFriendsTexture(u => got.Add(u));
		maria.Refresh();
		Assert.Empty(got);
		Engine.RunFrames(2);
		Assert.Equal(new[] { maria, maria }, got);
		Assert.Equal(2, maria.GetFriendsTexture().width);
		maria.GetFriendsTexture(u => got.Add(u));
		Assert.Equal(3, got.Count);

		FriendVO tiny = new FriendVO();
		// The friend record comes from the game server's login reply, so FillData gets a
		// well-formed Amf3Object in which only the photo path is replaced.
		Amf3Object data = (Amf3Object)((Amf3Array)GameServer.Instance.Login()["friends"]).DenseArray[0];
		data["photoPath"] = Image(Png8);
		tiny.FillData(data);
		tiny.GetFriendsTexture(u => got.Add(u));
		tiny.Refresh();
		// The friend with the Png8 photo ends up with a null avatar, and its listener never runs,
		// so the count stays 3.
		Engine.RunFrames(2);
		Assert.Null(tiny.avatar);
		Assert.Equal(3, got.Count);
	}

	[Fact]
	public void HighScoresBatchingCapAndWrongData()
	{
		// Empty high-score strings give no stars at all, and maxLevel 0 is raised to 1. An http
		// photo URL is stored as https.
		JsonNode data = TestScenes.Data();
		data["player"]["highScores"] = "";
		data["player"]["maxLevel"] = 0;
		data["player"]["photoPath"] = "http://pics/me.png";
		data["friends"][0]["highScores"] = "";
		TestScenes.Open("map", data);
		PlayerVO player = PlayerModel.Instance.player;
		Assert.Equal(1, player.max_level);
		Assert.Equal(0, player.overall_stars);
		Assert.Empty(player.stars);
		Assert.Empty(PlayerModel.Instance.friends["2001"].stars);
		Assert.Equal("https://pics/me.png", player.photo_Path);

		// The default data has no player photo and 16 starred levels for friend 2002. Login caps
		// max_level at LEVEL_BATCHING_MAX: a cap of 10 gives 10, and a cap of 20 gives the data's
		// own 14.
		data = TestScenes.Data();
		TestScenes.Open("map", data);
		Assert.Equal(string.Empty, PlayerModel.Instance.player.photo_Path);
		Assert.Equal(16, PlayerModel.Instance.friends["2002"].stars.Count);
		AppConfig.Instance.LEVEL_BATCHING_MAX = 10;
		GameLoader.Login();
		Assert.Equal(10, PlayerModel.Instance.player.max_level);
		AppConfig.Instance.LEVEL_BATCHING_MAX = 20;
		GameLoader.Login();
		Assert.Equal(14, PlayerModel.Instance.player.max_level);

		// GiftVO.FillData rejects a bare string with the message Wrong data type.
		Exception e = Assert.ThrowsAny<Exception>(() => new GiftVO().FillData("label"));
		Assert.Equal("Wrong data type", e.Message);
	}

	[Fact]
	public void LevelArrayGemTaskAndObstacleKeywords()
	{
		TestScenes.Open("map");
		string[] keys = { "wax", "wax_cure", "infected", "infected_cure", "sand", "sand_cure", "ice", "ice_cure", "cobweb", "goal", "wild", "wood", "lava" };
		// Builds one card per keyword. Each card array ends with a child list [i+1, null], a 1 and
		// the keyword, so card i must set only flag i. The 13th keyword, lava, has no flag here,
		// so its card must have every flag false.
		string cards = string.Join(",", keys.Select((k, i) => "[" + i + ",0,0,0,false,false,[" + (i + 1) + ",null],1,\"" + k + "\"]"));
		string props = "{\"mode\":\"puzzle\",\"cards_deck\":5,\"i_b_percent\":[1,2,3],\"i_b_moves\":4,\"i_b_time\":5,\"i_b_strength\":[1,2],\"tasks\":[2,1],\"tasks_values\":[7,8],\"cards\":[" + cards + "]}";
		LevelVO level = new LevelVO();
		// The array is number, area, star thresholds, then the properties. The properties go in as
		// a quoted JSON string because level.properties holds text that InitLevelData parses.
		level.FillData(new JSONObject("[7, 1, [10, 20, 30], " + new JsonArray(props)[0].ToJsonString() + "]"));
		Assert.Equal(new[] { 7, 1 }, new[] { level.number, level.area });
		Assert.Equal(new[] { 10, 20, 30 }, level.stars);
		level.InitLevelData();
		// The tasks [2,1] gain a leading task 0 with value 0, giving 0,2,1 and 0,7,8. A list that
		// already holds 0, such as [1,0], is kept as given.
		Assert.Equal(new List<int> { 0, 2, 1 }, level.tasks);
		Assert.Equal(new List<int> { 0, 7, 8 }, level.tasks_values);
		Assert.Equal(0, level.quantity_of_wood_pieces);

		Func<CardProperties, bool>[] flags = {
			c => c.wax_mode, c => c.wax_cure, c => c.infected_mode, c => c.infected_cure, c => c.sand_mode, c => c.sand_cure,
			c => c.ice_mode, c => c.ice_cure, c => c.cobweb_mode, c => c.goal, c => c.wild_card, c => c.wood_mode };
		for (int i = 0; i < keys.Length; i++)
		{
			CardProperties card = level.cards[i];
			Assert.Equal(new List<int> { i + 1 }, card.childs_ids);
			for (int f = 0; f < flags.Length; f++)
			{
				Assert.Equal(f == i, flags[f](card));
			}
		}

		level = new LevelVO();
		level.properties = props.Replace("[2,1]", "[1,0]");
		level.InitLevelData();
		Assert.Equal(new List<int> { 1, 0 }, level.tasks);
	}

	[Fact]
	public void GiftCooldownsArePerUserAndGiftAndNeverNegative()
	{
		// Cooldowns are kept per user and per gift, with life at 5 s and coins at 20 s. Life for
		// 2001 never blocks 2002, and coins, started 2 s later, still has about 20 s left. At 4 s
		// life has about 1 s left, and at 6 s it is free and reads 0, not a negative number.
		TestScenes.Open("map");
		PlayerModel model = PlayerModel.Instance;
		AppConfig.Instance.giftsCooldowns["life"] = 5;
		AppConfig.Instance.giftsCooldowns["coins"] = 20;
		Assert.Equal(0f, model.GetGiftCooldown("2001", "life"));
		model.SaveGiftCooldown("2001", "life");
		Engine.RunSeconds(2);
		model.SaveGiftCooldown("2001", "coins");
		Assert.True(model.CheckGiftCooldown("2002", "life"));
		Assert.InRange(model.GetGiftCooldown("2001", "coins"), 19.9f, 20.1f);
		Engine.RunSeconds(2);
		Assert.False(model.CheckGiftCooldown("2001", "life"));
		Assert.InRange(model.GetGiftCooldown("2001", "life"), 0.9f, 1.1f);
		Engine.RunSeconds(2);
		Assert.True(model.CheckGiftCooldown("2001", "life"));
		Assert.Equal(0f, model.GetGiftCooldown("2001", "life"));
		Assert.False(model.CheckGiftCooldown("2001", "coins"));
	}
}
