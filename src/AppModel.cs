/*
 * Holds the session's data in a persistent component reached through Instance: the user type,
 * flags for pop-ups the map shows on entry, the area, level and item libraries, and the store
 * packages with their Google sku info. ProductStoreIdToServerId turns a store product id into the
 * package id the server knows, using AppConfig.PRODUCT_ID. The SendStats methods only write to the
 * Unity log.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AppModel
/// </summary>
public class AppModel : MonoBehaviour
{
	public string user_type = "guest";

	//map pop-ups on entry
	public bool try_again;
	public bool is_bonus;
	public bool show_promo;
	public bool show_fb_login;

	public int consecutive_days;

	public List<AreaVO> areas_library = new List<AreaVO>();
	public List<LevelVO> levels_library = new List<LevelVO>();
	public Dictionary<string, ItemVO> items_library = new Dictionary<string, ItemVO>();

	//store
	public List<PackageVO> packages = new List<PackageVO>();
	public List<Prime31.GoogleSkuInfo> google_sku_info = new List<Prime31.GoogleSkuInfo>();
	public bool buyAfterCoinsPurchase;

	private static AppModel _instance;
	public static AppModel Instance
	{
		get{
			if(AppModel._instance == null)
			{
				GameObject go = new GameObject("AppModel");
				GameObject.DontDestroyOnLoad(go);
				AppModel._instance = go.AddComponent<AppModel>();
			}
			return AppModel._instance;
		}
	}

	/// <summary>
	/// The store id is the sku's tail after its last dot (PRODUCT_ID's tail + package id), e.g. "pack6" gives "6".
	/// </summary>
	public string ProductStoreIdToServerId(string product_store_id)
	{
		string product_id = AppConfig.Instance.PRODUCT_ID;
		string prefix = product_id.Substring(product_id.LastIndexOf(".")+1);
		// Only the prefix's length is used, so the id must start with it; an id shorter than the
		// prefix makes Substring throw.
		return product_store_id.Substring(prefix.Length);
	}

	public void SendStats_error(string category, string message)
	{
		Debug.Log("[AppModel] [SendStats_error] ["+category+"] "+message);
	}

	public void SendStats_purchase_award(string currency, int quantity)
	{
		Debug.Log("[AppModel] [SendStats_purchase_award] ["+currency+"] "+quantity);
	}
}
