// Drives the one game of the test run as a player does, through the host program's own commands.
// The game's singletons (LockScreen, keyMonitor, MainJson, ADControl) live for the whole process, so the game
// starts once and every test begins on a freshly loaded menu, with the handlers of gone scenes dropped.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	static bool started;

	/// <summary>
	/// The game's sounds are children of the AudioManager object, found by child name.
	/// </summary>
	public static AudioSource Source(string name) { return GameObject.Find("AudioManager").transform.Find(name).GetComponent<AudioSource>(); }

	/// <summary>
	/// Each test calls this first. The first call starts the game; later calls reset the state the
	/// lasting singletons keep, then reload the menu.
	/// </summary>
	public static void Menu()
	{
		Host.TakePrinted();
		if (!started)
		{
			started = true;
			// The game is stepped only by the host's commands, and a fresh temp folder per run
			// keeps saved data from earlier runs out.
			Program.RealTime = false;
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "colouring-tests-" + Guid.NewGuid().ToString("N"));
			Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			Scenes.Register(string.Empty);
			Host.Start("preload");
			Run("wait 1");
			return;
		}
		// Quit flag, paid state, ad flags, online list, both sounds on and the lock released, as a
		// new player finds them.
		Host.QuitRequested = false;
		AndroidControl.SetPaid(false);
		ADControl.getInstance().IsPay = false;
		ADControl.getInstance().IsShowPay = true;
		ADControl.getInstance().IsShow = false;
		ADControl.getInstance().wxList.Clear();
		Exchange.bgSound = Exchange.effectSound = 1;
		LockScreen.getInstance().unlockAll();
		// Handlers added by scenes that are gone would otherwise still be called.
		foreach (string e in new[] { "PanelRestShowCallBack", "MiniGameCallBack", "HomeButtonCallBack" })
			Drop(ADControl.getInstance(), e);
		Drop(MainJson.getInstance(), "Callback");
		Application.LoadLevel("menu");
		Run("wait 0.5");
	}

	static void Drop(object owner, string eventName)
	{
		// A field-like event keeps its handlers in a private field of the same name, so setting it
		// to null removes them all. An event without such a field gives null here and this line
		// throws.
		owner.GetType().GetField(eventName, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, null);
	}

	public static void Run(params string[] lines)
	{
		foreach (string line in lines) Program.Run(line);
	}

	// Frames until the condition holds, letting other threads (HTTP) answer in real time.
	public static bool WaitFor(Func<bool> condition, float seconds = 10f)
	{
		// Each step runs one 0.05 s frame and sleeps 50 ms. The condition is checked once more
		// after the time is up.
		for (float t = 0; t < seconds; t += 0.05f)
		{
			if (condition()) return true;
			Host.Frame(0.05f);
			Thread.Sleep(50);
		}
		return condition();
	}

	public static GameObject Find(string name)
	{
		// Inactive objects are skipped, so a closed panel gives null. Of several matches the last
		// in Host.AllObjects order wins.
		return Host.AllObjects().LastOrDefault(g => g.name == name && g.activeInHierarchy);
	}

	public static bool Printed(string text) { return Host.Printed.Any(l => l.Contains(text)); }

	public static string Xy(Vector3 screen)
	{
		// Invariant culture keeps the decimal point a dot, with one decimal: (425.27, 720) gives
		// "425.3 720".
		return string.Format(CultureInfo.InvariantCulture, "{0:0.#} {1:0.#}", screen.x, screen.y);
	}

	/// <summary>
	/// The object needs a Collider. The tap goes to the screen point of its bounds' centre.
	/// </summary>
	public static void Tap(GameObject go) { Run("tap " + Xy(Camera.main.WorldToScreenPoint(go.GetComponent<Collider>().bounds.center))); }

	// From the menu to picture n, as the player goes: start, the map, the picture's button, the loading panel.
	// The picture starts uncoloured: the tests share one data folder, so its saved drawings are removed first.
	public static void OpenPicture(int n)
	{
		string saved = Path.Combine(Application.persistentDataPath, "map1", "Canvas" + n);
		if (Directory.Exists(saved)) Directory.Delete(saved, true);
		Menu();
		Run("press start", "wait 1", "press Canvas" + n, "wait 3.5");
		Assert.Equal("colorGame" + n, Host.SceneName);
	}

	public static Transform Line(int item, int line) { return Find("item" + item).transform.Find("line" + line); }
	public static Texture2D Check(Transform line) { return line.Find("check").GetComponent<SpriteRenderer>().sprite.texture; }
	public static Texture2D Draw(Transform line) { return line.Find("draw").GetComponent<SpriteRenderer>().sprite.texture; }

	// The screen point that PanelDraw maps to pixel (x, y) of a line's check mask (the draw texture lies on it).
	public static Vector3 Pixel(Transform line, int x, int y)
	{
		Texture2D check = Check(line);
		// The mask is centred on "check" at 100 pixels per unit. The 0.25 keeps the point inside
		// pixel x: width 200 and x 0 give (0.25 - 100) / 100 = -0.9975.
		var local = new Vector3((x + 0.25f - check.width / 2f) / 100f, (y + 0.25f - check.height / 2f) / 100f, 0f);
		return Camera.main.WorldToScreenPoint(line.Find("check").TransformPoint(local));
	}

	// The first and last pixel of the row's first region (its colour run) at mid height.
	public static (int from, int to, int y) FirstRegion(Transform line)
	{
		Texture2D check = Check(line);
		int y = check.height / 2, x = 0;
		while (check.GetPixel(x, y).a == 0f) x++;
		Color c = check.GetPixel(x, y);
		int end = x;
		while (end + 1 < check.width && check.GetPixel(end + 1, y).Equals(c)) end++;
		return (x, end, y);
	}

	// Taps the part, waits for the zoom, then drags across the middle of its first region.
	public static Transform ColourPart(int item)
	{
		Transform line = Line(item, 1);
		Tap(line.gameObject);
		Run("wait 1.5");
		var r = FirstRegion(line);
		int w = r.to - r.from;
		// The stroke covers the middle half of the run, so it stays inside the region: from 40 to
		// 120 gives w 80 and a drag from 60 to 100.
		Run("drag " + Xy(Pixel(line, r.from + w / 4, r.y)) + " " + Xy(Pixel(line, r.to - w / 4, r.y)));
		return line;
	}

	// Colours every part of the open picture in turn, going back after each as the player does.
	public static void ColourAllParts()
	{
		// This stops at the first missing number, so parts must be numbered item1, item2, …
		// without gaps.
		for (int i = 1; Find("item" + i) != null; i++)
		{
			ColourPart(i);
			Run("press back", "wait 4");
		}
	}

	// A small web server on 127.0.0.1 for the online list: json for any path, a blank PNG for *.png.
	public static readonly string Url = "http://127.0.0.1:" + (20000 + Environment.ProcessId % 20000) + "/";
	public static HttpListener Serve(string json)
	{
		var server = new HttpListener();
		server.Prefixes.Add(Url);
		server.Start();
		// One blank PNG is encoded once and served for every .png request.
		byte[] png = new Texture2D(4, 4).EncodeToPNG();
		new Thread(() =>
		{
			// Closing the listener makes GetContext throw. The empty catch ends the thread with
			// it.
			try
			{
				while (server.IsListening)
				{
					HttpListenerContext c = server.GetContext();
					byte[] body = c.Request.Url.AbsolutePath.EndsWith(".png") ? png : Encoding.UTF8.GetBytes(json);
					c.Response.OutputStream.Write(body, 0, body.Length);
					c.Response.Close();
				}
			}
			catch (Exception) { }
		}).Start();
		return server;
	}

	public static int Painted(Texture2D draw)
	{
		// White and transparent pixels count as unpainted; the eraser leaves white.
		return draw.GetPixels().Count(c => c.a != 0f && !c.Equals(Color.white));
	}
}
