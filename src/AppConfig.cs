/*
 * Keeps the game's tuning values, booster ids, server names and scene links in one component that
 * lasts across scenes and is reached through Instance. Other code reads it. Table layout uses the
 * card size and dialogsMulty. ChronoModel adds LIFE_REFILL_TIME seconds for each refilled life.
 * AppModel cuts store ids by PRODUCT_ID's tail. PopUpsControllerBase stores itself in
 * popupsController on Awake. The class also offers an MD5 hex digest, a tablet check and the
 * console switch.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// AppConfig
/// </summary>
public class AppConfig : MonoBehaviour
{
	public const string BOOST_EXTRA_CARDS = "extra_cards";
	public const string BOOST_EXTRA_JOKER = "extra_joker";
	public const string BOOST_SAVE_CARD = "save_card";
	public const string BOOST_WILD_CARD = "wild_card";
	public const string BOOST_EXTRA_TIME = "extra_time";
	public const string BOOST_CURE_ALL_FROZEN = "cure_all_frozen";

	//screen
	public float pixelSize = 1f;
	/// <summary>
	/// Layout scale: the card steps on a blitz table and the tutorial arrow's 100-unit lift are
	/// both multiplied by it.
	/// </summary>
	public float dialogsMulty = 1f;
	public int screenHeight = 768;

	//cards
	public int card_width = 70;
	/// <summary>
	/// A blitz table puts its rows half of this height times dialogsMulty apart: 110 at scale 1
	/// gives 55, so neighbouring rows overlap by half a card.
	/// </summary>
	public int card_height = 110;
	public float Start_single_card_animation_duration = 0.5f;
	public float Start_table_animation_duration = 2f;

	//map
	public List<TreasureVO> TREASURES = new List<TreasureVO>()
	{
		new TreasureVO(){ id = 1, stars = 15, coins = 50, cash = 0 },
		new TreasureVO(){ id = 2, stars = 40, coins = 100, cash = 0 },
		new TreasureVO(){ id = 3, stars = 65, coins = 150, cash = 5 },
		new TreasureVO(){ id = 4, stars = 90, coins = 200, cash = 10 }
	};
	public bool mapFirstLoad = true;
	public int RATE_US_LEVELS_DELTA = 5;
	public int LEVEL_BATCHING_MAX = 0;

	//server
	public string GATEWAY_URL = "http://127.0.0.1/amf/gateway";
	public string REST_API_BASE_URL = "http://127.0.0.1/api";
	public string LIVE_SERVICE = "LiveService";
	public string GET_LIVES_METHOD = "getLives";
	public string STORE_SERVICE = "StoreService";
	public string CLAIM_AREA_METHOD = "claimArea";
	public string ADD_CASH_COINS_METHOD = "addCashCoins";
	public string API_SECRET = "local-api-secret";

	//store
	public string PRODUCT_ID = "com.example.cards.pack";

	//lives, bonuses, gifts
	public int LIFE_REFILL_TIME = 1800;
	public int DAY_COINS_BONUS = 100;
	public Dictionary<string, double> giftsCooldowns = new Dictionary<string, double>()
	{
		{ "life", 86400 },
		{ "coins", 86400 }
	};

	//scene links
	public GiftsButtonManager giftsButton;
	public PopUpsControllerBase popupsController;
	public bool timeConsoleEnabled;

	private static AppConfig _instance;
	public static AppConfig Instance
	{
		get{
			// The first read makes an "AppConfig" object that is kept across scene loads; every
			// later read returns that same component.
			if(AppConfig._instance == null)
			{
				GameObject go = new GameObject("AppConfig");
				GameObject.DontDestroyOnLoad(go);
				AppConfig._instance = go.AddComponent<AppConfig>();
			}
			return AppConfig._instance;
		}
	}

	public AudioClip GetClipByName(string clip_name)
	{
		return new AudioClip(clip_name);
	}

	public bool isTablet()
	{
		// True only when the device name starts with "iPad"; every other device counts as not a
		// tablet.
		return retinaProAtlasController.currentDeviceName.StartsWith("iPad");
	}

	public string Md5Sum(string str)
	{
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(str));
		StringBuilder sb = new StringBuilder();
		for(int i=0; i<hash.Length; i++)
		{
			// Each of the 16 digest bytes becomes two lowercase hex digits, e.g. byte 10 gives
			// "0a", so the result always has 32 characters.
			sb.Append(hash[i].ToString("x2"));
		}
		return sb.ToString();
	}

	/// <summary>
	/// Applies the console choice that ConsoleSwitcher stores in PlayerPrefs "console"; a missing key counts as off.
	/// </summary>
	public void Console()
	{
		GameObject go = GameObject.Find("UI Root (2D)");
		global::Console co = go.GetComponent<global::Console>();

		// Only a stored 1 turns the console on; a stored 0 or any other value switches it off.
		if(PlayerPrefs.HasKey("console") && PlayerPrefs.GetInt("console") == 1)
		{
			co.enabled = true;
			timeConsoleEnabled = true;
		}
		else
		{
			co.enabled = false;
		}
	}
}
