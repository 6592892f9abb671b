/*
 * Global player state: the current PlayerVO, friend and gift collections, and two events. Updated
 * raises DataUpdate for views of player data. SaveGiftCooldown raises FriendDataUpdate for the
 * friend concerned. Gift cooldowns are kept in PlayerPrefs under giftCooldown_<user>_<gift> and
 * compared with ChronoModel's current time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PlayerModel
/// </summary>
public class PlayerModel : MonoBehaviour
{
	//delegates
	public delegate void SendUpdate ();
	public event SendUpdate DataUpdate;
	public delegate void FriendUpdate (string userId);
	public event FriendUpdate FriendDataUpdate;

	public PlayerVO player = new PlayerVO();
	public Dictionary<string,UserVO> friends = new Dictionary<string,UserVO>();
	public Dictionary<int, UserVO> friendsToLevels = new Dictionary<int, UserVO>();

	public Dictionary<string, UserVO> random_friends = new Dictionary<string,UserVO>();
	public Dictionary<string, UserVO> facebook_friends = new Dictionary<string,UserVO>();
	public Dictionary<string, GiftVO> gifts_received = new Dictionary<string,GiftVO>();
	public List<GiftVO> gifts_pending = new List<GiftVO>();
	public string fb_token = "_";
	public string mobi_id = "_";

	public string device_id
	{
		get
		{
			// The first read copies SystemInfo.deviceUniqueIdentifier into PlayerPrefs. Later
			// reads return the stored value.
			if(PlayerPrefs.HasKey("deviceUniqueIdentifier"))
			{
				return PlayerPrefs.GetString("deviceUniqueIdentifier");
			}
			else
			{
				PlayerPrefs.SetString("deviceUniqueIdentifier",SystemInfo.deviceUniqueIdentifier);
				Debug.Log("[PlayerModel] [get device_id] = "+PlayerPrefs.GetString("deviceUniqueIdentifier"));
				return PlayerPrefs.GetString("deviceUniqueIdentifier");
			}
		}
	}

	public int ratedUs
	{
		get
		{
			int val = 0;
			// A missing key is written as 0, and 0 is returned.
			if(!PlayerPrefs.HasKey("ratedUs"))
			{
				PlayerPrefs.SetInt("ratedUs", 0);
			}
			else
			{
				val = PlayerPrefs.GetInt("ratedUs");
			}
			
			return val;
		}
		set
		{
			PlayerPrefs.SetInt("ratedUs", value);
		}
	}
	
	private static PlayerModel _instance;
	public static PlayerModel Instance
	{
		get{
			// Created on first access and marked DontDestroyOnLoad, so it outlives scene changes.
			if(PlayerModel._instance == null)
			{
				GameObject go = new GameObject("PlayerModel");
				GameObject.DontDestroyOnLoad(go);
				PlayerModel._instance = go.AddComponent<PlayerModel>();
			}
			return PlayerModel._instance;
		}
	}

	public void Updated()
	{
		if (this.DataUpdate != null)
		{
			this.DataUpdate();
		}
	}

	public UserVO GetUser(string user_id)
	{
		// friends is searched before facebook_friends. Returns null when neither has the id.
		if(this.friends.ContainsKey(user_id))
		{
			return this.friends[user_id];
		}
		else if(this.facebook_friends.ContainsKey(user_id))
		{
			return this.facebook_friends[user_id];
		}
		return null;
	}

	public void RemovePendingGift(string request_id)
	{
		for(int i=0; i<this.gifts_pending.Count; i++)
		{
			if(this.gifts_pending[i].request_id == request_id)
			{
				this.gifts_pending.RemoveAt(i);
				// Only the first gift with that request_id is removed.
				break;
			}
		}
	}

	public void SaveGiftCooldown(string user_id, string gift_id)
	{
		string key = "giftCooldown_"+user_id+"_"+gift_id;
		PlayerPrefs.SetFloat(key, (float)ChronoModel.Instance.current_time);
		if(this.FriendDataUpdate != null)
		{
			this.FriendDataUpdate(user_id);
		}
	}

	public bool CheckGiftCooldown(string user_id, string gift_id)
	{
		string key = "giftCooldown_"+user_id+"_"+gift_id;
		if(!PlayerPrefs.HasKey(key))
		{
			return true;
		}
		float last_time = PlayerPrefs.GetFloat(key);
		// True when nothing was saved for the pair or the elapsed time reaches the cooldown. For
		// example, with a cooldown of 100, saved at 1000 and now at 1050, this returns false and
		// GetGiftCooldown returns 50.
		return ChronoModel.Instance.current_time - last_time >= AppConfig.Instance.giftsCooldowns[gift_id];
	}

	public float GetGiftCooldown(string user_id, string gift_id)
	{
		string key = "giftCooldown_"+user_id+"_"+gift_id;
		if(!PlayerPrefs.HasKey(key))
		{
			return 0;
		}
		float last_time = PlayerPrefs.GetFloat(key);
		// Clamped at 0, so an expired cooldown never reads negative.
		return Mathf.Max(0, (float)(AppConfig.Instance.giftsCooldowns[gift_id] - (ChronoModel.Instance.current_time - last_time)));
	}

	private void OnDisable()
	{
		// Dropping all subscribers stops events from reaching listeners after the component is
		// disabled.
		if (this.DataUpdate != null)
		{
			this.DataUpdate = null;
		}
		if (this.FriendDataUpdate != null)
		{
			this.FriendDataUpdate = null;
		}
	}
}
