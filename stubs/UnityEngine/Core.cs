// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class Object
	{
		private static int nextId = 1;
		[NonSerialized] internal int id = nextId++;
		[NonSerialized] internal bool destroyed;
		private string _name;
		public virtual string name { get { return _name; } set { _name = value; } }

		public int GetInstanceID() { return id; }

		internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return id; }
		/// <summary>
		/// Returns the name only; Unity's ToString adds the type in brackets, as in "Player
		/// (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = Instantiate(original);
			Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return copy;
		}
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Host.ScheduleDestroy(obj, t); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool keep;
		[NonSerialized] internal bool prefab;
		private bool active = true;
		/// <summary>
		/// Any string is taken as a tag, and FindGameObjectWithTag gives null for an unknown one;
		/// Unity throws for tags not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		/// <summary>
		/// Names a parameterless new object "GameObject"; Unity names it "New Game Object".
		/// </summary>
		public GameObject() : this("GameObject") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			var t = new Transform();
			t.go = this;
			components.Add(t);
			if (inScene) Host.AddRoot(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.go.active) return false;
				return !prefab && !destroyed && !transform.root.gameObject.prefab;
			}
		}

		internal void SetActiveQuiet(bool value) { active = value; }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			bool now = activeInHierarchy;
			if (!was && now) Host.Activate(this);
			else if (was && !now) Host.Deactivate(this);
		}

		public T GetComponent<T>() { return (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed); }
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T();
			Attach(c);
			return c;
		}
		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (activeInHierarchy && c is MonoBehaviour mb) Host.Wake(mb);
		}

		public void SendMessage(string methodName) { Messages.Send(this, methodName, null, false, true); }
		public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, true, true); }
		public void SendMessageUpwards(string methodName) { Messages.SendUpwards(this, methodName, null, false); }
		public void SendMessageUpwards(string methodName, object value) { Messages.SendUpwards(this, methodName, value, true); }

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string[] parts = name.Trim('/').Split('/', 2);
				foreach (GameObject r in Host.Roots())
					if (r.name == parts[0] && r.activeInHierarchy)
					{
						Transform t = r.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return Host.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Host.AllObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public Transform transform { get { return go.transform; } }
		public GameObject gameObject { get { return go; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessageUpwards(string methodName) { go.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { go.SendMessageUpwards(methodName, value); }
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour mb && go != null && go.activeInHierarchy) Host.EnableChanged(mb);
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started, onEnabled;

		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time); }
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal bool done;
	}

	public class AsyncOperation
	{
		/// <summary>
		/// Every operation here reports done at once; in Unity isDone turns true only once the work
		/// finishes over later frames.
		/// </summary>
		public virtual bool isDone { get { return true; } }
	}

	// Position, z-rotation and scale composed through the parents (2D: x/y rotation kept but not composed).
	public class Transform : Component
	{
		private Transform _parent;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		private Vector3 _localPosition;
		private Vector3 _localEuler;
		private Vector3 _localScale = Vector3.one;

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
		public Vector3 localEulerAngles { get { return new Vector3(Wrap(_localEuler.x), Wrap(_localEuler.y), Wrap(_localEuler.z)); } set { _localEuler = value; } }
		public Quaternion localRotation { get { return Quaternion.Euler(_localEuler); } set { _localEuler = value.eulerAngles; } }

		private float worldZ { get { float z = 0; for (Transform t = this; t != null; t = t._parent) z += t._localEuler.z; return z; } }
		public Vector3 eulerAngles
		{
			get { return new Vector3(Wrap(_localEuler.x), Wrap(_localEuler.y), Wrap(worldZ)); }
			set { _localEuler = new Vector3(value.x, value.y, value.z - (_parent != null ? _parent.worldZ : 0)); }
		}
		public Quaternion rotation { get { return Quaternion.Euler(eulerAngles); } set { eulerAngles = value.eulerAngles; } }
		internal static float Wrap(float a) { a %= 360f; return a < 0 ? a + 360f : a; }

		public Vector3 lossyScale
		{
			get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = Vector3.Scale(lossyScale, p);
			float r = worldZ * Mathf.PI / 180f;
			float c = (float)Math.Cos(r), sn = (float)Math.Sin(r);
			return position + new Vector3(s.x * c - s.y * sn, s.x * sn + s.y * c, s.z);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 d = p - position;
			float r = -worldZ * Mathf.PI / 180f;
			float c = (float)Math.Cos(r), sn = (float)Math.Sin(r);
			Vector3 s = lossyScale;
			return new Vector3(Div(d.x * c - d.y * sn, s.x), Div(d.x * sn + d.y * c, s.y), Div(d.z, s.z));
		}
		private static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			if (newParent == _parent) return;
			Vector3 pos = position, scale = lossyScale;
			float z = worldZ;
			bool was = go.activeInHierarchy;
			if (_parent != null) _parent.children.Remove(this); else Host.RemoveRoot(go);
			_parent = newParent;
			if (newParent != null) newParent.children.Add(this); else Host.AddRoot(go);
			if (worldPositionStays)
			{
				position = pos;
				Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
				_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				_localEuler.z = z - (newParent != null ? newParent.worldZ : 0);
			}
			bool now = go.activeInHierarchy;
			if (!was && now) Host.Activate(go);
			else if (was && !now) Host.Deactivate(go);
		}
		internal void AttachChild(Transform child) { child._parent = this; children.Add(child); }

		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.go.name == part && !c.destroyed);
				if (t == null) return null;
			}
			return t;
		}

		internal IEnumerable<GameObject> Walk()
		{
			yield return go;
			foreach (Transform c in children.ToList())
				foreach (GameObject g in c.Walk()) yield return g;
		}
	}

	// SendMessage / SendMessageUpwards by method name, as Unity resolves them.
	internal static class Messages
	{
		internal static bool Send(GameObject go, string method, object value, bool hasValue, bool requireReceiver)
		{
			bool received = false;
			if (go.activeInHierarchy)
				foreach (Component c in go.components.ToList())
					if (c is MonoBehaviour && !c.destroyed && Call(c, method, value, hasValue)) received = true;
			if (!received && requireReceiver) Host.Print("SendMessage " + method + " has no receiver!");
			return received;
		}

		internal static void SendUpwards(GameObject go, string method, object value, bool hasValue)
		{
			bool received = false;
			for (Transform t = go.transform; t != null; t = t.parent)
				received |= Send(t.gameObject, method, value, hasValue, false);
			if (!received) Host.Print("SendMessage " + method + " has no receiver!");
		}

		internal static bool Call(object target, string method, object value, bool hasValue)
		{
			var candidates = new List<MethodInfo>();
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				candidates.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == method));
			if (candidates.Count == 0) return false;
			MethodInfo chosen = null;
			object[] args = null;
			foreach (MethodInfo m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (hasValue && ps.Length >= 1 && Fits(ps[0].ParameterType, value) && ps.Skip(1).All(p => p.IsOptional))
				{
					chosen = m;
					args = new object[ps.Length];
					args[0] = value;
					for (int i = 1; i < ps.Length; i++) args[i] = ps[i].DefaultValue;
					break;
				}
			}
			if (chosen == null)
				foreach (MethodInfo m in candidates)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.All(p => p.IsOptional)) { chosen = m; args = ps.Select(p => p.DefaultValue).ToArray(); break; }
				}
			if (chosen == null)
			{
				Host.Print("Failed to call function " + method + " of class " + target.GetType().Name);
				return true;
			}
			Host.Invoke(chosen, target, args);
			return true;
		}

		private static bool Fits(Type type, object value)
		{
			return value == null ? !type.IsValueType || Nullable.GetUnderlyingType(type) != null : type.IsInstanceOfType(value);
		}
	}

	// Instantiate: deep copy of a GameObject tree with its components (Unity's serialized fields).
	internal static class Cloner
	{
		internal static Object Clone(Object original)
		{
			if (original is GameObject g) return CloneRoot(g);
			if (original is Component c)
			{
				var map = new Dictionary<object, object>();
				GameObject copy = CloneRoot(c.gameObject, map);
				return (Object)map[c];
			}
			// Other objects, such as textures or clips, come back as the same instance here;
			// Unity's Instantiate copies them too.
			return original;
		}

		private static GameObject CloneRoot(GameObject src, Dictionary<object, object> map = null)
		{
			map = map ?? new Dictionary<object, object>();
			GameObject copy = Copy(src, null, map);
			copy.name = src.name + "(Clone)";
			foreach (var kv in map)
				if (kv.Key is Component from && !(from is Transform)) CopyFields(from, (Component)kv.Value, map);
			Host.AddRoot(copy);
			if (copy.activeInHierarchy) Host.Activate(copy);
			return copy;
		}

		private static GameObject Copy(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, false);
			go.SetActiveQuiet(src.activeSelf);
			go.tag = src.tag;
			Transform t = go.transform;
			t.localPosition = src.transform.localPosition;
			t.localEulerAngles = src.transform.localEulerAngles;
			t.localScale = src.transform.localScale;
			if (parent != null) parent.AttachChild(t);
			map[src] = go;
			map[src.transform] = t;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.go = go;
				go.components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform.children)
				if (!child.destroyed) Copy(child.go, t, map);
			return go;
		}

		private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					bool own = t.Assembly == typeof(Object).Assembly;
					// Public readonly fields are copied here as well; Unity does not serialize
					// readonly fields, so its copy keeps the value set at construction.
					if (!own && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
		}

		private static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			if (v is Array arr)
			{
				var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list) copy.Add(CopyValue(e, map));
				return copy;
			}
			// Any other reference value, such as an instance of a serializable class or a
			// dictionary, is shared by original and copy here; Unity's Instantiate gives the copy
			// its own serialized instances.
			return v;
		}
	}
}
