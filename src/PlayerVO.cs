/*
 * The local player's data from AMF: profile fields, per-area scores and stars with their star
 * total, current level and currency.
 */
using System;
using Amf;

public class PlayerVO : UserVO
{
	public int current_level;
	public int life_slots;
	public int overall_stars;
	public int coins;
	public int cash;
	public int lives;
	public float cash_difference;
	public float coins_difference;
	public UnityEngine.Texture2D avatar;

	public int attemptsPerSession;

	public PlayerVO()
	{
	}

	protected override void fillData(Amf3Object data)
	{
		overall_stars = 0;
		user_id = (string)data["userId"];
		username = (string)data["username"];
		photo_Path = (string)data["photoPath"];
		// This one photo path value is replaced by an empty string.
		if(photo_Path == "https://sample.pic") photo_Path = string.Empty;
		the_value = (data["value"] == null)? 0 : ((int)data["value"]);
		treasures = (int)data["treasures"];
		overall_score = (int)data["overallScore"];
		max_level = (int)data["maxLevel"];
		hi_scores_stars = (string)data["highScores"];
		// max_level is at least 1. When LEVEL_BATCHING_MAX is positive, it is also at most that
		// cap: 0 becomes 1, and 75 with a cap of 60 becomes 60.
		if(max_level < 1) max_level = 1;

		if (AppConfig.Instance.LEVEL_BATCHING_MAX > 0 && max_level > AppConfig.Instance.LEVEL_BATCHING_MAX)
		{
			max_level = AppConfig.Instance.LEVEL_BATCHING_MAX;
		}

		string[] scores_by_area = hi_scores_stars.Split(',');
		string score_by_area = string.Empty;
		// Strings of one character or less are skipped. Otherwise each area's stars also add to
		// overall_stars, so "1200-3,900-2" gives 5.
		if (hi_scores_stars.Length > 1)
		{
			for (int i=0; i<scores_by_area.Length; i++)
			{
				score_by_area = scores_by_area[i];
				string[] score_stars = score_by_area.Split('-');
				hi_scores[i] = int.Parse(score_stars[0]);
				stars[i] = int.Parse(score_stars[1]);
					
				overall_stars += int.Parse(score_stars[1]);
			}
		}
		
		current_level = (int)data["currentLevel"];
		if(current_level < 1) current_level = 1;
		coins = (int)data["coins"];
		cash = (int)data["cash"];
	}
}
