// Host: the program that plays Unity's part. Builds the scenes, loads "preload", then reads the player's commands
// from standard input (one a line) and prints the scene's name and what the game printed after each.
//   press NAME | tap X Y | drag X1 Y1 X2 Y2 | key Escape | wait SECONDS | look | sdk TYPE [STR]
//   | sdk home NAME [VALUE] | sdk minigame STR (the ad SDK calling in)
// Options: --data DIR (persistentDataPath, default ./data), --json URL (the online list, default none).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Program
{
	const float Settle = 0.2f;
	const float Dt = 1f / 30f;

	// Frames run at 30 a second of real time, so that answers from other threads (HTTP) come in as in a game
	// (the tests turn this off and wait for such answers themselves).
	public static bool RealTime = true;
	static readonly Stopwatch clock = new Stopwatch();
	static double due;

	// The command's own lines (look, errors), printed after the scene's name and the game's lines.
	static readonly List<string> output = new List<string>();

	public static int Main(string[] args)
	{
		string data = Path.Combine(Directory.GetCurrentDirectory(), "data");
		string json = string.Empty;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length)
				data = args[++i];
			else if (args[i] == "--json" && i + 1 < args.Length)
				json = args[++i];
			else
			{
				Console.Error.WriteLine("usage: Example [--data DIR] [--json URL]");
				return 2;
			}
		}
		Console.OutputEncoding = Encoding.UTF8;
		data = Path.GetFullPath(data);
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

		Scenes.Register(json);
		Host.Start("preload");
		clock.Restart();
		Wait(1f);
		Report();

		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			clock.Restart();
			due = 0;
			Run(line);
			Report();
		}
		return 0;
	}

	static void Frame()
	{
		Host.Frame(Dt);
		due += Dt;
		double ahead = due - clock.Elapsed.TotalSeconds;
		if (RealTime && ahead > 0)
			Thread.Sleep(TimeSpan.FromSeconds(ahead));
	}

	static void Wait(float seconds)
	{
		for (float t = 0; t < seconds && !Host.QuitRequested; t += Dt)
			Frame();
	}

	static void Report()
	{
		Console.WriteLine("[" + Host.SceneName + "]");
		foreach (string s in Host.TakePrinted())
			Console.WriteLine(s);
		foreach (string s in output)
			Console.WriteLine(s);
		output.Clear();
	}

	public static void Run(string line)
	{
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		string cmd = w[0];
		try
		{
			switch (cmd)
			{
				case "press":
					if (w.Length < 2)
						break;
					Press(line.Substring(line.IndexOf(' ') + 1).Trim());
					Wait(Settle);
					return;
				case "tap":
					if (w.Length < 3)
						break;
					{
						float x = Num(w[1]), y = Num(w[2]);
						Host.MouseDown(x, y);
						Frame();
						Host.MouseUp(x, y);
						Frame();
						Wait(Settle);
					}
					return;
				case "drag":
					if (w.Length < 5)
						break;
					{
						float x1 = Num(w[1]), y1 = Num(w[2]), x2 = Num(w[3]), y2 = Num(w[4]);
						Host.MouseDown(x1, y1);
						Frame();
						const int steps = 10;
						for (int i = 1; i <= steps; i++)
						{
							Host.MouseMove(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
							Frame();
						}
						Host.MouseUp(x2, y2);
						Frame();
						Wait(Settle);
					}
					return;
				case "key":
					{
						if (w.Length < 2 || !Enum.TryParse(w[1], true, out KeyCode key))
							break;
						Host.KeyDown(key);
						Frame();
						Wait(Settle);
					}
					return;
				case "wait":
					if (w.Length < 2)
						break;
					Wait(Num(w[1]));
					return;
				case "look":
					Look();
					return;
				case "sdk":
					if (w.Length < 2)
						break;
					// "home NAME [VALUE]": a menu button's state; for "leftBottom" the SDK hands the icon's picture (blank here).
					if (w[1] == "home" && w.Length > 2)
						ADControl.getInstance().onHomeButton(w[2], new object[] { w[2] == "leftBottom" ? Build.PlainSprite(90, 90, Color.white) : w.Length > 3 ? w[3] : string.Empty });
					else if (w[1] == "minigame" && w.Length > 2)
						ADControl.getInstance().onMiniGame(w[2]);
					else
						ADControl.getInstance().onPanelRestShow(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : string.Empty);
					Wait(Settle);
					return;
			}
			output.Add("? " + line + "  (press NAME | tap X Y | drag X1 Y1 X2 Y2 | key Escape | wait SECONDS | look | sdk TYPE [STR] | sdk home NAME [VALUE] | sdk minigame STR)");
		}
		catch (FormatException)
		{
			output.Add("? bad number in: " + line);
		}
	}

	static float Num(string s)
	{
		return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	// The newest active object of that name with a tk2dButton or tk2dUIItem (the panel on top).
	static void Press(string name)
	{
		GameObject go = Host.AllObjects()
			.Where(g => g.name == name && g.activeInHierarchy && (g.GetComponent<tk2dButton>() != null || g.GetComponent<tk2dUIItem>() != null))
			.LastOrDefault();
		if (go == null)
		{
			output.Add("no button " + name);
			return;
		}
		tk2dButton button = go.GetComponent<tk2dButton>();
		if (button != null)
			button.Click();
		else
			go.GetComponent<tk2dUIItem>().Click();
	}

	// The active objects that can be pressed or tapped, with their screen rectangles (pixels, y up),
	// and the texts shown on the screen.
	static void Look()
	{
		Camera cam = Camera.main;
		foreach (GameObject g in Host.AllObjects())
		{
			if (!g.activeInHierarchy)
				continue;
			TextMesh text = g.GetComponent<TextMesh>();
			if (text != null && text.text.Length > 0)
				output.Add("  " + g.name + " \"" + text.text + "\"");
			bool button = g.GetComponent<tk2dButton>() != null && g.GetComponent<tk2dButton>().enabled;
			bool item = g.GetComponent<tk2dUIItem>() != null && g.GetComponent<tk2dUIItem>().enabled;
			Collider col = g.GetComponents<Collider>().FirstOrDefault(c => c.enabled && c is BoxCollider);
			if (!button && !item && col == null)
				continue;
			string kind = button ? "button" : item ? "item" : "collider";
			string rect = "";
			if (cam != null)
			{
				Vector3 a, b;
				if (col != null)
				{
					Bounds bd = col.bounds;
					a = cam.WorldToScreenPoint(bd.min);
					b = cam.WorldToScreenPoint(bd.max);
				}
				else
				{
					a = b = cam.WorldToScreenPoint(g.transform.position);
				}
				rect = string.Format(CultureInfo.InvariantCulture, " x={0:0} y={1:0} w={2:0} h={3:0}", a.x, a.y, b.x - a.x, b.y - a.y);
			}
			output.Add("  " + g.name + " (" + kind + ")" + rect);
		}
	}
}
