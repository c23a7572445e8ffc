// Host scenes "colorGame1".."colorGame22": the 22 colouring pictures, built in code with blank placeholder art
// (Unity's scene files are not in the repository). One generic builder plus a small table per picture.
//
// Layout (screen 1152x768, 100 px per world unit, centre (0,0)):
// - parts "item<i>" sit on a grid: column x = -4.2, -1.4, 1.4, 4.2, row y = 2.0, 0.4, -1.2 (i-1 = row*4 + column);
//   items 2, 5, 8 have two lines (line1 at x-0.6, line2 at x+0.6), the others one line at the item's centre;
//   each line is 120x100 px (1.2 x 1.0 units): a transparent 4 px border, the left half one region, the right half another.
// - a part is tapped at its line1 centre, e.g. item1 at screen (156, 584) (picture 17 moves item1 to y 0.67: (156, 451)).
// - zoomed, the part sits at (0, -0.1): one-line parts at PanelDraw's default scale (7.68 * 0.8 / 1.0 * 0.95 = 5.84),
//   two-line parts at itemScale 3 (* 0.95 = 2.85); so for a one-line part the left region spans screen x 249..576,
//   the right one 576..903, y 105..643 (drag 350,374 -> 500,374 paints the left region only); for a two-line part
//   line1 is centred at screen (405, 374), line2 at (747, 374), each region 160 px wide (drag 790,374 -> 900,374
//   paints line2's right region only).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Canvases
{
	// What one picture's Actions object needs: class, part count, array lengths, and special objects.
	private class Pic
	{
		public string Cls;
		public int Items, Ultra, Action, ActionAdd;
		public Dictionary<int, string> UltraKind = new Dictionary<int, string>();   // "particle", "normal", "button:<name>:<message>"
		public Dictionary<string, int> Arrays = new Dictionary<string, int>();      // other GameObject[] fields and their lengths
		public Dictionary<int, Vector2> Place = new Dictionary<int, Vector2>();     // parts the script itself moves (off the grid)
		public Pic(string cls, int items, int ultra = 0, int action = 0, int actionAdd = 0)
		{
			Cls = cls; Items = items; Ultra = ultra; Action = action; ActionAdd = actionAdd;
		}
		public Pic U(int i, string kind) { UltraKind[i] = kind; return this; }
		public Pic A(string field, int length) { Arrays[field] = length; return this; }
		public Pic P(int item, float x, float y) { Place[item] = new Vector2(x, y); return this; }
	}

	// Lengths are the least the code indexes; plain GameObject fields (bg, cao, hutt, hillL, hillR,
	// fence, ob1, ob2, bg2) are found by reflection and get a placeholder child of the same name.
	private static readonly Pic[] Pics = {
		null,
		new Pic("CanvasActions1", 7, 3, 2, 1),
		new Pic("CanvasActions2", 6, 3, 7).U(0, "button:an1:onAN1").U(1, "button:an2:onAN2").A("chexiang", 5),
		new Pic("CanvasActions3", 9, 12, 6, 3).U(10, "button:fish1:onFish1").U(11, "button:fish2:onFish2"),
		new Pic("CanvasActions4", 6, 6, 1).U(1, "button:snow1:").U(2, "button:snow2:").U(3, "button:snow3:").U(4, "button:snow4:").U(5, "particle"),
		new Pic("CanvasActions5", 5, 3, 7),
		new Pic("CanvasActions6", 4, 0, 5, 2),
		new Pic("CanvasActions7", 7, 6, 2, 1).U(0, "normal").U(1, "normal").U(2, "normal").U(3, "normal").U(4, "normal"),
		new Pic("CanvasActions8", 8, 3, 1, 4),
		new Pic("CanvasActions9", 6, 5, 3, 2),
		new Pic("CanvasActions10", 4, 3, 1, 4).U(1, "particle").U(2, "particle"),
		new Pic("CanvasActions11", 6, 3, 9).U(2, "particle"),
		new Pic("CanvasActions12", 5, 1, 3, 1),
		new Pic("CanvasActions13", 4, 0, 0, 2),
		new Pic("CanvasActions14", 6),
		new Pic("CanvasActions15", 5),
		new Pic("CanvasActions16", 4),
		new Pic("CanvasActions17", 2).P(1, -4.2f, 0.59f / 0.88f),   // its UIAlignment puts item1 at y 0.59 / 0.88
		new Pic("CanvasActions18", 5),
		new Pic("CanvasActions19", 5),
		new Pic("CanvasActions20", 6),
		new Pic("CanvasActions21", 10),
		new Pic("CanvasActions22", 2),
	};

	private const int LineW = 120, LineH = 100, Border = 4;
	private const int PaletteButtons = 6;
	private static readonly float[] ColumnX = { -4.2f, -1.4f, 1.4f, 4.2f };
	private static readonly float[] RowY = { 2.0f, 0.4f, -1.2f, -2.8f };
	private static readonly Color RegionLeft = new Color(1f, 0f, 0f, 1f), RegionRight = new Color(0f, 0f, 1f, 1f);
	private static readonly Color[] Paint = {
		new Color(0.91f, 0.30f, 0.24f), new Color(0.95f, 0.77f, 0.06f), new Color(0.18f, 0.80f, 0.44f),
		new Color(0.20f, 0.60f, 0.86f), new Color(0.61f, 0.35f, 0.71f), new Color(0.90f, 0.49f, 0.13f),
		new Color(0.47f, 0.33f, 0.28f), new Color(0.93f, 0.51f, 0.73f),
	};

	private static GameObject tinyPrefab, colorPrefab, touchPrefab;

	public static void Register()
	{
		// Starts at 1 because Pics[0] is null, so picture n is Pics[n] and its scene is
		// "colorGame<n>".
		for (int n = 1; n < Pics.Length; n++)
		{
			// A fresh copy per pass, because a `for` variable is shared by every lambda that
			// captures it. Without it, all scenes would build picture Pics.Length.
			int k = n;
			Host.RegisterScene("colorGame" + k, () => BuildScene(k));
		}
	}

	// Lines of part i (1-based): items 2, 5, 8 have two.
	private static int LineCount(int item) { return item % 3 == 2 ? 2 : 1; }

	private static void BuildScene(int n)
	{
		Pic pic = Pics[n];
		Build.Camera();   // the MainCamera kept since "preload" (a new one only when the picture is built alone)
		// Must run before the parts and the palette are built, which read tinyPrefab, colorPrefab
		// and touchPrefab.
		MakePrefabs();

		// The drawing root: PanelDraw, the picture's Actions child, the backgrounds.
		GameObject root = Root("panel_draw", 0f, 0f, 0f);
		PanelDraw draw = root.AddComponent<PanelDraw>();
		GameObject bg = Build.Sprite("bg", root.transform, 0f, 0f, 11.52f, 7.68f, 3f);
		GameObject bgPaint = Build.Obj("bgPaint", root.transform, 0f, 0f, 1f);
		var bgRenderer = bgPaint.AddComponent<SpriteRenderer>();
		bgRenderer.sprite = Build.PlainSprite(1152, 768, Color.white);
		// Alpha 0 keeps the white background invisible, and its collider starts disabled.
		bgRenderer.color = new Color(1f, 1f, 1f, 0f);
		Build.AddCollider(bgPaint, 11.52f, 7.68f).enabled = false;
		Build.Obj("p3", bgPaint.transform, -5.76f, -3.84f);

		GameObject actionsGO = Build.Obj("Canvas" + n + "Actions", root.transform, 0f, 0f);
		// The Actions class is looked up by name in PanelDraw's assembly. A Cls with no matching
		// type gives null, and MakeGenericMethod then throws.
		Type cls = typeof(PanelDraw).Assembly.GetType(pic.Cls);
		// This is the generic AddComponent<T>(), so the component type can be picked at run time.
		MethodInfo add = typeof(GameObject).GetMethods().First(m => m.Name == "AddComponent" && m.IsGenericMethodDefinition);
		Component actions = (Component)add.MakeGenericMethod(cls).Invoke(actionsGO, null);

		var items = new GameObject[pic.Items];
		var itemScale = new float[pic.Items];
		for (int i = 1; i <= pic.Items; i++)
		{
			// An entry in Place overrides the grid cell. RowY has four rows, so Cell allows at
			// most 16 parts.
			items[i - 1] = Part(actionsGO.transform, n, i, pic.Place.ContainsKey(i) ? pic.Place[i] : Cell(i));
			// 3 for two-line parts and 0 for one-line parts, matching the two zoom scales in the
			// layout notes.
			itemScale[i - 1] = LineCount(i) > 1 ? 3f : 0f;
		}
		GameObject ultraBox = Build.Obj("ultra", actionsGO.transform, 0f, 0f);   // picture 1 re-parents ultra[0]'s parent
		GameObject actionBox = Build.Obj("action", actionsGO.transform, 0f, 0f);
		Set(actions, "itemGO", items);
		// Set skips fields the class does not declare, so one call sequence serves every Actions
		// class.
		Set(actions, "ultra", Extras(ultraBox, actionsGO, "ultra", pic.Ultra, pic.UltraKind, true));
		Set(actions, "action", Extras(actionBox, actionsGO, "action", pic.Action, null, true));
		// actionAdd objects share the "action" box but start inactive. CanvasActions1 activates
		// them when their part is coloured.
		Set(actions, "actionAdd", Extras(actionBox, actionsGO, "actionAdd", pic.ActionAdd, null, false));
		foreach (var a in pic.Arrays)
			Set(actions, a.Key, Extras(actionBox, actionsGO, a.Key, a.Value, null, true));
		// This runs after all the array fields are set, so only GameObject fields still unset get
		// a placeholder.
		foreach (FieldInfo f in cls.GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (f.FieldType == typeof(GameObject) && f.GetValue(actions) == null)
				f.SetValue(actions, Build.Sprite(f.Name, actionsGO.transform, 0f, -2.5f, 11.52f, 2f, 2f));

		// The UI: corner buttons (tk2dCameraAnchor places them in PanelDraw.Start) and the palette.
		GameObject back = CornerButton("back", root, "onBack", new Vector2(0f, 1f), new Vector2(70f, -70f));
		GameObject normalAll = CornerButton("buttonNormalAll", root, "onNormalAll", new Vector2(0f, 1f), new Vector2(190f, -70f));
		GameObject done = CornerButton("buttonDone", root, "onDone", new Vector2(1f, 1f), new Vector2(-80f, -80f));
		GameObject eraser = CornerButton("buttonEraser", root, "onEraser", new Vector2(1f, 1f), new Vector2(-200f, -80f));
		GameObject normal = CornerButton("buttonNormal", root, "onNormal", new Vector2(1f, 0.5f), new Vector2(-76f, 0f));
		// Same as CornerButton's result at 1152x768: x = (1152 - 76 - 576) / 100 = 5.0, y = (384 -
		// 384) / 100 = 0. This pins it whatever the real screen size.
		normal.transform.position = new Vector3(5f, 0f, -1f);
		GameObject more = CornerButton("buttonMore", root, "onMore", new Vector2(1f, 0f), new Vector2(-80f, 80f));
		// At 1152x768: x = (1152 - 80 - 576) / 100 = 4.96, y = (80 - 384) / 100 = -3.04.
		more.transform.position = new Vector3(4.96f, -3.04f, -1f);
		GameObject panelDown = Palette(root);

		draw.panelExitInstantiate = Panels.Exit();
		draw.tinyInstantiate = tinyPrefab;
		draw.scoreInstantiate = Panels.Chuo();
		draw.colorInstantiate = colorPrefab;
		draw.panelPayInstantiate = Panels.Pay();
		draw.panelVideoInstantiate = Panels.Video();
		draw.bg = bg;
		draw.bgPaint = bgPaint;
		draw.buttonBack = back;
		draw.buttonNormalAll = normalAll;
		draw.buttonNormal = normal;
		draw.buttonDone = done;
		draw.buttonEraser = eraser;
		draw.buttonMore = more;
		draw.panel_down = panelDown;
		draw.itemScale = itemScale;

		// Every root was built inactive, so components only wake once all the fields above are
		// wired.
		foreach (GameObject go in new[] { root, back, normalAll, done, eraser, normal, more, panelDown })
			go.SetActive(true);
	}

	// A scene root built inactive (activated once wired).
	private static GameObject Root(string name, float x, float y, float z)
	{
		GameObject go = Build.Obj(name, null, x, y, z);
		go.SetActive(false);
		return go;
	}

	// The grid cell of part i (1-based).
	private static Vector2 Cell(int i) { return new Vector2(ColumnX[(i - 1) % 4], RowY[(i - 1) / 4]); }

	// Part i of picture n at p: "item<i>" with line1..lineK, each with lineScale, draw, normal, check, p3;
	// ItemMove lets it be dragged 0.3 units each way once the whole picture is coloured.
	private static GameObject Part(Transform parent, int n, int i, Vector2 p)
	{
		// line1..lineK must be item's only children; CanvasActions1.loadData reads childCount as
		// the line count.
		GameObject item = Build.Obj("item" + i, parent, p.x, p.y);
		var move = item.AddComponent<ItemMove>();
		move.isHalf = true;
		move.width = new Vector2(p.x - 0.3f, p.x + 0.3f);
		// Given top first: for y = 2.0 the range is (2.3, 1.7). The x range is ±0.3 around the
		// cell.
		move.height = new Vector2(p.y + 0.3f, p.y - 0.3f);
		int k = LineCount(i);
		// Odd parts get three paints and even parts two. The indices wrap at Paint's 8 entries,
		// e.g. item1 → Paint[1], [4], [6]; item2 → Paint[2], [5].
		Color[] colors = i % 2 == 1
			? new[] { Paint[i % 8], Paint[(i + 3) % 8], Paint[(i + 5) % 8] }
			: new[] { Paint[i % 8], Paint[(i + 3) % 8] };
		// At 100 px per unit, 120x100 px is 1.2 x 1.0 units.
		float w = LineW / 100f, h = LineH / 100f;
		for (int j = 1; j <= k; j++)
		{
			// With two lines, j = 1 gives -0.5 * 1.2 = -0.6 and j = 2 gives +0.6.
			float x = k == 1 ? 0f : (j - 1.5f) * w;
			GameObject line = Build.Sprite("line" + j, item.transform, x, 0f, w, h);
			line.tag = "item";
			Build.AddCollider(line, w, h);
			// Each line gets its own copy of the array, so changing one line's colours leaves the
			// others alone.
			line.AddComponent<ItemColor>().colors = (Color[])colors.Clone();
			GameObject lineScale = Build.Sprite("lineScale", line.transform, 0f, 0f, w, h);
			lineScale.GetComponent<MeshRenderer>().enabled = false;
			if (n == 4 && i == 6 && j == 1)
				lineScale.AddComponent<MeshCollider>();
			// Sized in pixels, 120x100. CanvasActions1.loadData loads a saved PNG into this
			// sprite's texture.
			Build.SpriteRenderer("draw", line.transform, 0f, 0f, LineW, LineH, Color.white);
			GameObject normal = Build.Sprite("normal", line.transform, 0f, 0f, w, h);
			normal.GetComponent<MeshRenderer>().enabled = false;
			GameObject check = Build.Obj("check", line.transform, 0f, 0f);
			var checkRenderer = check.AddComponent<SpriteRenderer>();
			// Each line gets a new mask texture. At 100 px per unit the sprite covers 1.2 x 1.0
			// units, the same as its line.
			checkRenderer.sprite = UnityEngine.Sprite.Create(Mask(), new Rect(0, 0, LineW, LineH), new Vector2(0.5f, 0.5f), 100f);
			checkRenderer.enabled = false;
			// The line's bottom-left corner.
			Build.Obj("p3", line.transform, -w / 2f, -h / 2f);
		}
		return item;
	}

	// The region mask: transparent border, left half one region colour, right half another.
	private static Texture2D Mask()
	{
		var tex = new Texture2D(LineW, LineH);
		var px = new Color[LineW * LineH];
		for (int y = 0; y < LineH; y++)
			for (int x = 0; x < LineW; x++)
			{
				// With Border 4, the inside is x 4..115 and y 4..95. x < 60 is the left region, so
				// the left half is x 4..59 and the right half is x 60..115.
				bool inside = x >= Border && x < LineW - Border && y >= Border && y < LineH - Border;
				px[y * LineW + x] = !inside ? new Color(0f, 0f, 0f, 0f) : x < LineW / 2 ? RegionLeft : RegionRight;
			}
		// Apply uploads the pixels; without it the texture keeps its initial contents.
		tex.SetPixels(px);
		tex.Apply();
		return tex;
	}

	// Animated placeholders for ultra / action / actionAdd (tk2dSprite + tk2dSpriteAnimator) plus their special parts.
	private static GameObject[] Extras(GameObject box, GameObject actions, string prefix, int count, Dictionary<int, string> kinds, bool active)
	{
		var list = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			// With no kind, Split gives a single "", so the name becomes prefix + i.
			string kind = kinds != null && kinds.ContainsKey(i) ? kinds[i] : "";
			string[] parts = kind.Split(':');
			// A button name comes from the kind, e.g. "button:an1:onAN1" → "an1".
			string name = parts[0] == "button" ? parts[1] : prefix + i;
			// Placed in a row from x = -5 in 0.8 steps; 12 ultras reach x = 3.8.
			GameObject go = Build.Sprite(name, box.transform, -5f + 0.8f * i, -3.2f, 0.5f, 0.5f, 2f);
			go.AddComponent<tk2dSpriteAnimator>();
			if (parts[0] == "particle")
			{
				go.AddComponent<ParticleSystem>();
				go.AddComponent<ParticleSystemRenderer>();
			}
			else if (parts[0] == "normal")
			{
				Build.Sprite("normal", go.transform, 0f, 0f, 0.5f, 0.5f).GetComponent<MeshRenderer>().enabled = false;
			}
			else if (parts[0] == "button")
			{
				var b = go.AddComponent<tk2dButton>();
				// Button kinds need both colons, since parts[2] is read. An empty message
				// ("button:snow1:") leaves the button without a target.
				if (parts[2].Length > 0)
				{
					b.targetObject = actions;
					b.messageName = parts[2];
				}
			}
			go.SetActive(active);
			list[i] = go;
		}
		return list;
	}

	private static void Set(Component c, string field, object value)
	{
		// A missing public field is ignored rather than treated as an error.
		FieldInfo f = c.GetType().GetField(field, BindingFlags.Public | BindingFlags.Instance);
		if (f != null)
			f.SetValue(c, value);
	}

	// A PanelDraw button: tk2dSprite + tk2dCameraAnchor + BoxCollider + tk2dButton sending message to the PanelDraw object.
	private static GameObject CornerButton(string name, GameObject target, string message, Vector2 anchor, Vector2 offset)
	{
		// Built inactive so tk2dCameraAnchor and tk2dButton do not wake before anchor and offset
		// are set.
		GameObject go = Build.Button(name, null, 0f, 0f, 0.8f, 0.8f, target, message);
		go.SetActive(false);
		var a = go.AddComponent<tk2dCameraAnchor>();
		a.anchorPoint = anchor;
		a.AnchorOffsetPixels = offset;
		// Pre-places the button where the anchor will put it. For back at 1152x768: x = (70 - 576)
		// / 100 = -5.06, y = (768 - 70 - 384) / 100 = 3.14.
		Vector3 p = new Vector3(anchor.x * Screen.width + offset.x - Screen.width / 2f, anchor.y * Screen.height + offset.y - Screen.height / 2f, 0f) / 100f;
		go.transform.position = new Vector3(p.x, p.y, -1f);
		return go;
	}

	// panel_down: PanelColorDown with its scroll area, colour buttons (tag "colorButton", children face/mouse/mask/s),
	// the "panel_downPen" collider in front of them, the hand and the star. It rests at the bottom; Start lowers it by 2.
	private static GameObject Palette(GameObject panelDraw)
	{
		GameObject go = Root("panel_down", -1.8f, -3.3f, -1f);
		PanelColorDown down = go.AddComponent<PanelColorDown>();
		go.AddComponent<tk2dCameraAnchor>().anchorPoint = new Vector2(0.5f, 0f);
		GameObject content = Build.Obj("content", go.transform, 0f, 0f);
		var area = go.AddComponent<tk2dUIScrollableArea>();
		area.contentContainer = content;
		area.VisibleAreaLength = 11.52f;
		// 0.5 + 0.93 * 6 = 6.08, the span of the six buttons laid out below.
		area.ContentLength = 0.5f + 0.93f * PaletteButtons;
		var buttons = new GameObject[PaletteButtons];
		for (int i = 0; i < PaletteButtons; i++)
		{
			// Button centres run from x 0.5 to 5.15 in 0.93 steps.
			GameObject b = Build.Sprite("button" + (i + 1), content.transform, 0.5f + 0.93f * i, -0.026f, 0.8f, 0.8f, -2f);
			b.tag = "colorButton";
			// Paint[i] limits PaletteButtons to Paint's 8 entries.
			b.GetComponent<tk2dSprite>().color = Paint[i];
			Build.AddCollider(b, 0.8f, 0.8f);
			foreach (string child in new[] { "face", "mouse" })
				Build.Sprite(child, b.transform, 0f, 0f, 0.6f, 0.6f).AddComponent<tk2dSpriteAnimator>();
			Build.Sprite("mask", b.transform, 0f, 0f, 0.8f, 0.8f);
			Build.Sprite("s", b.transform, 0f, 0f, 0.8f, 0.8f);
			buttons[i] = b;
		}
		float width = 0.93f * PaletteButtons + 0.2f;
		// Centred on the buttons: 0.5 + 0.93 * 5 / 2 = 2.825. Its width 0.93 * 6 + 0.2 = 5.78
		// covers 0.5..5.15 plus the button size.
		GameObject pen = Build.Obj("panel_downPen", go.transform, 0.5f + 0.93f * (PaletteButtons - 1) / 2f, 0.15f, -3f);
		Build.AddCollider(pen, width, 1.3f);
		down.panel_draw = panelDraw;
		down.buttons = buttons;
		down.currentButton = buttons[0];
		down.hand = Build.Sprite("hand", go.transform, 0f, 0f, 0.4f, 0.4f);
		down.star = Build.Sprite("star", go.transform, 0f, 0f, 0.4f, 0.4f);
		down.touchTX = touchPrefab;
		return go;
	}

	// Prefabs shared by all pictures (made once; prefabs outlive scenes): the sticker "tiny",
	// the colour burst, the palette's touch effect.
	private static void MakePrefabs()
	{
		// All three prefabs are made together, so checking one is enough.
		if (tinyPrefab != null)
			return;
		tinyPrefab = Build.Sprite("tiny", null, 0f, 0f, 0.8f, 0.8f);
		Build.AddCollider(tinyPrefab, 0.8f, 0.8f);
		// The collider is added before Host.Prefab, so the prefab carries it.
		tinyPrefab = Host.Prefab(tinyPrefab);
		colorPrefab = Host.Prefab(Build.Sprite("color", null, 0f, 0f, 1f, 1f));
		touchPrefab = Host.Prefab(Build.Sprite("touchTX", null, 0f, 0f, 0.5f, 0.5f));
	}
}
