// Stand-in for the NGUI UI kit (not rebuilt): widgets keep the state the scripts set (colour,
// alpha, depth, sprite names, label texts) and tweens really move it over frames, then fire
// onFinished. Drawing itself is not rebuilt: MakePixelPerfect does nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public void MakePixelPerfect()
	{
	}
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
	public int lineWidth;
}

public class UITexture : UIWidget
{
	public Material material;

	public Texture mainTexture
	{
		get { return material == null ? null : material.mainTexture; }
		set
		{
			if (material == null)
			{
				material = new Material(Shader.Find("Unlit/Transparent Colored"));
			}
			material.mainTexture = value;
		}
	}
}

/// <summary>
/// A checkbox; with a radioButtonRoot it is one of a group where only one stays checked.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public Transform radioButtonRoot;

	[SerializeField]
	private bool _checked;

	public bool isChecked
	{
		get { return _checked; }
		// Setting isChecked fires no state-change callback or event and changes no check sprite,
		// unlike NGUI's UICheckbox.
		set
		{
			_checked = value;
			if (value && radioButtonRoot != null)
			{
				foreach (UICheckbox other in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				{
					if (other != this)
					{
						other._checked = false;
					}
				}
			}
		}
	}

	void OnClick()
	{
		isChecked = radioButtonRoot != null || !_checked;
	}
}

/// <summary>
/// Drags its target: each drag moves the target by the drag's delta.
/// </summary>
public class UIDragObject : MonoBehaviour
{
	public Transform target;

	void OnDrag(Vector2 delta)
	{
		target.localPosition += new Vector3(delta.x, delta.y, 0f);
	}
}

public class UISpriteAnimation : MonoBehaviour
{
	public int frame;

	public void Reset(int frame)
	{
		this.frame = frame;
	}
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn }

	public delegate void OnFinished(UITweener tween);

	public OnFinished onFinished;
	public Method method;
	public float delay;
	public float duration = 1f;

	private float _elapsed;

	void Update()
	{
		_elapsed += Time.deltaTime;
		if (_elapsed < delay)
		{
			return;
		}
		float factor = duration > 0f ? (_elapsed - delay) / duration : 1f;
		if (factor < 1f)
		{
			Sample(Ease(factor));
			return;
		}
		Sample(1f);
		enabled = false;
		OnFinished handler = onFinished;
		if (handler != null)
		{
			handler(this);
		}
	}

	private float Ease(float f)
	{
		if (method == Method.EaseIn)
		{
			// EaseIn here squares the factor (0.5 gives 0.25), while NGUI's EaseIn follows a sine
			// curve.
			return f * f;
		}
		return f;
	}

	public void Reset()
	{
		_elapsed = 0f;
		Sample(0f);
	}

	protected abstract void Sample(float factor);

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
		{
			tween = go.AddComponent<T>();
		}
		tween.duration = duration;
		tween._elapsed = 0f;
		tween.onFinished = null;
		tween.enabled = true;
		return tween;
	}

	/// <summary>The widget on the object itself, or else every widget under it.</summary>
	protected UIWidget[] Widgets()
	{
		UIWidget own = GetComponent<UIWidget>();
		return own != null ? new UIWidget[] { own } : GetComponentsInChildren<UIWidget>(true);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float factor)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		return tween;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void Sample(float factor)
	{
		// Every widget under the object, inactive ones too, takes the alpha, where NGUI's
		// TweenAlpha drives one widget or panel.
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
		{
			w.alpha = Mathf.Lerp(from, to, factor);
		}
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		UIWidget w = go.GetComponentInChildren<UIWidget>();
		tween.from = w == null ? 1f : w.alpha;
		tween.to = alpha;
		return tween;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void Sample(float factor)
	{
		foreach (UIWidget w in Widgets())
		{
			w.color = Color.Lerp(from, to, factor);
		}
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Begin<TweenColor>(go, duration);
		UIWidget[] widgets = tween.Widgets();
		tween.from = widgets.Length > 0 ? widgets[0].color : Color.white;
		tween.to = color;
		return tween;
	}
}

public class TweenRotation : UITweener
{
	public Quaternion from = Quaternion.identity;
	public Quaternion to = Quaternion.identity;

	protected override void Sample(float factor)
	{
		transform.localRotation = Quaternion.Slerp(from, to, factor);
	}

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation tween = Begin<TweenRotation>(go, duration);
		tween.from = go.transform.localRotation;
		tween.to = rot;
		return tween;
	}
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent)
	{
		// Unlike NGUI's AddChild, the new child keeps its default layer, and its transform is not
		// reset to the parent's origin.
		GameObject go = new GameObject();
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>Instantiates the prefab under the parent, reset to the parent's origin, named as the prefab.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		go.name = prefab.name;
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		GameObject child = AddChild(go);
		// The widget's depth stays 0, where NGUI's AddWidget puts it above the widgets already
		// under the object.
		child.name = typeof(T).Name;
		return child.AddComponent<T>();
	}

	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}

	public static void Destroy(Object obj)
	{
		Object.Destroy(obj);
	}
}
