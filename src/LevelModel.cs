/*
 * Keeps the current level's state in a persistent component reached through Instance. Listeners
 * subscribe to DataUpdate, and Updated forwards a GameEventArgs to them. PauseLevel only sets the
 * paused flag.
 */
using UnityEngine;

/// <summary>
/// LevelModel
/// </summary>
public class LevelModel : MonoBehaviour
{
	//delegates
	public delegate void SendUpdate (GameEventArgs args);
	public event SendUpdate DataUpdate;

	public int current_level;
	public LevelVO level;
	public bool has_advanced_level;
	public bool is_treasure_won;
	public int iceCures;
	public int scoreLastAdded;
	public bool paused;

	private static LevelModel _instance;
	public static LevelModel Instance
	{
		get{
			if(LevelModel._instance == null)
			{
				GameObject go = new GameObject("LevelModel");
				GameObject.DontDestroyOnLoad(go);
				LevelModel._instance = go.AddComponent<LevelModel>();
			}
			return LevelModel._instance;
		}
	}

	public void PauseLevel(bool pause)
	{
		paused = pause;
	}

	public void Updated(GameEventArgs args)
	{
		// With no subscriber the event is null, so this check skips the call.
		if (this.DataUpdate != null)
		{
			this.DataUpdate(args);
		}
	}
}
