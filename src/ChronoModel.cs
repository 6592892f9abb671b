using System.Collections;
using UnityEngine;

/// <summary>
/// ChronoModel. Keeps the game clock (seconds of Time.time), the next life's refill time and the
/// unlimited lives left.
/// </summary>
public class ChronoModel : MonoBehaviour
{
	/// <summary>
	/// current_time at which the next life comes; 0 = none.
	/// </summary>
	public int life_refill_time;

	/// <summary>
	/// Seconds of unlimited lives left; -1 = none.
	/// </summary>
	public int unlimited_lifes_time = -1;

	private bool _timer_started;

	private static ChronoModel _instance;
	public static ChronoModel Instance
	{
		get{
			if(ChronoModel._instance == null)
			{
				GameObject go = new GameObject("ChronoModel");
				GameObject.DontDestroyOnLoad(go);
				ChronoModel._instance = go.AddComponent<ChronoModel>();
			}
			return ChronoModel._instance;
		}
	}

	public double current_time
	{
		get
		{
			return Time.time;
		}
	}

	/// <summary>
	/// Zero seconds (or less) means no unlimited lives.
	/// </summary>
	public void SetUnlimitedLivesTime(int seconds)
	{
		if(seconds > 0)
		{
			unlimited_lifes_time = seconds;
		}
		else
		{
			unlimited_lifes_time = -1;
		}
	}

	public void InitTimer()
	{
		if(!_timer_started)
		{
			_timer_started = true;
			StartCoroutine(Timer());
		}
	}

	IEnumerator Timer()
	{
		while(true)
		{
			yield return new WaitForSeconds(1f);
			Tick();
		}
	}

	private void Tick()
	{
		bool changed = false;
		PlayerVO player = PlayerModel.Instance.player;

		if(life_refill_time > 0 && current_time >= life_refill_time)
		{
			if(player.lives < player.life_slots)
			{
				player.lives++;
				changed = true;
			}

			if(player.lives < player.life_slots)
			{
				life_refill_time += AppConfig.Instance.LIFE_REFILL_TIME;
			}
			else
			{
				life_refill_time = 0;
			}
		}

		if(unlimited_lifes_time > -1)
		{
			unlimited_lifes_time--;
			if(unlimited_lifes_time <= 0)
			{
				unlimited_lifes_time = -1;
			}
			changed = true;
		}

		if(changed)
		{
			PlayerModel.Instance.Updated();
		}
	}
}
