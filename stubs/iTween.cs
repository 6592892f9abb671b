// Stand-in for the iTween animation kit: MoveTo and ScaleTo with the hashtable keys the scripts
// pass. The object moves over frames (easing is linear), then `oncomplete` is sent with
// `oncompleteparams` to `oncompletetarget` (the moved object by default).
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInCubic, easeOutCirc }

	private bool _scale;
	private Vector3 _from;
	private Vector3 _to;
	private float _time;
	private float _delay;
	private float _elapsed;
	private string _oncomplete;
	private GameObject _oncompletetarget;
	private object _oncompleteparams;

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, false);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, true);
	}

	private static void Launch(GameObject target, Hashtable args, bool scale)
	{
		Hashtable a = new Hashtable();
		foreach (DictionaryEntry e in args)
		{
			a[((string)e.Key).ToLowerInvariant()] = e.Value;
		}
		iTween tween = target.AddComponent<iTween>();
		tween._scale = scale;
		// Both tweens read and write local values. Unity's iTween MoveTo works in world space
		// unless an islocal key is true, but this stub reads no islocal key, so position tweens
		// always move localPosition.
		tween._from = scale ? target.transform.localScale : target.transform.localPosition;
		tween._to = (Vector3)a[scale ? "scale" : "position"];
		tween._time = a.ContainsKey("time") ? System.Convert.ToSingle(a["time"]) : 1f;
		if (a.ContainsKey("speed"))
		{
			tween._time = Vector3.Distance(tween._from, tween._to) / System.Convert.ToSingle(a["speed"]);
		}
		tween._delay = a.ContainsKey("delay") ? System.Convert.ToSingle(a["delay"]) : 0f;
		tween._oncomplete = (string)a["oncomplete"];
		tween._oncompletetarget = (a["oncompletetarget"] as GameObject) ?? target;
		tween._oncompleteparams = a["oncompleteparams"];
	}

	void Update()
	{
		_elapsed += Time.deltaTime;
		if (_elapsed < _delay)
		{
			return;
		}
		float factor = _time > 0f ? (_elapsed - _delay) / _time : 1f;
		Vector3 value = Vector3.Lerp(_from, _to, factor);
		if (_scale)
		{
			transform.localScale = value;
		}
		else
		{
			transform.localPosition = value;
		}
		if (factor >= 1f)
		{
			Destroy(this);
			if (_oncomplete != null && _oncompletetarget != null)
			{
				_oncompletetarget.SendMessage(_oncomplete, _oncompleteparams);
			}
		}
	}
}
