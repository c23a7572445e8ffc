// Host: the pop-up panel prefabs the scenes share (Unity's prefab assets), with blank placeholder art.
// Each builder makes the panel inactive, wires its fields and hands it to Host.Prefab.
using UnityEngine;

public static class Panels
{
	const float W = 11.52f;
	const float H = 7.68f;

	// Prefabs are assets: each is made once and shared by every scene that wires it.
	static readonly System.Collections.Generic.Dictionary<string, GameObject> made = new System.Collections.Generic.Dictionary<string, GameObject>();

	// A new panel root (inactive while it is built) in front of the scene.
	static GameObject Root(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.transform.localPosition = new Vector3(0f, 0f, -2f);
		return go;
	}

	// The panel's backdrop: a full-screen sprite whose collider keeps taps from the scene below.
	static void Backdrop(GameObject panel)
	{
		var bg = Build.Sprite("block", panel.transform, 0f, 0f, W, H, 0.5f);
		Build.AddCollider(bg, W, H);
	}

	// PanelExit: buttonClose -> onButtonClose, buttonQuit -> onButtonQuit.
	public static GameObject Exit()
	{
		if (made.TryGetValue("Exit", out GameObject prefab))
			return prefab;
		var panel = Root("PanelExit");
		Backdrop(panel);
		Build.Sprite("bg", panel.transform, 0f, 0f, 6f, 4f);
		var exit = panel.AddComponent<PanelExit>();
		exit.buttonClose = Build.Button("buttonClose", panel.transform, -1.5f, -1f, 1.6f, 0.8f, panel, "onButtonClose");
		exit.buttonQuit = Build.Button("buttonQuit", panel.transform, 1.5f, -1f, 1.6f, 0.8f, panel, "onButtonQuit");
		return made["Exit"] = Host.Prefab(panel);
	}

	// PanelPay: up1 (price, qq, pay and done buttons), up2 (t1..t4 and ten words), check with "circle", close button.
	public static GameObject Pay()
	{
		if (made.TryGetValue("Pay", out GameObject prefab))
			return prefab;
		var panel = Root("PanelPay");
		Backdrop(panel);
		Build.Sprite("bg", panel.transform, 0f, 0f, 8f, 6f);
		var pay = panel.AddComponent<PanelPay>();
		pay.wordColor = new Color(0.5f, 0.5f, 0.5f);
		pay.audio = Build.Audio("audio", panel.transform, new AudioClip("pay"));

		var up1 = Build.Obj("up1", panel.transform, 0f, 0f);
		pay.up1 = up1;
		pay.value = Build.Text("value", up1.transform, 0f, 1.5f);
		pay.qq = Build.Text("qq", up1.transform, 0f, -2.5f);
		pay.buttonPay = Build.Button("buttonPay", up1.transform, -1.5f, -1f, 1.6f, 0.8f, panel, "onButtonPay");
		pay.buttonDone = Build.Button("buttonDone", up1.transform, 1.5f, -1f, 1.6f, 0.8f, panel, "onButtonDone");

		var up2 = Build.Obj("up2", panel.transform, 0f, 0f);
		pay.up2 = up2;
		for (int i = 1; i <= 4; i++)
			Build.Text("t" + i, up2.transform, -1.5f + (i - 1), 2f);
		pay.word = new GameObject[10];
		for (int i = 1; i <= 10; i++)
		{
			float x = -3f + ((i - 1) % 5) * 1.5f;
			float y = (i <= 5) ? 0.5f : -1f;
			var word = Build.Text("word" + i, up2.transform, x, y);
			word.transform.localScale = new Vector3(0.07f, 0.07f, 1f);
			Build.AddCollider(word, 1f / 0.07f, 1f / 0.07f);
			var item = word.AddComponent<tk2dUIItem>();
			item.sendMessageTarget = panel;
			item.SendMessageOnClickMethodName = "onClickWord";
			pay.word[i - 1] = word;
		}
		up2.SetActive(false);

		var check = Build.Text("check", panel.transform, 0f, 0f);
		Build.Sprite("circle", check.transform, 0f, 0.8f, 0.5f, 0.5f);
		check.SetActive(false);
		pay.check = check;

		pay.buttonClose = Build.Button("buttonClose", panel.transform, 3.5f, 2.5f, 0.8f, 0.8f, panel, "onButtonClose");
		return made["Pay"] = Host.Prefab(panel);
	}

