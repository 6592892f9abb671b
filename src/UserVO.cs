/*
 * A user's profile data. fillData reads the AMF fields and splits highScores into per-area scores
 * and stars. The avatar loads on demand: Refresh requests the photo, SetPicture stores a usable
 * texture and raises OnInit, and GetFriendsTexture(callback) answers at once or waits for that
 * event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Amf;

public class UserVO : BaseData
{
	public bool is_friend;
	public string user_id;
	public string username;

	private string _photo_Path;
	public string photo_Path
	{
		get{ return _photo_Path; }
		set
		{
			_photo_Path = value.Replace("http://", "https://");
		}
	}

	public int the_value;
	public int treasures;
	public int treasures_added;
	public int overall_score;
	public int max_level;
	
	public string hi_scores_stars;
	public Dictionary<int, int> stars = new Dictionary<int, int>();
	public Dictionary<int,int> hi_scores = new Dictionary<int, int>();

	public Texture2D avatar;


	private event EventHandlerFriend OnInit;
	private bool isPictureNormal;

	public UserVO()
	{
	}


	protected override void fillData(Amf3Object data)
	{
		is_friend = false;

		user_id = (string)data["userId"];
		username = (string)data["username"];
		the_value = (data["value"] == null)? 0 : ((int)data["value"]);
		treasures = (int)data["treasures"];
		overall_score = (int)data["overallScore"];
		max_level = (int)data["maxLevel"];
		hi_scores_stars = (string)data["highScores"];

		// An empty or missing highScores leaves both dictionaries unchanged.
		if (string.IsNullOrEmpty(hi_scores_stars))
		{
			return;
		}

		string[] scores_by_area = hi_scores_stars.Split(',');
		string score_by_area = string.Empty;
		for (int i=0; i<scores_by_area.Length; i++)
		{
			score_by_area = scores_by_area[i];
			string[] score_stars = score_by_area.Split('-');
			hi_scores[i] = int.Parse(score_stars[0]);
			stars[i] = int.Parse(score_stars[1]);
		}
	}

	public string FirstName()
	{
		if (string.IsNullOrEmpty(username))
		{
			return string.Empty;
		}
			
		// Returns the text before the first space: "Ann Lee" gives Ann.
		string[] names = username.Split(' ');
		if (names.Length > 0)
		{
			return names[0];
		}
		return username;
	}

	public void Refresh()
	{
		// Acts only until a usable picture is known. Without an avatar it starts a download that
		// reports to SetPicture. With one, it marks the picture usable and raises OnInit, ignoring
		// listener exceptions.
		if (!isPictureNormal)
		{
			if (avatar == null)
			{
				try
				{
					WWWSingleton.Instance.RunRequestGetTexture(photo_Path, SetPicture);
				}
				catch (Exception)
				{
					isPictureNormal = false;
				}
			}
			else
			{
				isPictureNormal = true;
				if (OnInit != null)
				{
					try
					{
						OnInit(this);
					}
					catch
					{
					}
				}
			}
		}
	}

	public Texture2D GetFriendsTexture()
	{
		avatar.wrapMode = TextureWrapMode.Clamp;
		return avatar;
	}

	public void GetFriendsTexture(EventHandlerFriend callback)
	{
		if (avatar != null)
		{
			callback(this);
		}
		else
		{
			// Listeners stay subscribed after OnInit fires and leave only through RemoveListener.
			OnInit += callback;
		}
	}

	public void RemoveListener(EventHandlerFriend callback)
	{
		OnInit -= callback;
	}

	private void SetPicture(Texture2D texture)
	{
		if (texture == null)
		{
			return;
		}

		// A null texture or one of exactly 8 by 8 pixels is ignored, so avatar stays unset and
		// listeners keep waiting.
		if (texture.width == 8 && texture.height == 8)
		{
			return;
		}

		avatar = texture;
		
		isPictureNormal = true;
		if (OnInit != null)
		{
			try
			{
				OnInit(this);
			}
			catch
			{
			}
		}
	}
}
