/*
 * Reads one login answer from GameServer.Instance as AMF3 data and fills the PlayerModel, AppModel
 * and LevelModel singletons from it. Each collection is replaced by a new one, so a second Login
 * throws away what the first one read. The order matters: friends come before gifts because each
 * gift's sender is looked up among the friends, and areas come before levels because each level is
 * added to its area's list. A missing key or a value of the wrong type makes its cast throw, and
 * the whole login stops there.
 */
using System;
using System.Collections.Generic;
using Amf;

/// <summary>
/// The game loader's part: fills the models from the game server's login answer through the value
/// objects' own FillData, as the game's login did.
/// </summary>
public static class GameLoader
{
	public static void Login()
	{
		Amf3Object data = GameServer.Instance.Login();
		PlayerModel playerModel = PlayerModel.Instance;
		AppModel appModel = AppModel.Instance;

		Amf3Object playerData = (Amf3Object)data["player"];
		PlayerVO player = new PlayerVO();
		player.FillData(playerData);
		// Lives arrive as a double and are rounded down: 4.7 becomes 4.
		player.lives = (int)Math.Floor((double)playerData["lives"]);
		player.life_slots = (int)playerData["lifeSlots"];
		playerModel.player = player;
		LevelModel.Instance.current_level = player.current_level;

		playerModel.friends = new Dictionary<string, UserVO>();
		playerModel.friendsToLevels = new Dictionary<int, UserVO>();
		foreach (object item in ((Amf3Array)data["friends"]).DenseArray)
		{
			FriendVO friend = new FriendVO();
			friend.FillData(item);
			// The indexers overwrite, so a repeated user_id keeps the last friend read;
			// friendsToLevels likewise keeps only the last friend read for each max_level.
			playerModel.friends[friend.user_id] = friend;
			playerModel.friendsToLevels[friend.max_level] = friend;
		}

		playerModel.gifts_pending = new List<GiftVO>();
		foreach (object item in ((Amf3Array)data["gifts"]).DenseArray)
		{
			GiftVO gift = new GiftVO();
			gift.FillData(item);
			gift.request_id = (string)((Amf3Object)item)["requestId"];
			// This depends on the friends loop above having filled playerModel.friends.
			gift.sender = playerModel.GetUser((string)((Amf3Object)item)["senderId"]);
			playerModel.gifts_pending.Add(gift);
		}

		appModel.areas_library = new List<AreaVO>();
		foreach (object item in ((Amf3Array)data["areas"]).DenseArray)
		{
			AreaVO area = new AreaVO();
			area.FillData(item);
			appModel.areas_library.Add(area);
		}

		appModel.levels_library = new List<LevelVO>();
		foreach (object item in ((Amf3Array)data["levels"]).DenseArray)
		{
			LevelVO level = new LevelVO();
			level.FillData(item);
			appModel.levels_library.Add(level);
			// Area numbers are 1-based: area 1 is index 0. An area number outside the list throws
			// ArgumentOutOfRangeException.
			appModel.areas_library[level.area - 1].levels_library.Add(level);
		}

		appModel.items_library = new Dictionary<string, ItemVO>();
		foreach (object item in ((Amf3Array)data["items"]).DenseArray)
		{
			ItemVO vo = new ItemVO();
			vo.FillData(item);
			// Items are keyed by name, so a repeated name keeps the later item.
			appModel.items_library[vo.name] = vo;
		}

		appModel.packages = new List<PackageVO>();
		foreach (object item in ((Amf3Array)data["packages"]).DenseArray)
		{
			PackageVO package = new PackageVO();
			package.id = (int)((Amf3Object)item)["id"];
			package.currency = (int)((Amf3Object)item)["currency"];
			appModel.packages.Add(package);
		}

		appModel.google_sku_info = new List<Prime31.GoogleSkuInfo>();
		foreach (object item in ((Amf3Array)data["skus"]).DenseArray)
		{
			Prime31.GoogleSkuInfo sku = new Prime31.GoogleSkuInfo();
			sku.productId = (string)((Amf3Object)item)["productId"];
			sku.price = (string)((Amf3Object)item)["price"];
			appModel.google_sku_info.Add(sku);
		}

		appModel.consecutive_days = (int)data["consecutiveDays"];
		appModel.is_bonus = (bool)data["isBonus"];
		appModel.try_again = (bool)data["tryAgain"];
		appModel.show_promo = (bool)data["showPromo"];
		appModel.show_fb_login = (bool)data["showFbLogin"];
		LevelModel.Instance.is_treasure_won = (bool)data["treasureWon"];
		appModel.user_type = (string)data["userType"];
	}
}
