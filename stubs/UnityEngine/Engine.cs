// Stand-in for the Unity engine (not rebuilt): the frame loop. Runs the lifecycle (Awake, OnEnable,
// Start, Update, OnDisable), coroutines, Invoke and messages by name, on simulated time only, so a
// run or a test is deterministic. Engine is the one driver the start and the tests use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waiting;
		internal float resume_at;
		internal int frame;
		internal bool done;
	}

	public static class Engine
	{
		/// <summary>Seconds of simulated time in one frame.</summary>
		public static float FrameTime = 1f / 30f;

		/// <summary>Exceptions thrown by the game's code inside the loop; the engine logs them and goes on.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		private static readonly List<GameObject> _objects = new List<GameObject>();
		private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		private static readonly List<KeyValuePair<float, KeyValuePair<MonoBehaviour, string>>> _invokes = new List<KeyValuePair<float, KeyValuePair<MonoBehaviour, string>>>();
		private static readonly Dictionary<string, List<MethodInfo>> _methods = new Dictionary<string, List<MethodInfo>>();

		public static IEnumerable<GameObject> Roots
		{
			get { return _objects.Where(go => go.transform.parent == null && !go._asset).ToList(); }
		}

		/// <summary>Marks a hierarchy as an asset: it gets no lifecycle and Find skips it; its copies are live.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			if (go.activeInHierarchy)
			{
				Deactivated(go);
			}
			go._asset = true;
			go._active = true;
			return go;
		}

		public static void RunSeconds(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 0.0001);
			RunFrames(frames);
		}

		public static void RunFrames(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Step();
			}
		}

		public static void Step()
		{
			Time.frameCount++;
			Time.deltaTime = FrameTime;
			Time.time += FrameTime;

			List<MonoBehaviour> live = Behaviours();
			StartPending(live);
			foreach (MonoBehaviour mb in live)
			{
				if (mb._started && Runs(mb))
				{
					CallMethod(mb, "Update", null, false);
				}
			}

			foreach (Coroutine co in _coroutines.ToList())
			{
				// In this stub a coroutine wakes only after null, a WaitForSeconds,
				// WaitForEndOfFrame or a finished Coroutine, so a yield of any other value, such
				// as 0, leaves it waiting forever; Unity resumes such a yield on the next frame.
				if (co.done || co.frame >= Time.frameCount || co.waiting is WaitForEndOfFrame)
				{
					continue;
				}
				if ((co.waiting == null) ||
					(co.waiting is WaitForSeconds && Time.time >= co.resume_at - 0.0001f) ||
					(co.waiting is Coroutine && ((Coroutine)co.waiting).done))
				{
					Advance(co);
				}
			}

			foreach (var invoke in _invokes.Where(i => i.Key <= Time.time + 0.0001f).ToList())
			{
				_invokes.Remove(invoke);
				if (!invoke.Value.Key._destroyed)
				{
					CallMethod(invoke.Value.Key, invoke.Value.Value, null, false);
				}
			}

			foreach (Coroutine co in _coroutines.Where(c => c.waiting is WaitForEndOfFrame).ToList())
			{
				if (!co.done)
				{
					Advance(co);
				}
			}
		}

		/// <summary>Calls Start on what has not started yet, as the engine does before a frame's Update.</summary>
		public static void StartPending()
		{
			StartPending(Behaviours());
		}

		private static void StartPending(List<MonoBehaviour> live)
		{
			foreach (MonoBehaviour mb in live)
			{
				if (!mb._started && Runs(mb))
				{
					mb._started = true;
					CallMethod(mb, "Start", null, false);
				}
			}
		}

		/// <summary>
		/// Loads a scene as the engine does: every root but those under DontDestroyOnLoad goes, with
		/// its coroutines and invokes; time goes on.
		/// </summary>
		public static void LoadScene()
		{
			foreach (GameObject go in _objects.ToList())
			{
				if (go.transform.parent == null && !go._kept)
				{
					Object.Destroy(go);
				}
			}
			_invokes.RemoveAll(i => i.Value.Key._destroyed);
		}

		/// <summary>A fresh program: every object goes, time is back at 0, PlayerPrefs are empty.</summary>
		public static void Reset()
		{
			foreach (GameObject go in _objects.ToList())
			{
				go._kept = false;
			}
			LoadScene();
			_objects.Clear();
			_coroutines.Clear();
			_invokes.Clear();
			Errors.Clear();
			Time.time = 0;
			Time.deltaTime = 0;
			Time.frameCount = 0;
			Random.Reseed();
			PlayerPrefs._values.Clear();
		}

		private static bool Runs(MonoBehaviour mb)
		{
			return !mb._destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		private static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> result = new List<MonoBehaviour>();
			foreach (GameObject go in _objects)
			{
				if (go.activeInHierarchy)
				{
					result.AddRange(go.components.OfType<MonoBehaviour>());
				}
			}
			return result;
		}

		internal static void Register(GameObject go)
		{
			_objects.Add(go);
		}

		internal static void Unregister(GameObject go)
		{
			_objects.Remove(go);
			foreach (Component c in go.components)
			{
				StopCoroutines(c);
			}
		}

		internal static IEnumerable<GameObject> AllObjects()
		{
			return _objects.ToList();
		}

		internal static bool PathEndsWith(GameObject go, string[] path)
		{
			Transform t = go.transform;
			for (int i = path.Length - 1; i >= 0; i--)
			{
				if (t == null || t.name != path[i])
				{
					return false;
				}
				t = t.parent;
			}
			return true;
		}

		internal static void Activated(GameObject go)
		{
			foreach (Component c in go.components.ToList())
			{
				if (c is MonoBehaviour && go.activeInHierarchy)
				{
					Awaken(c);
				}
			}
			foreach (Transform child in go.transform.children.ToList())
			{
				if (child.gameObject.activeInHierarchy)
				{
					Activated(child.gameObject);
				}
			}
		}

		internal static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
			{
				return;
			}
			if (!mb._awoken)
			{
				mb._awoken = true;
				CallMethod(mb, "Awake", null, false);
			}
			if (mb.enabled && !mb._destroyed)
			{
				CallMethod(mb, "OnEnable", null, false);
			}
		}

		internal static void Deactivated(GameObject go)
		{
			foreach (Component c in go.components.ToList())
			{
				if (c is MonoBehaviour)
				{
					StopCoroutines(c);
					if (((MonoBehaviour)c).enabled)
					{
						CallMethod(c, "OnDisable", null, false);
					}
				}
			}
			foreach (Transform child in go.transform.children.ToList())
			{
				if (child.gameObject._active)
				{
					Deactivated(child.gameObject);
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.owner = owner;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			co.stack.Push(routine);
			_coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(Component owner)
		{
			foreach (Coroutine co in _coroutines.Where(c => c.owner == (object)owner).ToList())
			{
				co.done = true;
				_coroutines.Remove(co);
			}
		}

		private static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Report(e);
					more = false;
					co.stack.Clear();
				}
				if (co.done)
				{
					return;
				}
				if (!more)
				{
					if (co.stack.Count > 0)
					{
						co.stack.Pop();
					}
					if (co.stack.Count == 0)
					{
						co.done = true;
						_coroutines.Remove(co);
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					co.stack.Push((IEnumerator)current);
					continue;
				}
				co.waiting = current;
				co.frame = Time.frameCount;
				if (current is WaitForSeconds)
				{
					co.resume_at = Time.time + ((WaitForSeconds)current).seconds;
				}
				return;
			}
		}

		internal static void Invoke(MonoBehaviour target, string method, float time)
		{
			_invokes.Add(new KeyValuePair<float, KeyValuePair<MonoBehaviour, string>>(Time.time + time, new KeyValuePair<MonoBehaviour, string>(target, method)));
		}

		/// <summary>
		/// Calls a method by name whatever its access, with the value when it takes one parameter.
		/// Returns false when the object has no such method.
		/// </summary>
		internal static bool CallMethod(object target, string name, object value, bool withValue)
		{
			IEnumerable<MethodInfo> methods = Methods(target, name).Where(m => m.GetParameters().Length <= 1);
			MethodInfo method = methods.FirstOrDefault(m => m.GetParameters().Length == 0 || !withValue || value == null ||
				Accepts(m.GetParameters()[0].ParameterType, value)) ?? methods.FirstOrDefault();
			if (method == null)
			{
				return false;
			}
			ParameterInfo[] parameters = method.GetParameters();
			object[] args = new object[parameters.Length];
			if (parameters.Length == 1)
			{
				Type type = parameters[0].ParameterType;
				if (withValue && value != null)
				{
					if (!ConvertTo(type, value, out args[0]))
					{
						return true;
					}
				}
				else if (parameters[0].HasDefaultValue)
				{
					args[0] = parameters[0].DefaultValue;
				}
				else
				{
					args[0] = type.IsValueType ? Activator.CreateInstance(type) : null;
				}
			}
			Call(target, method, args);
			return true;
		}

		/// <summary>
		/// A typed send with several arguments: on each behaviour of the object, the method of that
		/// name taking that many parameters, each argument converted as a single one is.
		/// </summary>
		public static void Send(GameObject go, string name, string[] values)
		{
			bool received = false;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().Where(c => !c._destroyed).ToList())
			{
				MethodInfo method = Methods(mb, name).FirstOrDefault(m => m.GetParameters().Length == values.Length);
				if (method == null)
				{
					continue;
				}
				received = true;
				ParameterInfo[] parameters = method.GetParameters();
				object[] args = new object[values.Length];
				bool converted = true;
				for (int i = 0; i < values.Length && converted; i++)
				{
					converted = ConvertTo(parameters[i].ParameterType, values[i], out args[i]);
				}
				if (converted)
				{
					Call(mb, method, args);
				}
			}
			if (!received)
			{
				Debug.LogError("SendMessage " + name + " with " + values.Length + " arguments has no receiver on " + go.name + "!");
			}
		}

		private static List<MethodInfo> Methods(object target, string name)
		{
			string key = target.GetType().FullName + ":" + name;
			List<MethodInfo> methods;
			if (!_methods.TryGetValue(key, out methods))
			{
				methods = new List<MethodInfo>();
				for (Type t = target.GetType(); t != null; t = t.BaseType)
				{
					methods.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name));
				}
				_methods[key] = methods;
			}
			return methods;
		}

		private static bool ConvertTo(Type type, object value, out object result)
		{
			try
			{
				result = type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
				return true;
			}
			catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
			{
				result = null;
				Debug.LogError("SendMessage cannot pass " + value + " as " + type.Name + "!");
				return false;
			}
		}

		private static void Call(object target, MethodInfo method, object[] args)
		{
			try
			{
				object result = method.Invoke(target, args);
				if (result is IEnumerator && target is MonoBehaviour)
				{
					StartCoroutine((MonoBehaviour)target, (IEnumerator)result);
				}
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
		}

		/// <summary>A typed command's text argument is taken by a number or bool parameter too.</summary>
		private static bool Accepts(Type type, object value)
		{
			return type.IsInstanceOfType(value) || (value is string && type.IsPrimitive);
		}

		private static void Report(Exception e)
		{
			Errors.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
	}
}
