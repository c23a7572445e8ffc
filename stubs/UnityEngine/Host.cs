// Stand-in for the Unity engine loop: scenes, frames, lifecycle, coroutines, input, time and the console.
// Host is not Unity's: it is the small API the host program (example/) and the tests drive the game with.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		private static readonly List<GameObject> roots = new List<GameObject>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<(MonoBehaviour mb, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		private static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
		private static readonly ConcurrentQueue<Action> posts = new ConcurrentQueue<Action>();
		private static readonly Queue<Action> inputs = new Queue<Action>();
		private static readonly List<string> printed = new List<string>();
		private static string pendingScene;

		public static string SceneName { get; private set; }
		public static bool QuitRequested { get; set; }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void Start(string firstScene) { LoadNow(firstScene); }

		internal static void RequestScene(string name)
		{
			if (!scenes.ContainsKey(name)) { Print("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
			pendingScene = name;
		}

		private static void LoadNow(string name)
		{
			foreach (GameObject r in roots.ToList())
				if (!r.keep) DestroyNow(r);
			SceneName = name;
			try { scenes[name](); } catch (Exception e) { PrintException(e); }
			SceneManager.RaiseLoaded(name);
		}

		public static void Frame(float dt = 1f / 30f)
		{
			Time.deltaTime = dt;
			Time.time += dt;
			Time.frameCount++;
			Input.NextFrame();
			if (inputs.Count > 0) inputs.Dequeue()();
			while (posts.TryDequeue(out Action a)) Guard(a);

			var behaviours = Behaviours().ToList();
			foreach (MonoBehaviour mb in behaviours)
				if (!mb.started && Live(mb)) { mb.started = true; CallLifecycle(mb, "Start"); }
			foreach (MonoBehaviour mb in behaviours)
				if (mb.started && Live(mb)) CallLifecycle(mb, "Update");

			foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
			{
				invokes.Remove(inv);
				if (Live(inv.mb)) Messages.Call(inv.mb, inv.method, null, false);
			}
			foreach (Coroutine co in coroutines.ToList()) Step(co);
			coroutines.RemoveAll(c => c.done);

			foreach (var d in destroys.Where(d => d.at <= Time.time).ToList())
			{
				destroys.Remove(d);
				DestroyNow(d.obj);
			}
			if (pendingScene != null)
			{
				string next = pendingScene;
				pendingScene = null;
				LoadNow(next);
			}
		}

		public static void Wait(float seconds, float dt = 1f / 30f)
		{
			for (float t = 0; t < seconds && !QuitRequested; t += dt) Frame(dt);
		}

		public static void MouseDown(float x, float y) { inputs.Enqueue(() => Input.Press(new Vector3(x, y, 0), true)); }
		public static void MouseUp(float x, float y) { inputs.Enqueue(() => Input.Press(new Vector3(x, y, 0), false)); }
		public static void MouseMove(float x, float y) { inputs.Enqueue(() => Input.mousePosition = new Vector3(x, y, 0)); }
		public static void KeyDown(KeyCode key) { inputs.Enqueue(() => Input.Key(key)); }

		public static void Post(Action a) { posts.Enqueue(a); }

		public static void Print(string line)
		{
			lock (printed) printed.Add(line);
		}
		public static List<string> Printed { get { lock (printed) return printed.ToList(); } }
		public static List<string> TakePrinted()
		{
			lock (printed) { var l = printed.ToList(); printed.Clear(); return l; }
		}

		public static GameObject Prefab(GameObject go)
		{
			if (go.activeInHierarchy) Deactivate(go);
			RemoveRoot(go);
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			go.prefab = true;
			go.SetActiveQuiet(true);
			return go;
		}

		public static IEnumerable<GameObject> AllObjects()
		{
			return roots.ToList().SelectMany(r => r.transform.Walk()).Where(g => !g.destroyed);
		}
		internal static IEnumerable<GameObject> Roots() { return roots.Where(r => !r.destroyed).ToList(); }
		internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
		internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

		private static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (GameObject g in AllObjects())
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToList())
						if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) yield return mb;
		}
		private static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.isActiveAndEnabled; }

		// ---- lifecycle
		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; CallLifecycle(mb, "Awake"); }
			if (mb.enabled && !mb.onEnabled && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.onEnabled = true; CallLifecycle(mb, "OnEnable"); }
		}
		internal static void Activate(GameObject go)
		{
			foreach (GameObject g in go.transform.Walk().ToList())
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToList())
						if (c is MonoBehaviour mb && !mb.destroyed) Wake(mb);
		}
		internal static void Deactivate(GameObject go)
		{
			foreach (GameObject g in go.transform.Walk().ToList())
				foreach (Component c in g.components.ToList())
					if (c is MonoBehaviour mb && mb.onEnabled) { mb.onEnabled = false; CallLifecycle(mb, "OnDisable"); StopCoroutines(mb); }
		}
		internal static void EnableChanged(MonoBehaviour mb)
		{
			if (mb.enabled) Wake(mb);
			else if (mb.onEnabled) { mb.onEnabled = false; CallLifecycle(mb, "OnDisable"); }
		}

		private static readonly Dictionary<(Type, string), MethodInfo> lifecycle = new Dictionary<(Type, string), MethodInfo>();
		private static void CallLifecycle(MonoBehaviour mb, string name)
		{
			Type type = mb.GetType();
			if (!lifecycle.TryGetValue((type, name), out MethodInfo m))
			{
				for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				lifecycle[(type, name)] = m;
			}
			if (m == null) return;
			object r = Invoke(m, mb, null);
			if (r is IEnumerator e) StartCoroutine(mb, e);
		}

		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { PrintException(e.InnerException ?? e); return null; }
		}
		internal static void Guard(Action a)
		{
			try { a(); } catch (Exception e) { PrintException(e); }
		}
		internal static void PrintException(Exception e)
		{
			string where = (e.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim();
			Print(e.GetType().Name + ": " + e.Message + " " + where);
		}

		// ---- destroy
		internal static void ScheduleDestroy(Object obj, float t) { destroys.Add((obj, Time.time + t)); }
		private static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				foreach (GameObject g in go.transform.Walk().Reverse().ToList())
				{
					foreach (Component c in g.components.ToList())
					{
						if (c is MonoBehaviour mb && mb.awoken) CallLifecycle(mb, "OnDestroy");
						c.destroyed = true;
					}
					g.destroyed = true;
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				roots.Remove(go);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.onEnabled) { mb.onEnabled = false; CallLifecycle(mb, "OnDisable"); }
					if (mb.awoken) CallLifecycle(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		// ---- invoke and coroutines
		internal static void AddInvoke(MonoBehaviour mb, string method, float time) { invokes.Add((mb, method, Time.time + time)); }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			if (!owner.gameObject.activeInHierarchy)
			{
				Print("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			coroutines.Add(co);
			Step(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in coroutines) if (c.owner == (object)mb) c.done = true;
		}

		private static void Step(Coroutine co)
		{
			if (co.done) return;
			if (Object.IsNull(co.owner) || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
			if (co.waitFor != null)
			{
				if (co.waitFor is AsyncOperation a && !a.isDone) return;
				if (co.waitFor is WWW w && !w.isDone) return;
				if (co.waitFor is Coroutine c && !c.done) return;
				co.waitFor = null;
			}
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { PrintException(e); co.done = true; return; }
				if (!moved) { co.stack.Pop(); continue; }
				object cur = top.Current;
				if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (cur is AsyncOperation || cur is WWW || cur is Coroutine) co.waitFor = cur;
				return;
			}
			co.done = true;
		}
	}

	public sealed class Application
	{
		private static string dataPath = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "data");
		/// <summary>
		/// In this stub, platform can be set and defaults to WindowsEditor, while Unity's is
		/// read-only and reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;
		/// <summary>
		/// This stub lets persistentDataPath be set, and setting it makes PlayerPrefs forget what
		/// it held; in Unity the property is read-only and fixed per platform.
		/// </summary>
		public static string persistentDataPath
		{
			get { return dataPath; }
			set { dataPath = value; PlayerPrefs.Forget(); }
		}
		/// <summary>
		/// Settable here with a path under the base directory, while Unity's streamingAssetsPath is
		/// read-only.
		/// </summary>
		public static string streamingAssetsPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		/// <summary>
		/// Only a Chinese UI culture maps to ChineseSimplified and every other culture maps to
		/// English, unlike Unity, which reads the operating system language and can report many
		/// more values; this stub also lets it be set.
		/// </summary>
		public static SystemLanguage systemLanguage { get; set; } =
			CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? SystemLanguage.ChineseSimplified : SystemLanguage.English;
		public static void LoadLevel(string name) { Host.RequestScene(name); }
		/// <summary>
		/// This stub always sets QuitRequested and prints a line, even when the platform is
		/// WindowsEditor, where Unity ignores Quit.
		/// </summary>
		public static void Quit() { Host.QuitRequested = true; Host.Print("Application.Quit"); }
	}

	public enum RuntimePlatform
	{
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
	}

	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
	}

	public sealed class Screen
	{
		/// <summary>
		/// These have fixed defaults and can be set, while Unity's Screen.width and height are
		/// read-only and follow the real window or display.
		/// </summary>
		public static int width { get; set; } = 1152;
		public static int height { get; set; } = 768;
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		A = 97,
	}

	/// <summary>
	/// This stub reports only one key press per frame and only mouse button 0, while Unity tracks
	/// every key held or pressed and buttons 1 and 2 too.
	/// </summary>
	public sealed class Input
	{
		private static bool down, up;
		private static KeyCode key;
		public static Vector3 mousePosition { get; internal set; }
		internal static void NextFrame() { down = up = false; key = KeyCode.None; }
		internal static void Press(Vector3 at, bool isDown)
		{
			mousePosition = at;
			if (isDown) { down = true; } else { up = true; }
		}
		internal static void Key(KeyCode k) { key = k; }
		public static bool GetKeyDown(KeyCode k) { return key == k && k != KeyCode.None; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
	}

	public sealed class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public sealed class Debug
	{
		/// <summary>
		/// A null message adds a null line to Printed here, while Unity logs the text Null.
		/// </summary>
		public static void Log(object message) { Host.Print(message?.ToString()); }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public class SceneManager
	{
		public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }
		internal static void RaiseLoaded(string name)
		{
			Host.Guard(() => sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single));
		}
	}
}
