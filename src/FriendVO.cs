/*
 * Reads a friend entry from AMF into the UserVO fields and sets is_friend. Numbers go through
 * ToString and TryParse, so a value that fails to parse is left at 0.
 */
using System;
using Amf;

public class FriendVO : UserVO
{

	public FriendVO()
	{
	}

	protected override void fillData(Amf3Object data)
	{
		is_friend = true;

		user_id = data["userId"].ToString();
		username = data["username"].ToString();
		photo_Path = data["photoPath"].ToString();
		int.TryParse(data["overallScore"].ToString(), out overall_score);
		int.TryParse(data["maxLevel"].ToString(), out max_level);
		hi_scores_stars = data["highScores"].ToString();
		// For example, "1200-3,900-2" gives hi_scores[0]=1200, stars[0]=3, hi_scores[1]=900 and
		// stars[1]=2.
		if(!String.IsNullOrEmpty(hi_scores_stars)) {
			string[] scores_by_area = hi_scores_stars.Split(',');
			string score_by_area = string.Empty;
			for(int i=0; i<scores_by_area.Length; i++)
			{
				score_by_area = scores_by_area[i];
				string[] score_stars = score_by_area.Split('-');
				hi_scores[i] = int.Parse(score_stars[0]);
				stars[i] = int.Parse(score_stars[1]);
			}
		}
	}
}
