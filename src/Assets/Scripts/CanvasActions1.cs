/*
 * Tracks which numbered items of a colouring scene already have saved artwork, and drives the
 * scene's animations from that state. Start fills two lookup tables from item keys to entries of
 * action and actionAdd, lays the items out, then calls loadData. loadData reads saved PNGs into
 * the "draw" sprites, records each item as coloured or not in listBeenColor, and ends with
 * checkAll(true). checkAll, reached again through haveColor and noHaveColor, starts or resumes
 * per-item animations and, once every item is coloured, runs the looping ultra sequence. pauseAll
 * and pauseUltra halt these, and Dispose reports a score and unlocks the next canvas.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;

public class CanvasActions1 : MonoBehaviour {

	/// <summary>
	/// Key "itemN" (N from 1, one per itemGO entry) maps to 1 when the item counts as coloured and
	/// 0 otherwise; filled by loadData, so haveColor and pauseAll rely on Start having run.
	/// </summary>
	private Dictionary<string,int> listBeenColor = new Dictionary<string, int>();
	/// <summary>
	/// Item key to indices into action whose transforms get a looping tween once that item is
	/// coloured.
	/// </summary>
	private Dictionary<string,int[]> listAction = new Dictionary<string, int[]>();
	/// <summary>
	/// Item key to indices into actionAdd whose tk2dSpriteAnimator is shown and played once that
	/// item is coloured.
	/// </summary>
	private Dictionary<string,int[]> listActionAdd = new Dictionary<string, int[]>();
	/// <summary>
	/// The "normal" sprite under every line of every item, collected by loadData and shown or
	/// hidden together by onNormalAll.
	/// </summary>
	private List<tk2dSprite> normal;

	public GameObject[] ultra;
	public GameObject[] itemGO;
	public GameObject[] action;
	public GameObject[] actionAdd;

	/// <summary>
	/// Rotation sign for snow buttons 1 to 4; onButtonSnow flips it before each spin, so presses
	/// alternate direction.
	/// </summary>
	private int snowInt1 = 1;
	private int snowInt2 = -1;
	private int snowInt3 = 1;
	private int snowInt4 = -1;
	private bool isAllDone;
	private bool isAllBeenColor = true;
	/// <summary>
	/// True while the normal sprites are shown; pauseAll turns them off again through onNormalAll.
	/// </summary>
	private bool isNormalAll;

	/// <summary>
	/// Waypoints for ultra[0]'s back-and-forth path, written in playUltra before the first leg
	/// starts.
	/// </summary>
	private Vector3[] v3Path1 = new Vector3[3];
	private Vector3[] v3Path2 = new Vector3[3];

	void Start ()
	{
		UIAlignment ();
		listAction.Add ("item5", new int[]{ 0 });
		listAction.Add ("item7", new int[]{ 1 });
		listActionAdd.Add ("item3", new int[]{ 0 });
		loadData();
	}

	private void UIAlignment()
	{
		float baoZhengOethers = 1 - (1 - UIadaptation.getOnly ()) / 2;
		// When getXY() has x at least y, the x positions of itemGO 1, 2, 3, 5 and 6 are divided by
		// getOnly(); y is kept and z is forced to 0. The other case leaves positions unchanged.
		if (UIadaptation.getXY().x >= UIadaptation.getXY().y) 
		{
			itemGO [1].transform.localPosition = new Vector3 (itemGO [1].transform.localPosition.x / UIadaptation.getOnly (), itemGO [1].transform.localPosition.y, 0);
			itemGO [3].transform.localPosition = new Vector3 (itemGO [3].transform.localPosition.x / UIadaptation.getOnly (), itemGO [3].transform.localPosition.y, 0);
			itemGO [5].transform.localPosition = new Vector3 (itemGO [5].transform.localPosition.x / UIadaptation.getOnly (), itemGO [5].transform.localPosition.y, 0);
			itemGO [2].transform.localPosition = new Vector3 (itemGO [2].transform.localPosition.x / UIadaptation.getOnly (), itemGO [2].transform.localPosition.y, 0);
			itemGO [6].transform.localPosition = new Vector3 (itemGO [6].transform.localPosition.x / UIadaptation.getOnly (), itemGO [6].transform.localPosition.y, 0);
		} 
		else 
		{
		} 
		// Moves ultra[0]'s parent to sit under this object's parent, making that group a sibling
		// of this object rather than a child.
		ultra [0].transform.parent.transform.parent = this.transform.parent;
	}

	/// <summary>
	/// Leaves listBeenColor unchanged and ignores itemName; it only reruns checkAll so coloured
	/// items' animations resume.
	/// </summary>
	public void noHaveColor(string itemName)
	{
		checkAll (false);
	}

	public void haveColor(string itemName)
	{
		// The indexer also adds a key it does not know, which then counts toward the total that
		// checkAll compares against.
		listBeenColor [itemName] = 1;
		checkAll (false);
	}

	public void checkAll(bool isLoad = false)
	{
		int count = 0;
		foreach (KeyValuePair<string,int> kv in listBeenColor)
		{
			if (kv.Value == 1)
			{
				count++;
				if (listAction.ContainsKey (kv.Key)) 
				{
					int[] tempInt = listAction [kv.Key];
					for (int i = 0; i <= tempInt.Length - 1; i++) 
					{
						// A tween that exists but was paused by pauseAll is resumed. Otherwise a
						// new endless yoyo is built: item5 moves down 0.3 and back, item7 moves up
						// 0.3, each over a random 1.5 to 2 seconds.
						if (DOTween.IsTweening (action [tempInt [i]].transform)) 
						{
							action [tempInt [i]].transform.DOPlay ();
						} 
						else 
						{
							if (kv.Key.Equals ("item5")) 
							{
								action [tempInt [i]].transform.DOLocalMoveY (-0.3f, Random.Range (1.5f, 2.0f), false).SetRelative ().SetLoops (-1, LoopType.Yoyo);
							} 
							else if (kv.Key.Equals ("item7")) 
							{
								action [tempInt [i]].transform.DOLocalMoveY (0.3f, Random.Range (1.5f, 2.0f), false).SetRelative ().SetLoops (-1, LoopType.Yoyo);
							}
						}
					}
				}
				if (listActionAdd.ContainsKey (kv.Key)) 
				{
					int[] tempInt = listActionAdd [kv.Key];
					for (int i = 0; i <= tempInt.Length - 1; i++) 
					{
						// Runs on every checkAll, so these animations restart from frame 1 each
						// time, undoing the Stop or hide done in pauseAll.
						actionAdd [tempInt [i]].SetActive (true);
						actionAdd [tempInt [i]].GetComponent<tk2dSpriteAnimator> ().PlayFromFrame (1);
					}
				}
			}
		}
		// With every item coloured, the first pass starts ultra. It then either asks the parent to
		// play the win (a live colouring) or sends "allColor" (state restored on load). Later
		// passes only resume. An empty listBeenColor also satisfies 0 == 0.
		if (count == listBeenColor.Count) 
		{
			if (isAllDone) 
			{
				resumeUltra ();
			}
			else
			{
				playUltra ();
				if (!isLoad) 
				{	
					playWin ();
				} 
				else 
				{
					transform.parent.SendMessage ("allColor");
				}
			}
			isAllDone = true;
		} 
	}


	public void pauseAll(string itemName)
	{
		if (isNormalAll) 
		{
			onNormalAll ();
		}
		int count = 0;
		// itemName must be "item" followed by an integer, or int.Parse throws before anything is
		// paused.
		int iName = int.Parse (itemName.Substring (4, itemName.Length - 4));
		foreach (KeyValuePair<string,int> kv in listBeenColor)
		{
			if (kv.Value == 1)
			{
				count++;
				if (listAction.ContainsKey (kv.Key)) 
				{
					int[] tempInt = listAction [kv.Key];
					for (int i = 0; i <= tempInt.Length - 1; i++) 
					{
						// Both branches pause, so every coloured item's action tween is paused
						// whether or not it is itemName.
						if (itemName.Equals (kv.Key)) 
						{
							action [tempInt [i]].transform.DOPause ();
						} 
						else 
						{
							action [tempInt [i]].transform.DOPause ();
						}
					}
				}
				if (listActionAdd.ContainsKey (kv.Key)) 
				{
					int[] tempInt = listActionAdd [kv.Key];
					// The named item's extra animations are hidden; other coloured items only have
					// their animators stopped.
					if (kv.Key.Equals (itemName)) 
					{
						for (int i = 0; i <= tempInt.Length - 1; i++) 
						{
							actionAdd [tempInt [i]].SetActive (false);
						}
					} 
					else 
					{
						for (int i = 0; i <= tempInt.Length - 1; i++) 
						{
							actionAdd [tempInt [i]].GetComponent<tk2dSpriteAnimator> ().Stop ();
						}
					}
				}
			}
		}
		// ultra is paused only when every item is coloured, which is the only case where checkAll
		// started it.
		if (count == listBeenColor.Count) 
		{
			pauseUltra ();
		} 
	}

	public void pauseUltra()
	{
		ultra [0].transform.DOPause ();
		ultra [1].GetComponent<tk2dSpriteAnimator> ().Pause ();
		ultra [2].GetComponent<tk2dSpriteAnimator> ().Pause ();
		ultra [2].transform.DOPause ();
	}

	/// <summary>
	/// Path 1 goes from the origin to (-4.16, 0) over a rise of 0.8, and path 2 returns under a dip
	/// of -0.4.
	/// </summary>
	public void playUltra()
	{
		v3Path1[0] = new Vector3 (0, 0, 0);
		v3Path1[1] = new Vector3 (-1.96f, 0.8f, 0);
		v3Path1[2] = new Vector3 (-4.16f, 0, 0);
		v3Path2[0] = new Vector3 (-4.16f, 0, 0);
		v3Path2[1] = new Vector3 (-1.96f, -0.4f, 0);
		v3Path2[2] = new Vector3 (0, 0, 0);
		// moveLeft flips the sign again, so the first leg keeps the original order. Each later leg
		// flips it: for example 3, then -3, then 3.
		ultra [0].GetComponent<tk2dSprite> ().SortingOrder *= -1;
		moveLeft (v3Path1);
		ultra [1].GetComponent<tk2dSpriteAnimator> ().Play ();
		ultra [2].GetComponent<tk2dSpriteAnimator> ().Play ();
		moveStar ();
	}

	/// <summary>
	/// Each run places ultra[2] at its start, waits 3 s, and crosses in 2.5 s. OnComplete calls
	/// moveStar again, giving an endless cycle that DOPause halts at its current step.
	/// </summary>
	void moveStar()
	{
		ultra [2].transform.localPosition = new Vector3 (-7.65f, 0.8f, 0);
		ultra [2].transform.DOLocalMove (new Vector3 (7.47f, -2.74f, 0), 2.5f, false).SetDelay (3f).OnComplete (delegate() {
			moveStar ();
		});
	}

	/// <summary>
	/// The parameter hides the field of the same name. The completion callback passes the v3Path2
	/// field, so moveLeft and moveRight chain forever through OnComplete.
	/// </summary>
	void moveLeft(Vector3[] v3Path1)
	{
		ultra [0].GetComponent<tk2dSprite> ().SortingOrder *= -1;
		ultra [0].transform.DOLocalPath (v3Path1, 1.5f, PathType.CatmullRom, PathMode.Full3D, 10, null).SetEase (Ease.InOutQuad).OnComplete (delegate() {
			moveRight (v3Path2);
		});
	}

	void moveRight(Vector3[] v3Path2)
	{
		ultra [0].GetComponent<tk2dSprite> ().SortingOrder *= -1;
		ultra [0].transform.DOLocalPath (v3Path2, 1.5f, PathType.CatmullRom, PathMode.Full3D, 10, null).SetEase (Ease.InOutQuad).OnComplete (delegate() {
			moveLeft (v3Path1);
		});
	}

	public void resumeUltra()
	{
		ultra [0].transform.DOPlay ();
		ultra [1].GetComponent<tk2dSpriteAnimator> ().Resume ();
		ultra [2].GetComponent<tk2dSpriteAnimator> ().Resume ();
		ultra [2].transform.DOPlay ();
	}

	public void playWin()
	{
		transform.parent.SendMessage ("playWin");
	}
		
	/// <summary>
	/// Averages the per-item scores in PlayerPrefs, with 60 for any unset key. For example, 80, 70
	/// and an unset item give 210 / 3 = 70. Afterwards the arrays and tables are null, so checkAll,
	/// pauseAll and similar calls would fail.
	/// </summary>
	public void Dispose()
	{
		int sum = 0;
		for (int i = 1; i <= itemGO.Length; i++) 
		{
			sum += PlayerPrefs.GetInt ("ck_" + Exchange.CanvasName + "_item" + i, 60);
		}
		float average = (float)sum / itemGO.Length;
		int round = Mathf.RoundToInt (average);
		UnityControl.StatisticsTime ("score_scene", Exchange.CanvasName, round);
		action = null;
		itemGO = null;
		ultra = null;
		normal.Clear();
		normal = null;
		if (listAction != null) 
		{
			listAction.Clear ();
		}
		listAction = null;
		listBeenColor.Clear ();
		listBeenColor = null;
		if (isAllDone) 
		{
			// CanvasName with "Canvas" removed must parse as an integer: "Canvas4" gives 4, and if
			// 4 <= maxCanvasMap - 1 the key "<MapName>Canvas5" is set to 1.
			int canvasNumber=int.Parse(Exchange.CanvasName.Replace("Canvas", string.Empty));
			UnityControl.Statistics ("finish_scene", "scene"+canvasNumber);
			if (canvasNumber <= Exchange.maxCanvasMap-1) 
			{
				PlayerPrefs.SetInt (Exchange.MapName + "Canvas" + (canvasNumber + 1), 1);
			}
		} 
		else 
		{
		}
	}

	public void loadData()
	{
		string path = string.Empty;
		GameObject itemGO = null;
		normal = new List<tk2dSprite> ();
		for (int i = 1; i <= this.itemGO.Length;i++)
		{
			itemGO = this.itemGO[i-1];
			// Each child of an item must be named line1..lineN and hold "normal" and "draw"
			// children, or Find returns null and the next call throws.
			int count = itemGO.transform.childCount;
			listBeenColor.Add ("item"+i,0);
			for (int j = 1; j <= count; j++)
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					path = "file://" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item"+i+"/"+j+".png";
				} 
				else
				{
					path = "file:///" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item"+i+"/"+j+".png";
				} 
				Transform draw = itemGO.transform.Find ("line" + j);
				normal.Add (draw.Find ("normal").GetComponent<tk2dSprite> ());
				if (File.Exists (Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item"+i+"/"+j+".png"))
				{
					// Every line overwrites the item's flag, so the value left is the one set by
					// the item's last line.
					listBeenColor ["item" + i] = 1;
					WWW www = new WWW (path);
					// Spins until the WWW request completes, so loading happens within this frame.
					while (!www.isDone) {
					}
					if (www.error != null) {
						listBeenColor ["item" + i] = 0;
					} else {
						// Writes the loaded PNG into the texture that the "draw" sprite already
						// uses.
						www.LoadImageIntoTexture (draw.Find ("draw").GetComponent<SpriteRenderer> ().sprite.texture);
					}
				} 
				else 
				{
					listBeenColor ["item" + i] = 0;
				}
			}
		}checkAll (true);
	}

	/// <summary>
	/// Only responds once the scene is fully coloured.
	/// </summary>
	public void onButtonSnow(tk2dButton source)
	{
		if (isAllDone) 
		{
			// The fifth character of the button's name picks the counter; for example "snow2"
			// gives 2, and a name shorter than five characters throws. snowInt2 starts at -1, so
			// the first press gives +360.
			int intname = int.Parse (source.gameObject.name.Substring (4, 1));
			float toVar = 360.0f;
			if (intname == 1) 
			{
				snowInt1 = -snowInt1;
				toVar = (float)snowInt1 * toVar;
			} 
			else if (intname == 2) 
			{
				snowInt2 = -snowInt2;
				toVar = (float)snowInt2 * toVar;
			} 
			else if (intname == 3) 
			{
				snowInt3 = -snowInt3;
				toVar = (float)snowInt3 * toVar;
			} 
			else if (intname == 4) 
			{
				snowInt4 = -snowInt4;
				toVar = (float)snowInt4 * toVar;
			}
			// Kills the previous spin, then starts a relative full turn lasting 7 to 10 s that
			// loops forever.
			source.transform.DOKill ();
			source.transform.DORotate (new Vector3 (0, 0, toVar), Random.Range (7.0f, 10.0f), RotateMode.FastBeyond360).SetRelative().SetLoops (-1);
		}
	}

	/// <summary>
	/// Toggles between showing all normal sprites with SortingOrder raised by 2 and hiding them
	/// with it lowered by 2, so each pair of calls restores the order.
	/// </summary>
	void onNormalAll()
	{
		if (isNormalAll) 
		{
			isNormalAll = false;
			for (int i = 0; i <= normal.Count - 1; i++) 
			{
				normal [i].GetComponent<MeshRenderer> ().enabled = false;
				normal [i].SortingOrder -= 2;
			}
		} 
		else 
		{
			isNormalAll = true;
			for (int j = 0; j <= normal.Count - 1; j++) 
			{
				normal [j].GetComponent<MeshRenderer> ().enabled = true;
				normal [j].SortingOrder += 2;
			}
		}
	}

	void OnEnable()
	{}

	void OnDisable()
	{}
}
