using System;
using Amf;

public class FriendVO : UserVO
{

	public FriendVO()
	{
	}

	protected override void fillData(Amf3Object data)
	{
		base.is_friend = true;

		base.user_id = data["userId"].ToString();
		base.username = data["username"].ToString();
		base.photo_Path = data["photoPath"].ToString();
		int.TryParse(data["overallScore"].ToString(), out base.overall_score);
		int.TryParse(data["maxLevel"].ToString(), out base.max_level);
		base.hi_scores_stars = data["highScores"].ToString();
		if(!String.IsNullOrEmpty(base.hi_scores_stars)) {
			string[] scores_by_area = base.hi_scores_stars.Split(',');
			string score_by_area = string.Empty;
			for(int i=0; i<scores_by_area.Length; i++)
			{
				score_by_area = scores_by_area[i];
				string[] score_stars = score_by_area.Split('-');
				base.hi_scores[i] = int.Parse(score_stars[0]);
				base.stars[i] = int.Parse(score_stars[1]);
			}
		}
	}
}
