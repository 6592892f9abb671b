// Stands in for the game server (the remote service behind the AMF gateway and the payments REST
// api). It is not rebuilt: it keeps one player's server-side state, loaded from stubs/server.json
// beside the program (or the file named by the env var GAME_SERVER_DATA), and computes each answer
// from that state and the request. Its clock is the engine's simulated time. A state with
// "offline": true refuses every call, as an unreachable server would.
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;
using Amf;

public class GameServer : MonoBehaviour
{
	private JsonObject _state;

	private static GameServer _instance;
	public static GameServer Instance
	{
		get{
			if(GameServer._instance == null)
			{
				GameObject go = new GameObject("GameServer");
				GameObject.DontDestroyOnLoad(go);
				GameServer._instance = go.AddComponent<GameServer>();
				GameServer._instance.Load();
			}
			return GameServer._instance;
		}
	}

	private void Load()
	{
		string path = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
		if (string.IsNullOrEmpty(path))
		{
			path = Path.Combine(AppContext.BaseDirectory, "stubs", "server.json");
		}
		_state = JsonNode.Parse(File.ReadAllText(path)).AsObject();
	}

	/// <summary>
	/// The login answer: player (with its lives now), areas, the levels of owned areas, items,
	/// friends, pending gifts, packages, the store's SKU prices, consecutive days, bonus flag, user type.
	/// </summary>
	public Amf3Object Login()
	{
		Amf3Object answer = new Amf3Object();

		Amf3Object player = (Amf3Object)ToAmf(_state["player"]);
		player["lives"] = CurrentLives();
		answer["player"] = player;

		answer["areas"] = ToAmf(_state["areas"]);

		Amf3Array levels = new Amf3Array();
		foreach (JsonNode level in _state["levels"].AsArray())
		{
			if (AreaOwned(Int(level["area"])))
			{
				levels.DenseArray.Add(LevelToAmf(level));
			}
		}
		answer["levels"] = levels;

		answer["items"] = ToAmf(_state["items"]);
		answer["friends"] = ToAmf(_state["friends"]);
		answer["gifts"] = ToAmf(_state["gifts"]);

		Amf3Array packages = new Amf3Array();
		Amf3Array skus = new Amf3Array();
		foreach (JsonNode package in _state["packages"].AsArray())
		{
			Amf3Object pack = new Amf3Object();
			pack["id"] = Int(package["id"]);
			pack["currency"] = Int(package["currency"]);
			packages.DenseArray.Add(pack);

			Amf3Object sku = new Amf3Object();
			sku["productId"] = AppConfig.Instance.PRODUCT_ID + Int(package["id"]);
			sku["price"] = (string)package["price"];
			skus.DenseArray.Add(sku);
		}
		answer["packages"] = packages;
		answer["skus"] = skus;

		answer["consecutiveDays"] = ToAmf(_state["consecutiveDays"]);
		answer["isBonus"] = ToAmf(_state["isBonus"]);
		answer["tryAgain"] = ToAmf(_state["tryAgain"]);
		answer["showPromo"] = ToAmf(_state["showPromo"]);
		answer["showFbLogin"] = ToAmf(_state["showFbLogin"]);
		answer["treasureWon"] = ToAmf(_state["treasureWon"]);
		answer["userType"] = ToAmf(_state["userType"]);
		return answer;
	}

	/// <summary>
	/// An AMF gateway call; throws (the client's fail handler) when offline or for an unknown call.
	/// </summary>
	public object Call(string service, string method, Amf3Array args)
	{
		CheckOnline();
		AppConfig config = AppConfig.Instance;

		if (service == config.LIVE_SERVICE && method == config.GET_LIVES_METHOD)
		{
			JsonNode player = _state["player"];
			Amf3Object answer = new Amf3Object();
			answer["lives"] = CurrentLives();
			answer["lifeSlots"] = Int(player["lifeSlots"]);
			answer["freeLives"] = (int)Math.Max(0, Number(player["freeLives"]) - Time.time);
			return answer;
		}

		if (service == config.STORE_SERVICE && method == config.CLAIM_AREA_METHOD)
		{
			int number = (int)args.DenseArray[0];
			JsonNode area = FindArea(number);
			if (area == null)
			{
				throw new Exception("No area " + number);
			}
			area["owned"] = true;

			Amf3Array levels = new Amf3Array();
			foreach (JsonNode level in _state["levels"].AsArray())
			{
				if (Int(level["area"]) == number)
				{
					levels.DenseArray.Add(LevelToAmf(level));
				}
			}
			Amf3Object answer = new Amf3Object();
			answer["nextAreaLevels"] = levels;
			return answer;
		}

