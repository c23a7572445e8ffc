// Host helpers: the small builders the scene code uses to make objects (Unity's editor would make them).
using UnityEngine;

public static class Build
{
	// A plain object at local position (x, y, z) under parent (null = a root).
	public static GameObject Obj(string name, Transform parent, float x, float y, float z = 0f)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	// An object with tk2dSprite + MeshRenderer; w, h = the sprite's size in world units.
	public static GameObject Sprite(string name, Transform parent, float x, float y, float w = 1f, float h = 1f, float z = 0f)
	{
		var go = Obj(name, parent, x, y, z);
		AddSprite(go, w, h);
		return go;
	}

	// Adds tk2dSprite + MeshRenderer of size w x h to go (returns the sprite).
	public static tk2dSprite AddSprite(GameObject go, float w = 1f, float h = 1f)
	{
		var sp = go.AddComponent<tk2dSprite>();
		sp.spriteName = go.name;
		sp.spriteSize = new Vector2(w, h);
		if (go.GetComponent<MeshRenderer>() == null)
			go.AddComponent<MeshRenderer>();
		return sp;
	}

	// Adds an enabled BoxCollider of size w x h (depth 1) to go.
	public static BoxCollider AddCollider(GameObject go, float w, float h)
	{
		var col = go.AddComponent<BoxCollider>();
		col.size = new Vector3(w, h, 1f);
		return col;
	}

	// A sprite with BoxCollider + tk2dButton sending message to target.
	public static GameObject Button(string name, Transform parent, float x, float y, float w, float h, GameObject target, string message, float z = 0f)
	{
		var go = Sprite(name, parent, x, y, w, h, z);
		AddCollider(go, w, h);
		var b = go.AddComponent<tk2dButton>();
		b.targetObject = target;
		b.messageName = message;
		return go;
	}

	// A sprite with BoxCollider + tk2dUIItem sending method (with the item) to target.
	public static GameObject UIItem(string name, Transform parent, float x, float y, float w, float h, GameObject target, string method, float z = 0f)
	{
		var go = Sprite(name, parent, x, y, w, h, z);
		AddCollider(go, w, h);
		var item = go.AddComponent<tk2dUIItem>();
		item.sendMessageTarget = target;
		item.SendMessageOnClickMethodName = method;
		return go;
	}

	// A plain texture w x h filled with c.
	public static Texture2D Texture(int w, int h, Color c)
	{
		var tex = new Texture2D(w, h);
		var px = new Color[w * h];
		for (int i = 0; i < px.Length; i++)
			px[i] = c;
		tex.SetPixels(px);
		tex.Apply();
		return tex;
	}

	// A Sprite over a plain texture (100 px per world unit, pivot at the centre).
	public static Sprite PlainSprite(int w, int h, Color c)
	{
		return UnityEngine.Sprite.Create(Texture(w, h, c), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), 100f);
	}

	// An object with a SpriteRenderer holding a plain w x h px sprite.
	public static GameObject SpriteRenderer(string name, Transform parent, float x, float y, int w, int h, Color c, float z = 0f)
	{
		var go = Obj(name, parent, x, y, z);
		var sr = go.AddComponent<SpriteRenderer>();
		sr.sprite = PlainSprite(w, h, c);
		return go;
	}

	// A TextMesh object (with MeshRenderer).
	public static GameObject Text(string name, Transform parent, float x, float y, string text = "")
	{
		var go = Obj(name, parent, x, y);
		var tm = go.AddComponent<TextMesh>();
		tm.text = text;
		go.AddComponent<MeshRenderer>();
		return go;
	}

	// An object with an AudioSource.
	public static AudioSource Audio(string name, Transform parent, AudioClip clip = null, bool loop = false)
	{
		var go = Obj(name, parent, 0f, 0f);
		var src = go.AddComponent<AudioSource>();
		src.clip = clip;
		src.loop = loop;
		return src;
	}

	// The scene camera: tagged MainCamera, Camera + tk2dCamera at (0, 0, -10).
	// "preload" makes one and keeps it: when a MainCamera exists already, that one is returned.
	public static GameObject Camera(string name = "Main Camera")
	{
		var main = UnityEngine.Camera.main;
		if (main != null)
			return main.gameObject;
		var go = Obj(name, null, 0f, 0f, -10f);
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
		go.AddComponent<tk2dCamera>();
		return go;
	}
}
