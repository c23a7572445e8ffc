// Stand-in for the "Advanced CSharp Messenger" (Unify wiki): a static string-keyed event bus, cleared when a scene loads.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public delegate void Callback();
public delegate void Callback<T>(T arg1);

public static class Messenger
{
	private static readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

	static Messenger()
	{
		SceneManager.sceneLoaded += (scene, mode) => listeners.Clear();
	}

	private static void Add(string eventType, Delegate handler)
	{
		if (!listeners.TryGetValue(eventType, out List<Delegate> list)) listeners[eventType] = list = new List<Delegate>();
		// Handlers of a different signature under one event name are accepted here; the library
		// throws a ListenerException for them.
		list.Add(handler);
	}
	private static Delegate[] Get(string eventType)
	{
		return listeners.TryGetValue(eventType, out List<Delegate> list) ? list.ToArray() : new Delegate[0];
	}

	public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
	public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }

	public static void Broadcast(string eventType)
	{
		foreach (Delegate d in Get(eventType))
			if (d is Callback c) c();
	}
	public static void Broadcast<T>(string eventType, T arg1)
	{
		foreach (Delegate d in Get(eventType))
			if (d is Callback<T> c) c(arg1);
	}
}