		if (service == config.STORE_SERVICE && method == config.ADD_CASH_COINS_METHOD)
		{
			JsonNode player = _state["player"];
			player["cash"] = Int(player["cash"]) + (int)args.DenseArray[0];
			Amf3Object answer = new Amf3Object();
			answer["cash"] = Int(player["cash"]);
			return answer;
		}

		throw new Exception("Unknown call " + service + "." + method);
	}

	/// <summary>
	/// A form post to the payments api: checks the hash (md5 of device_id + secret for a guest, of
	/// uid + token + secret for a signed-in user), credits the package to the player's cash and
	/// answers the success text; throws (the fail handler) on a bad hash.
	/// </summary>
	public string Post(string url, WWWForm form)
	{
		CheckOnline();
		string secret = AppConfig.Instance.API_SECRET;
		string expected;

		if (url.EndsWith("/verifyAndroidMobilePayments/format/xml"))
		{
			expected = Md5(form.fields["device_id"] + secret);
		}
		else if (url.EndsWith("/verifyAndroidPayments/format/xml"))
		{
			expected = Md5(form.fields["uid"] + form.fields["token"] + secret);
		}
		else
		{
			throw new Exception("Unknown url " + url);
		}

		if (form.fields["hash"] != expected)
		{
			throw new Exception("<response><status>fail</status><error>wrong hash</error></response>");
		}

		foreach (JsonNode package in _state["packages"].AsArray())
		{
			if (Int(package["id"]).ToString() == form.fields["package_id"])
			{
				JsonNode player = _state["player"];
				player["cash"] = Int(player["cash"]) + Int(package["currency"]);
			}
		}
		return "<response><status>ok</status></response>";
	}

	private void CheckOnline()
	{
		if (_state["offline"] != null && (bool)_state["offline"])
		{
			throw new Exception("Server unreachable");
		}
	}

	/// <summary>
	/// Lives refill with time: stored lives (at livesTime) plus one per LIFE_REFILL_TIME, up to the slots.
	/// </summary>
	private double CurrentLives()
	{
		JsonNode player = _state["player"];
		double elapsed = Time.time - Number(player["livesTime"]);
		double lives = Number(player["lives"]) + elapsed / AppConfig.Instance.LIFE_REFILL_TIME;
		return Math.Min(Number(player["lifeSlots"]), lives);
	}

	private bool AreaOwned(int number)
	{
		JsonNode area = FindArea(number);
		return area != null && (bool)area["owned"];
	}

	private JsonNode FindArea(int number)
	{
		foreach (JsonNode area in _state["areas"].AsArray())
		{
			if (Int(area["number"]) == number)
			{
				return area;
			}
		}
		return null;
	}

	private Amf3Object LevelToAmf(JsonNode level)
	{
		Amf3Object vo = new Amf3Object();
		vo["number"] = Int(level["number"]);
		vo["area"] = Int(level["area"]);
		vo["stars"] = ToAmf(level["stars"]);
		JsonNode properties = level["properties"];
		vo["properties"] = (properties is JsonObject) ? properties.ToJsonString() : (string)properties;
		return vo;
	}

	/// <summary>
	/// JSON into AMF containers: whole numbers as int, fractional ones as double.
	/// </summary>
	private static object ToAmf(JsonNode node)
	{
		if (node == null)
		{
			return null;
		}
		if (node is JsonObject)
		{
			Amf3Object obj = new Amf3Object();
			foreach (var pair in node.AsObject())
			{
				obj[pair.Key] = ToAmf(pair.Value);
			}
			return obj;
		}
		if (node is JsonArray)
		{
			Amf3Array arr = new Amf3Array();
			foreach (JsonNode item in node.AsArray())
			{
				arr.DenseArray.Add(ToAmf(item));
			}
			return arr;
		}
		switch (node.GetValueKind())
		{
			case System.Text.Json.JsonValueKind.String:
				return (string)node;
			case System.Text.Json.JsonValueKind.True:
				return true;
			case System.Text.Json.JsonValueKind.False:
				return false;
		}
		double d = Number(node);
		if (d == Math.Floor(d) && d >= int.MinValue && d <= int.MaxValue)
		{
			return (int)d;
		}
		return d;
	}

	private static double Number(JsonNode node)
	{
		return node == null ? 0 : double.Parse(node.ToJsonString(), CultureInfo.InvariantCulture);
	}

	private static int Int(JsonNode node)
	{
		return (int)Number(node);
	}

	private static string Md5(string text)
	{
		return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
	}
}
