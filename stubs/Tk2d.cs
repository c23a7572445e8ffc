// Stand-in for 2D Toolkit (tk2d): sprites, sprite animator, buttons, UI items, scroll area, camera anchor, text mesh.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
	internal Vector3 size;
	public Bounds GetBounds() { return new Bounds(Vector3.zero, size); }
}

public class tk2dBaseSprite : MonoBehaviour
{
	public string spriteName;
	public Vector2 spriteSize = Vector2.one;   // world units at scale 1, set by the scene

	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;
	public int SortingOrder { get; set; }

	// Bounds = spriteSize * scale, centred on 0.
	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			Vector3 s = scale;
			return new tk2dSpriteDefinition { name = spriteName, size = new Vector3(Math.Abs(spriteSize.x * s.x), Math.Abs(spriteSize.y * s.y), 0f) };
		}
	}

	/// <summary>
	/// Takes any name and always returns true; tk2d looks the name up in the sprite collection and
	/// returns false if it is missing.
	/// </summary>
	public bool SetSprite(string spriteName)
	{
		this.spriteName = spriteName;
		return true;
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSpriteAnimationClip
{
	public string name;
	public int frameCount = 10;
	public float fps = 10f;
	public bool loop;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
	public System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public int CurrentFrame;

	[NonSerialized] private tk2dSpriteAnimationClip current;
	[NonSerialized] private float clipTime;   // seconds since frame 0
	[NonSerialized] private bool playing, paused;

	public tk2dSpriteAnimationClip CurrentClip { get { return current; } }
	public bool Paused { get { return paused; } }
	public bool Playing { get { return playing; } }

	private tk2dSpriteAnimationClip Clip(string name)
	{
		foreach (tk2dSpriteAnimationClip c in clips)
			if (c != null && c.name == name) return c;
		// An unknown name adds a clip of 10 frames at 10 fps here; tk2d's animator only plays
		// clips its library holds.
		var clip = new tk2dSpriteAnimationClip { name = name };
		var list = new List<tk2dSpriteAnimationClip>(clips) { clip };
		clips = list.ToArray();
		return clip;
	}
	private tk2dSpriteAnimationClip CurrentOrFirst()
	{
		if (current != null) return current;
		foreach (tk2dSpriteAnimationClip c in clips)
			if (c != null) return c;
		return Clip("default");
	}

	private void Begin(tk2dSpriteAnimationClip clip, int frame)
	{
		current = clip;
		playing = true;
		paused = false;
		SetFrame(frame);
	}

	public void Play() { Begin(CurrentOrFirst(), 0); }
	public void Play(string name) { Begin(Clip(name), 0); }
	public void PlayFromFrame(int frame) { Begin(CurrentOrFirst(), frame); }
	public void PlayFromFrame(string name, int frame) { Begin(Clip(name), frame); }
	public void Stop() { playing = false; }
	public void Pause() { paused = true; }
	public void Resume() { paused = false; }
	public bool IsPlaying(string name) { return playing && current != null && current.name == name; }

	// Looping clips wrap the frame; others stop at the last one.
	public void SetFrame(int currFrame)
	{
		if (current == null) current = CurrentOrFirst();
		int n = Math.Max(1, current.frameCount);
		CurrentFrame = current.loop ? ((currFrame % n) + n) % n : Mathf.Clamp(currFrame, 0, n - 1);
		clipTime = currFrame >= n && !current.loop ? n / current.fps : CurrentFrame / current.fps;
	}

	void Update()
	{
		if (!playing || paused || current == null) return;
		clipTime += Time.deltaTime;
		int n = Math.Max(1, current.frameCount);
		int frame = (int)(clipTime * current.fps + 1e-4f);
		if (current.loop) { CurrentFrame = frame % n; return; }
		if (frame < n) { CurrentFrame = frame; return; }
		CurrentFrame = n - 1;
		playing = false;
		AnimationCompleted?.Invoke(this, current);
	}
}

public class tk2dButton : MonoBehaviour
{
	public delegate void ButtonHandlerDelegate(tk2dButton source);

	public GameObject targetObject;
	public string messageName;
	public string buttonDownSprite;
	public string buttonUpSprite;

	public event ButtonHandlerDelegate ButtonPressedEvent;

	// Host: a click on the button.
	public void Click()
	{
		if (!isActiveAndEnabled) return;
		ButtonPressedEvent?.Invoke(this);
		if (targetObject != null && !string.IsNullOrEmpty(messageName)) targetObject.SendMessage(messageName);
	}
}

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName;

	public event System.Action<tk2dUIItem> OnClickUIItem;

	// Host: a click on the item.
	public void Click()
	{
		if (!isActiveAndEnabled) return;
		OnClickUIItem?.Invoke(this);
		if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName)) sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this);
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public GameObject contentContainer;
	public float ContentLength;
	public float VisibleAreaLength { get; set; }

	public void SetScrollPercentWithoutEvent(float newScrollPercent)
	{
		if (contentContainer == null) return;
		Vector3 p = contentContainer.transform.localPosition;
		// Only x is scrolled here; tk2d's area can also scroll along y. For example, 0.5 with
		// lengths 10 and 4 gives x = -3.
		p.x = -newScrollPercent * Math.Max(0f, ContentLength - VisibleAreaLength);
		contentContainer.transform.localPosition = p;
	}
}

public class tk2dCameraAnchor : MonoBehaviour
{
	public Vector2 anchorPoint = new Vector2(0f, 1f);   // viewport 0..1, (0,1) = upper left
	public Vector2 AnchorOffsetPixels { get; set; }

	public void ForceUpdateTransform()
	{
		Camera cam = Camera.main;
		if (cam == null) return;
		Vector2 o = AnchorOffsetPixels;
		Vector3 w = cam.ScreenToWorldPoint(new Vector3(anchorPoint.x * Screen.width + o.x, anchorPoint.y * Screen.height + o.y, 0f));
		transform.position = new Vector3(w.x, w.y, transform.position.z);
	}
}

public class tk2dCamera : MonoBehaviour { }

public class tk2dTextMesh : MonoBehaviour
{
	public string text { get; set; }
}