	// PanelLoading: the native-ad frame pLeft (bottom-left) .. pTop (top-right), image -> onButtonImage, ad, ad_kuang.
	public static GameObject Loading()
	{
		if (made.TryGetValue("Loading", out GameObject prefab))
			return prefab;
		var panel = Root("PanelLoading");
		Backdrop(panel);
		var loading = panel.AddComponent<PanelLoading>();
		loading.pLeft = Build.Obj("pLeft", panel.transform, -3.675f, -2.065f);
		loading.pTop = Build.Obj("pTop", panel.transform, 3.675f, 2.065f);

		var image = Build.Obj("image", panel.transform, 0f, 0f, -0.5f);
		image.AddComponent<SpriteRenderer>().sprite = Build.PlainSprite(735, 413, Color.white);
		Build.AddCollider(image, 7.35f, 4.13f);
		var b = image.AddComponent<tk2dButton>();
		b.targetObject = panel;
		b.messageName = "onButtonImage";
		image.SetActive(false);
		loading.image = image;

		var ad = Build.SpriteRenderer("ad", panel.transform, 0f, 0f, 60, 30, Color.white, -0.6f);
		ad.SetActive(false);
		loading.ad = ad;
		var kuang = Build.Sprite("ad_kuang", panel.transform, 0f, 0f, 7.5f, 4.3f, -0.4f);
		kuang.SetActive(false);
		loading.ad_kuang = kuang;
		return made["Loading"] = Host.Prefab(panel);
	}

	// PanelVideo: the video-ad panel (stand-in component).
	public static GameObject Video()
	{
		if (made.TryGetValue("Video", out GameObject prefab))
			return prefab;
		var panel = Root("PanelVideo");
		panel.AddComponent<PanelVideo>();
		return made["Video"] = Host.Prefab(panel);
	}

	// PanelChuo: the score stamp (chuo starts off to the side, turned), heng, text (tk2dTextMesh + MeshRenderer).
	public static GameObject Chuo()
	{
		if (made.TryGetValue("Chuo", out GameObject prefab))
			return prefab;
		var panel = Root("PanelChuo");
		var chuoPanel = panel.AddComponent<PanelChuo>();
		var chuo = Build.Sprite("chuo", panel.transform, 3f, 2f, 2f, 2f);
		chuo.transform.localEulerAngles = new Vector3(0f, 0f, 45f);
		chuoPanel.chuo = chuo;
		chuoPanel.heng = Build.Sprite("heng", panel.transform, 0f, 0f, 4f, 1f);
		var text = Build.Obj("text", panel.transform, 0f, 0f, -0.1f);
		text.AddComponent<tk2dTextMesh>();
		text.AddComponent<MeshRenderer>();
		chuoPanel.text = text;
		return made["Chuo"] = Host.Prefab(panel);
	}

	// PanelMenuPush: button1/button2 (animated picture buttons -> onButton1/onButton2), pushClose -> onClose.
	public static GameObject Push(GameObject loadingPrefab)
	{
		if (made.TryGetValue("Push", out GameObject prefab))
			return prefab;
		var panel = Root("PanelMenuPush");
		Backdrop(panel);
		Build.Sprite("bg", panel.transform, 0f, 0f, 7f, 4.5f);
		var push = panel.AddComponent<PanelMenuPush>();
		push.panelLoadingInstantiate = loadingPrefab;
		push.button1 = Build.Button("button1", panel.transform, -1.7f, 0f, 2.6f, 2.6f, panel, "onButton1");
		push.button1.AddComponent<tk2dSpriteAnimator>();
		push.button2 = Build.Button("button2", panel.transform, 1.7f, 0f, 2.6f, 2.6f, panel, "onButton2");
		push.button2.AddComponent<tk2dSpriteAnimator>();
		Build.Button("pushClose", panel.transform, 3.2f, 2f, 0.8f, 0.8f, panel, "onClose");
		return made["Push"] = Host.Prefab(panel);
	}
}
