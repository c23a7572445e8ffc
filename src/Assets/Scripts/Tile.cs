/*
 * set stores id, path and listID, waits in a loop until the WWW download of pic finishes, and on
 * success puts the picture on the SpriteRenderer as a centred sprite. onTileDone goes to this
 * object and its parents even after a failed download.
 */
using UnityEngine;

//============
//小程序图标: 显示 wxList 里的一项
//============
public class Tile : MonoBehaviour {

	public string id;
	public string path;
	public int listID;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	public void set (string id, string pic, string path, int listID) {
		this.id = id;
		this.path = path;
		this.listID = listID;

		WWW www = new WWW (pic);
		while (!www.isDone) {
		}
		if (www.error != null) {
			Debug.Log ("Tile " + id + " " + www.error);
		} else {
			Texture2D tex = new Texture2D (2, 2);
			www.LoadImageIntoTexture (tex);
			SpriteRenderer sr = GetComponent<SpriteRenderer> ();
			if (sr != null) {
				sr.sprite = Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), new Vector2 (0.5f, 0.5f));
			}
		}
		SendMessageUpwards ("onTileDone");
	}
}
