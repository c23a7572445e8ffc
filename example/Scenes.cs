// Host: builds the scenes "preload", "menu" and "home" in code (Unity's scene files), with blank placeholder art.
// The picture scenes "colorGame1".."colorGame22" come from Canvases.Register().
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Width and height of the view in world units: the backgrounds are W by H, and locker and
	/// masker are built at twice that in each direction.
	/// </summary>
	const float W = 11.52f;
	const float H = 7.68f;

	/// <summary>
	/// Register must run before Host.Start("preload"). The tests register with string.Empty and
	/// then start on "preload".
	/// </summary>
	public static void Register(string onlineJsonUrl)
	{
		// The lambda captures onlineJsonUrl, so the "preload" builder gets the same url each time
		// it runs.
		Host.RegisterScene("preload", () => Preload(onlineJsonUrl));
		Host.RegisterScene("menu", Menu);
		Host.RegisterScene("home", Home);
		Canvases.Register();
	}

	// The first scene: the persistent objects and the start.
	static void Preload(string onlineJsonUrl)
	{
		// The camera is kept for the whole run (it is PanelSelectHard's "ca" too); Build.Camera() finds it later.
		var ca = Build.Camera();
		Object.DontDestroyOnLoad(ca);

		// The locker sits at z -9, nearer the camera at z -10 than the masker at -8.
		var locker = Build.Obj("locker", null, 0f, 0f, -9f);
		// Each object is inactive while its tag, collider and components are set. In Unity, Awake
		// and OnEnable of the added components then wait until SetActive(true), when all of this
		// is in place.
		locker.SetActive(false);
		locker.tag = "locker";
		Build.AddCollider(locker, W * 2f, H * 2f).enabled = false;
		locker.AddComponent<Itself>();
		locker.SetActive(true);

		var masker = Build.Obj("masker", null, 0f, 0f, -8f);
		masker.SetActive(false);
		masker.tag = "masker";
		Build.AddSprite(masker, W * 2f, H * 2f);
		// The full-size masker sprite is hidden by turning off its MeshRenderer, not by
		// deactivating the object.
		masker.GetComponent<MeshRenderer>().enabled = false;
		masker.AddComponent<ItselfMask>();
		masker.SetActive(true);

		// AndroidControl.SafeCall answers pay requests with GameObject.Find and SendMessage on a
		// named object.
		var android = Build.Obj("Android", null, 0f, 0f);
		android.SetActive(false);
		android.tag = "Android";
		android.AddComponent<AndroidControl>();
		android.AddComponent<NewBehaviourScript>();
		android.SetActive(true);

		AudioManager();

		var km = Build.Obj("ItselfKeyMonitor", null, 0f, 0f);
		km.SetActive(false);
		km.AddComponent<ItselfKeyMonitor>();
		km.SetActive(true);

		// The package check gets the camera kept above. The package-check test shows it moving
		// that camera.
		SelectHard(ca);

		var pre = Build.Obj("PreLoad", null, 0f, 0f);
		pre.SetActive(false);
		// A null url becomes an empty string. PreLoad is the last object built, after every
		// persistent object above exists, and it gets its url before it is activated.
		pre.AddComponent<PreLoad>().onlineJson = onlineJsonUrl ?? string.Empty;
		pre.SetActive(true);
	}

	// The audio manager with placeholder clips and its AudioSource children.
	static void AudioManager()
	{
		var go = Build.Obj("AudioManager", null, 0f, 0f);
		go.SetActive(false);
		// Play.Source finds these AudioSource children by name under "AudioManager", so the names
		// here must match the ones the tests ask for.
		foreach (string s in new[] { "bg", "canvas", "common1", "common2", "inGaming", "paint" })
			Build.Audio(s, go.transform, null, true);
		foreach (string s in new[] { "effect", "canvasEffect" })
			Build.Audio(s, go.transform, null, false);

		var clips = new System.Collections.Generic.List<AudioClip>();
		// Twelve named clips, then two per picture. With 22 pictures that gives 12 + 22 * 2 = 56
		// clips.
		foreach (string s in new[] { "bg", "common1", "common2", "inGaming", "paint", "button", "win", "tiny", "scaleTo", "penSmile", "inGaming4", "inGaming5" })
			clips.Add(new AudioClip(s, 1f));
		for (int n = 1; n <= Exchange.maxCanvasMap; n++)
		{
			clips.Add(new AudioClip("canvas" + n, 1f));
			clips.Add(new AudioClip("canvasButton" + n, 1f));
		}
		// The clip array is in place before the manager is activated.
		go.AddComponent<AudioManagerScript>().clips = clips.ToArray();
		go.SetActive(true);
	}

	// The package check: its tk2dButton holds the two expected package names.
	public static void SelectHard(GameObject ca)
	{
		// This method is public because the tests call it again, and each call builds a further
		// PanelSelectHard on the same camera.
		var go = Build.Obj("PanelSelectHard", null, 0f, 0f);
		go.SetActive(false);
		var t = go.transform;
		var button = go.AddComponent<tk2dButton>();
		button.buttonDownSprite = "com.example.coloring.trad";
		button.buttonUpSprite = "com.example.coloring";

		var sh = go.AddComponent<PanelSelectHard>();
		// qiPao is made inactive before Host.Prefab takes it as the template for qiPaoInstantiate.
		var qiPao = new GameObject("qiPao");
		qiPao.SetActive(false);
		sh.qiPaoInstantiate = Host.Prefab(qiPao);
		sh.panel_selectColor = Build.Obj("panel_selectColor", t, 0f, 0f);
		sh.wave = Build.Sprite("wave", t, 0f, -3f, W, 1.5f);
		sh.buttonSim = Build.Sprite("buttonSim", t, -2f, -1f, 2f, 1f);
		sh.buttonTrad = Build.Sprite("buttonTrad", t, 2f, -1f, 2f, 1f);
		sh.role1 = Build.Sprite("role1", t, -3.18f, -0.25f, 2f, 3f);
		sh.role2 = Build.Sprite("role2", t, 3.17f, -0.62f, 2f, 3f);
		sh.woniu = Build.Sprite("woniu", t, 4f, -3f, 1f, 1f);
		sh.fishContain = Build.Obj("fishContain", t, 0f, -2.5f);
		// The fish sits inside fishContain, so moving the container moves it. Its tk2dButton
		// starts disabled.
		var fish = Build.Sprite("fish", sh.fishContain.transform, 0f, 0f, 1f, 1f);
		fish.AddComponent<tk2dSpriteAnimator>();
		fish.AddComponent<tk2dButton>().enabled = false;
		sh.fish = fish;
		sh.rock1 = Build.Sprite("rock1", t, -5f, -3f, 1f, 1f);
		sh.rock2 = Build.Sprite("rock2", t, 5f, -3f, 1f, 1f);
		sh.timer = Build.Obj("timer", t, 0f, 0f);
		sh.timer2 = Build.Obj("timer2", t, 0f, 0f);
		sh.ca = ca;
		go.SetActive(true);
	}

	// The menu: PanelMenu with its buttons.
	static void Menu()
	{
		Build.Camera();
		var go = Build.Obj("PanelMenu", null, 0f, 0f);
		go.SetActive(false);
		var t = go.transform;
		var menu = go.AddComponent<PanelMenu>();

		menu.bg = Build.Sprite("bg", t, 0f, 0f, W, H, 5f);
		menu.role1 = Build.Sprite("role1", t, -3.5f, -1f, 2f, 3f, 1f);
		menu.role2 = Build.Sprite("role2", t, 3.5f, -1f, 2f, 3f, 1f);
		// Each button names the message its press sends to go, the PanelMenu object. For example,
		// "press start" in the tests reaches onStart.
		menu.start = Build.Button("start", t, 0f, -2.2f, 2.4f, 1.2f, go, "onStart");
		menu.bgSound = Build.Button("bgSound", t, -5f, 3.2f, 0.9f, 0.9f, go, "onButtonBg");
		// These are the unmuted sprite names. The sound test expects "_mute" to be added to them
		// after a press.
		menu.bgSound.GetComponent<tk2dSprite>().SetSprite("ck_button_music");
		menu.effectSound = Build.Button("effectSound", t, -4f, 3.2f, 0.9f, 0.9f, go, "onButtonEffect");
		menu.effectSound.GetComponent<tk2dSprite>().SetSprite("ck_button_effect");
		// The quit button is not kept on PanelMenu. The tests press it and then buttonQuit to end
		// the game.
		Build.Button("quit", t, 5f, 3.2f, 0.9f, 0.9f, go, "onQuit");
		menu.buttonPay = Build.Button("buttonPay", t, 4f, 3.2f, 0.9f, 0.9f, go, "onShowPay");
		menu.buttonParent = Build.Button("buttonParent", t, -5f, 2.1f, 0.9f, 0.9f, go, "showParentsCenter");
		menu.buttonOma = Build.Button("buttonOma", t, 5f, 2.1f, 0.9f, 0.9f, go, "showGameRecommend");
		menu.buttonApps = Build.Button("buttonApps", t, 5f, -3.2f, 0.9f, 0.9f, go, "showGameCenter");
		menu.buttonIcon = Build.Button("buttonIcon", t, -5f, -3.2f, 0.9f, 0.9f, go, "showIconAD");
		// The icon's sprite is a child at local z -0.1, in front of its button.
		Build.SpriteRenderer("sprite", menu.buttonIcon.transform, 0f, 0f, 90, 90, Color.white, -0.1f);
		menu.buttonWX = Build.Button("buttonWX", t, 4f, -3.2f, 0.9f, 0.9f, go, "showWX");
		// The online-list test waits until this Tile has an id and the SpriteRenderer has a
		// downloaded sprite.
		menu.buttonWX.AddComponent<SpriteRenderer>();
		menu.buttonWX.AddComponent<Tile>();
		// Both panels are templates, shown later as "PanelExit(Clone)" and "PanelPay(Clone)".
		menu.panelExitInstantiate = Panels.Exit();
		menu.panelPayInstantiate = Panels.Pay();
		go.SetActive(true);
	}

	// The map: PanelHome on a scrollable area with the 22 picture buttons, the mini-program panel and the push panel.
	static void Home()
	{
		Build.Camera();
		var go = Build.Obj("PanelHome", null, 0f, 0f);
		go.SetActive(false);
		var t = go.transform;

		var area = go.AddComponent<tk2dUIScrollableArea>();
		var content = Build.Obj("content", t, 0f, 0f);
		area.contentContainer = content;
		area.VisibleAreaLength = W;
		// Buttons are 2 units apart, so the content is maxCanvasMap * 2 + 1 long. With 22 pictures
		// that is 45 units against the 11.52-unit view.
		area.ContentLength = Exchange.maxCanvasMap * 2f + 1f;

		var home = go.AddComponent<PanelHome>();
		home.bg = Build.Sprite("bg", t, 0f, 0f, W, H, 5f);
		home.buttons = new GameObject[Exchange.maxCanvasMap];
		for (int i = 1; i <= Exchange.maxCanvasMap; i++)
		{
			// Buttons run left to right from x -4.5: i = 1 is at -4.5 and i = 22 at 37.5. Odd i
			// sit at y 1 and even i at -1.2, in a zigzag.
			float x = -4.5f + (i - 1) * 2f;
			float y = (i % 2 == 1) ? 1f : -1.2f;
			// The name "Canvas" + i is what the tests press to open picture i.
			var b = Build.Sprite("Canvas" + i, content.transform, x, y, 1.6f, 1.6f);
			// The collider matches the 1.6 by 1.6 sprite, so taps hit the whole picture button.
			Build.AddCollider(b, 1.6f, 1.6f);
			b.AddComponent<tk2dUIItem>();
			home.buttons[i - 1] = b;
		}
		// The decorations are children of content, so they scroll with the picture buttons.
		home.b1 = Build.Sprite("b1", content.transform, 6f, 2.8f, 1f, 0.6f, 1f);
		home.b2 = Build.Sprite("b2", content.transform, 4f, 3.2f, 1f, 0.6f, 1f);
		home.w1 = Build.Sprite("w1", content.transform, 0.45f, -3.3f, 12f, 0.8f, 1f);
		home.w2 = Build.Sprite("w2", content.transform, 0.41f, -3.5f, 12f, 0.8f, 1f);
		home.boat = Build.Sprite("boat", content.transform, 2f, -2.8f, 1.5f, 1f, 0.5f);

		// buttonMore hangs on the panel, not on content, so it stays in place while the content
		// scrolls.
		home.buttonMore = Build.Button("buttonMore", t, 5f, -3f, 0.9f, 0.9f, go, "onMore");

		// The mini-program panel starts inactive. Its collider covers 6 by 4 units, and the
		// tk2dButton on the panel itself sends onButtonClick to its PanelWX.
		var wx = Build.SpriteRenderer("panelWX", t, 0f, 0f, 600, 400, Color.white, -3f);
		wx.SetActive(false);
		wx.AddComponent<Tile>();
		var panelWX = wx.AddComponent<PanelWX>();
		Build.AddCollider(wx, 6f, 4f);
		var click = wx.AddComponent<tk2dButton>();
		click.targetObject = wx;
		click.messageName = "onButtonClick";
		// The close button sits at local z -0.1, in front of the panel, and sends onButtonClose to
		// the same object.
		panelWX.buttonClose = Build.Button("buttonClose", wx.transform, 2.8f, 1.8f, 0.8f, 0.8f, wx, "onButtonClose", -0.1f);
		home.panelWX = wx;

		// One loading template serves both the map and the push panel. Pictures opened from either
		// one go through the same loading panel.
		var loading = Panels.Loading();
		home.panelLoadingInstantiate = loading;
		home.pushInstantiate = Panels.Push(loading);
		home.panelExitInstantiate = Panels.Exit();
		home.panelPayInstantiate = Panels.Pay();
		home.panelVideoInstantiate = Panels.Video();
		go.SetActive(true);
	}
}
