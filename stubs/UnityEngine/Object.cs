// Stand-in for the Unity engine (not rebuilt): the object model the game's scripts run on -
// Object, GameObject, Component, Behaviour, MonoBehaviour and Transform, with the engine's
// lifecycle rules. The frame loop lives in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string _name = string.Empty;
		internal bool _destroyed;

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool a_null = ReferenceEquals(a, null) || a._destroyed;
			bool b_null = ReferenceEquals(b, null) || b._destroyed;
			if (a_null || b_null)
			{
				return a_null && b_null;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		public override bool Equals(object o)
		{
			return this == (o as Object);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		/// <summary>
		/// Destruction is immediate in this stub: OnDisable runs and the object compares equal to
		/// null at once. Unity delays the actual destruction until after the current Update loop,
		/// so the object stays usable for the rest of that frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj != null)
			{
				obj.DestroyNow();
			}
		}

		internal virtual void DestroyNow()
		{
			_destroyed = true;
		}

		/// <summary>Keeps the object's hierarchy through a scene load.</summary>
		public static void DontDestroyOnLoad(Object obj)
		{
			(obj as GameObject ?? ((Component)obj).gameObject)._kept = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		/// <summary>
		/// Copies the whole hierarchy with its components. Public (and [SerializeField]) fields are
		/// copied, references into the copied hierarchy point at the copies.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = Cloner.CloneTree(source, null, map);
			foreach (KeyValuePair<object, object> pair in map.ToList())
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					Cloner.CopyFields(pair.Key, pair.Value, map);
				}
			}
			copy.name = source.name + "(Clone)";
			copy._active = source._active;
			if (copy.activeInHierarchy)
			{
				Engine.Activated(copy);
			}
			return (Object)map[original];
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool _active = true;
		internal bool _asset;
		internal bool _kept;
		private readonly Transform _transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			_transform.gameObject = this;
			components.Add(_transform);
			Engine.Register(this);
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return _active; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (_destroyed || _asset || !_active)
				{
					return false;
				}
				Transform parent = _transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (_active == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			_active = value;
			if (!was && activeInHierarchy)
			{
				Engine.Activated(this);
			}
			else if (was && !activeInHierarchy)
			{
				Engine.Deactivated(this);
			}
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			return components.OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			List<T> result = new List<T>();
			Collect(this, result, includeInactive);
			return result.ToArray();
		}

		private static void Collect<T>(GameObject go, List<T> result, bool includeInactive) where T : Component
		{
			if (!includeInactive && !go._active)
			{
				return;
			}
			result.AddRange(go.components.OfType<T>());
			foreach (Transform child in go._transform.children)
			{
				Collect(child.gameObject, result, includeInactive);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy)
			{
				Engine.Awaken(c);
			}
			return c;
		}

		/// <summary>
		/// Calls the named method, whatever its access, on every MonoBehaviour of this object.
		/// </summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Component c in components.ToList())
			{
				if (c is MonoBehaviour && !c._destroyed)
				{
					received |= Engine.CallMethod(c, methodName, value, true);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name + "!");
			}
		}

		/// <summary>
		/// Finds an active object by name, or by a path of names from a root ("a/b/c").
		/// </summary>
		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject go in Engine.AllObjects())
			{
				if (go.activeInHierarchy && go.name == path[path.Length - 1] && Engine.PathEndsWith(go, path))
				{
					return go;
				}
			}
			return null;
		}

		internal override void DestroyNow()
		{
			if (_destroyed)
			{
				return;
			}
			if (activeInHierarchy)
			{
				Engine.Deactivated(this);
			}
			if (_transform.parent != null)
			{
				_transform.parent.children.Remove(_transform);
			}
			MarkDestroyed();
		}

		private void MarkDestroyed()
		{
			foreach (Transform child in _transform.children.ToList())
			{
				child.gameObject.MarkDestroyed();
			}
			foreach (Component c in components)
			{
				c._destroyed = true;
			}
			_destroyed = true;
			Engine.Unregister(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName, object value = null)
		{
			gameObject.SendMessage(methodName, value);
		}

		internal override void DestroyNow()
		{
			if (_destroyed)
			{
				return;
			}
			if (this is Behaviour && ((Behaviour)this).enabled && gameObject.activeInHierarchy)
			{
				Engine.CallMethod(this, "OnDisable", null, false);
			}
			Engine.StopCoroutines(this);
			gameObject.components.Remove(this);
			_destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		[SerializeField]
		private bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
				{
					return;
				}
				_enabled = value;
				if (gameObject != null && gameObject.activeInHierarchy)
				{
					Engine.CallMethod(this, value ? "OnEnable" : "OnDisable", null, false);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;
		internal bool _started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.Invoke(this, methodName, time);
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform _parent;

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return _parent; }
			set
			{
				bool was = gameObject.activeInHierarchy;
				if (_parent != null)
				{
					_parent.children.Remove(this);
				}
				// In this stub the local position, scale and rotation are kept as they were, so
				// the object's placement in the world moves with the new parent. Unity's parent
				// setter keeps the world position and rewrites the local values.
				_parent = value;
				if (_parent != null)
				{
					_parent.children.Add(this);
				}
				bool now = gameObject.activeInHierarchy;
				if (!was && now)
				{
					Engine.Activated(gameObject);
				}
				else if (was && !now)
				{
					Engine.Deactivated(gameObject);
				}
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>
		/// Only a direct child whose name matches exactly is found here. Unity's Transform.Find
		/// also follows a path such as "a/b" down the hierarchy.
		/// </summary>
		public Transform Find(string name)
		{
			return children.FirstOrDefault(c => c.name == name);
		}

		internal override void DestroyNow()
		{
			// Destroying a Transform removes its whole GameObject in this stub. Unity refuses to
			// destroy a Transform component and logs an error instead.
			gameObject.DestroyNow();
		}
	}

	/// <summary>
	/// Copies hierarchies for Object.Instantiate, as the engine's serializer would.
	/// </summary>
	internal static class Cloner
	{
		internal static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy._active = parent == null ? false : source._active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.localRotation = source.transform.localRotation;
			if (parent != null)
			{
				copy.transform.parent = parent;
			}
			foreach (Component c in source.components)
			{
				if (!(c is Transform))
				{
					Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
					cc.gameObject = copy;
					copy.components.Add(cc);
					map[c] = cc;
				}
			}
			foreach (Transform child in source.transform.children)
			{
				CloneTree(child.gameObject, copy.transform, map);
			}
			return copy;
		}

		internal static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f))
					{
						continue;
					}
					object value = MapValue(f.GetValue(source), f.FieldType, map);
					if (value != Skip)
					{
						f.SetValue(target, value);
					}
				}
			}
		}

		private static readonly object Skip = new object();

		private static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
			{
				return false;
			}
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		private static object MapValue(object value, Type type, Dictionary<object, object> map)
		{
			if (value == null || value is string || type.IsValueType)
			{
				return value;
			}
			if (value is Object)
			{
				object mapped;
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			if (value is Array)
			{
				Array source = (Array)value;
				Type element = type.GetElementType();
				Array copy = Array.CreateInstance(element, source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					copy.SetValue(MapValue(source.GetValue(i), element, map), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				Type element = type.GetGenericArguments()[0];
				foreach (object item in (IList)value)
				{
					copy.Add(MapValue(item, element, map));
				}
				return copy;
			}
			if (value.GetType().IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = Activator.CreateInstance(value.GetType(), true);
				CopyFields(value, copy, map);
				return copy;
			}
			return Skip;
		}
	}
}
