/*
 * Drives a scene where items are coloured in: it loads each item's saved line drawings from
 * persistent storage into sprite textures and flags the item as done or not done. `Start` fills
 * two lookup tables from item keys to animated objects before `loadData` runs, because `loadData`
 * ends in `checkAll`, which reads them. `checkAll` starts or resumes the animations of every done
 * item; once all items are done it runs the `ultra` set of looping tweens and sprite animations
 * and sends "playWin", or "allColor" when loading, to the parent. `pauseAll` freezes everything
 * while one item is edited, and `Dispose` reports a score and unlocks the next canvas.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CanvasActions3 : MonoBehaviour {
	/// <summary>
	/// game object item
	/// </summary>
	private List<tk2dSprite> normal;
	/// <summary>
	/// `itemGO` is indexed by item number minus one; `action` and `actionAdd` are indexed by the
	/// values in `listAction` and `listActionAdd`; `ultra` uses indices 0-3 and 5-11, and 10 and 11
	/// are the two fish.
	/// </summary>
	public GameObject[] ultra, itemGO, action, actionAdd;
	/// <summary>
	/// `isAllDone` is set the first time every item is done, so later `checkAll` calls resume
	/// `ultra` instead of starting new tweens.
	/// </summary>
	private bool isAllDone, isNormalAll;

	/// <summary>
	/// name and isBeenColor 
	/// 0 not done,1 done
	/// </summary>
	private Dictionary<string, int> listBeenColor = new Dictionary<string, int> ();
	/// <summary>
	/// Item key to indices into `action`; item3 spins, while items 5 to 9 swing back and forth.
	/// </summary>
	private Dictionary<string, int[]> listAction = new Dictionary<string, int[]> ();
	/// <summary>
	/// Item key to indices into `actionAdd`; item6 and item8 also appear in `listAction`, so those
	/// items drive both kinds of object.
	/// </summary>
	private Dictionary<string, int[]> listActionAdd = new Dictionary<string, int[]> ();

	private void Start () {
		UIAlignment ();

		listAction.Add ("item3", new int[]{ 0 });

		listAction.Add ("item5", new int[]{ 1 });
		listAction.Add ("item6", new int[]{ 2 });

		listAction.Add ("item7", new int[]{ 3 });
		listAction.Add ("item8", new int[]{ 4 });
		listAction.Add ("item9", new int[]{ 5 });

		listActionAdd.Add ("item4", new int[]{ 0 });

		listActionAdd.Add ("item6", new int[]{ 1 });
		listActionAdd.Add ("item8", new int[]{ 2 });

		loadData ();
	}

	private void UIAlignment(){		
		// Moves the fish half as far as the scale factor: if `getOnly` returns 0.8, onlyEffect is
		// 1 - 0.2/2 = 0.9.
		float onlyEffect = 1 - (1 - UIadaptation.getOnly ()) / 2;
		if (UIadaptation.getXY ().x >= UIadaptation.getXY ().y) { // 横
			// Both x and y take the current x scale, so the result is uniform even if y differed
			// before.
			this.gameObject.transform.localScale = new Vector3 (this.gameObject.transform.localScale.x * UIadaptation.getOnly (), this.gameObject.transform.localScale.x * UIadaptation.getOnly (), 1);
			ultra [11].transform.localPosition = new Vector3 (ultra [11].transform.localPosition.x, ultra [11].transform.localPosition.y * onlyEffect, 0);
			ultra [10].transform.localPosition = new Vector3 (ultra [10].transform.localPosition.x, ultra [10].transform.localPosition.y * onlyEffect, 0);
		} else { 
			this.gameObject.transform.localScale = new Vector3 (this.gameObject.transform.localScale.x * UIadaptation.getOnly (), this.gameObject.transform.localScale.x * UIadaptation.getOnly (), 1);
			ultra [11].transform.localPosition = new Vector3 (ultra [11].transform.localPosition.x, ultra [11].transform.localPosition.y * onlyEffect, 0);
		}
	}
		
	private void Update () {
	}

	/// <summary>
	/// Changes no flag and only re-evaluates every item.
	/// </summary>
	public void noHaveColor(string itemName){
		checkAll ();
	}

	public void haveColor(string itemName){
		// The indexer adds a key that is not yet present, which would also raise the total that
		// `checkAll` compares against.
		listBeenColor [itemName] = 1;

		checkAll ();
	}

	/// <summary>
	/// `isLoad` is true only from `loadData`; on the first full completion it sends "allColor"
	/// instead of playing the win.
	/// </summary>
	public void checkAll(bool isLoad = false){
		int count = 0;
		foreach (var item in listBeenColor) {
			if (item.Value == 1) {
				count += 1;

				if (listAction.ContainsKey (item.Key)) {
					int[] beenIndex = listAction [item.Key];
					for (int i = 0; i <= beenIndex.Length - 1; i++) {
						// `IsTweening` also counts paused tweens, so an object paused by
						// `pauseAll` is resumed here instead of getting a second stacked tween.
						if (DOTween.IsTweening(action[beenIndex[i]].transform)) {
							action [beenIndex [i]].transform.DOPlay ();
							continue;
						}
						if (item.Key.Equals ("item3")) {							
							// Adds 360 degrees every 5 seconds and restarts, giving an endless
							// spin.
							action [beenIndex [i]].transform.DOLocalRotate (new Vector3 (0, 0, 360), 5, RotateMode.LocalAxisAdd).SetLoops (-1, LoopType.Restart);
							continue;
						}
						if(item.Key.Equals ("item5") || item.Key.Equals ("item6")){							
							// Swings to -10 degrees and back, with a random 1 to 2 second period
							// per object so they fall out of step.
							action [beenIndex [i]].transform.DORotate (new Vector3 (0, 0, -10), Random.Range (1f, 2f)).SetLoops (-1, LoopType.Yoyo);
							continue;
						}

						if(item.Key.Equals ("item7") || item.Key.Equals ("item8") || item.Key.Equals ("item9")){							
							action [beenIndex [i]].transform.DORotate (new Vector3 (0, 0, -5), Random.Range (1f, 2f)).SetLoops (-1, LoopType.Yoyo);
							continue;
						}					
					}
				}

				if (listActionAdd.ContainsKey (item.Key)) {
					int[] beenIndex = listActionAdd [item.Key];
					for (int i = 0; i <= beenIndex.Length - 1; i++) {
						// Runs on every call while the item is done, so each object restarts from
						// frame 1 each time, which undoes the hide or stop done by `pauseAll`.
						actionAdd [beenIndex [i]].SetActive (true);
						actionAdd [beenIndex [i]].GetComponent<tk2dSpriteAnimator> ().PlayFromFrame (1);						
					}
				}
			}
		}

		// Counts only done items, so this holds when every entry in `listBeenColor` is 1.
		if (count == listBeenColor.Count) {
			if (isAllDone) {
				resumeUltra ();
			} else {
				playUltra ();
				if (!isLoad) {
					playWin ();
				} else {
					transform.parent.SendMessage ("allColor");
				}
			}
			isAllDone = true;
		}
	}

	public void pauseAll(string itemName){
		int count = 0;
		// Takes the digits after the 4-character "item" prefix: "item12" gives 12, which selects
		// itemGO[11]; item3 is not turned back to zero.
		int itemNum = int.Parse(itemName.Substring (4, itemName.Length - 4));
		if (itemNum != 3) {
			itemGO [itemNum - 1].transform.DORotate (Vector3.zero,0.9f);
		}
		foreach (var item in listBeenColor) {
			if (item.Value == 1) {
				count += 1;

				if (listAction.ContainsKey (item.Key)) {
					int[] beenIndex = listAction [item.Key];
					for (int i = 0; i <= beenIndex.Length - 1; i++) {
						// The item being edited has its tweens killed and eases back to zero
						// rotation in 0.9 s; other items are only paused, so `checkAll` can resume
						// them with `DOPlay`.
						if (itemName.Equals (item.Key)) {
							action [beenIndex [i]].transform.DOKill (false);

							if (item.Key.Equals ("item3")) {	
								action [beenIndex [i]].transform.DORotate (Vector3.zero,0.9f);
							} else {
								action [beenIndex [i]].transform.DORotate(Vector3.zero,0.9f);
							}

						} else { 
							action [beenIndex [i]].transform.DOPause ();
						}							
					}
				}

				if (listActionAdd.ContainsKey (item.Key)) {
					int[] beenIndex = listActionAdd [item.Key];
					// The edited item's extra objects are hidden and the others only stopped;
					// `checkAll` later reactivates both and replays them from frame 1.
					if (item.Key.Equals (itemName)) {
						for (int i = 0; i <= beenIndex.Length - 1; i++) {
							actionAdd [beenIndex [i]].SetActive (false);						
						}
					} else {
						for (int i = 0; i <= beenIndex.Length - 1; i++) {
							actionAdd [beenIndex [i]].GetComponent<tk2dSpriteAnimator> ().Stop ();						
						}
					}
				}
			}
		}
		// `ultra` runs only once everything is done, so it is paused only in that case.
		if (count == listBeenColor.Count) {
			pauseUltra ();
		}
	}

	public void pauseUltra(){
		ultra [0].GetComponent<tk2dSpriteAnimator> ().Pause ();
		// Covers indices 1 to 9 except 4; only 3 and 5 also carry sprite animators.
		for (int i = 1; i <= 9; i++) {
			if (i == 4){
				continue;
			}
			ultra [i].transform.DOPause ();
			if (i == 3 || i == 5) {
				ultra [i].transform.GetComponent<tk2dSpriteAnimator> ().Pause ();
			}
		}
		ultra[10].transform.DOPause();
		ultra[10].GetComponent<tk2dSpriteAnimator>().Pause();
		ultra[11].transform.DOPause();
		ultra[11].GetComponent<tk2dSpriteAnimator>().Pause();
	}

	public void playUltra(){
		ultra [0].SetActive (true);
		ultra [0].GetComponent<tk2dSpriteAnimator> ().Play ();
		// Relative, linear yoyo loops: ultra[2] drifts 0.8 right and back and ultra[1] 0.8 left,
		// each over a random 6 to 8 seconds.
		ultra [2].transform.DOLocalMoveX (0.8f, Random.Range (6f, 8f)).SetRelative (true).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.Linear);
		ultra [1].transform.DOLocalMoveX (-0.8f, Random.Range (6f, 8f)).SetRelative (true).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.Linear);
		ultra [3].transform.DOLocalMoveY (0.5f, Random.Range (5f, 8f)).SetRelative (true).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.Linear);
		ultra [3].transform.GetComponent<tk2dSpriteAnimator> ().Play ();
		ultra [5].transform.DOLocalMoveY (-0.5f, Random.Range (5f, 8f)).SetRelative (true).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.Linear);
		ultra [5].transform.GetComponent<tk2dSpriteAnimator> ().PlayFromFrame (20);
		// First tilts to +2 degrees, then loops yoyo between +2 and -2.
		ultra [6].transform.DORotate (new Vector3 (0, 0, 2), 1.5f).SetEase (Ease.Linear).OnComplete (() => {
			ultra [6].transform.DORotate (new Vector3 (0, 0, -2), 1.5f).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.Linear);
		});
		ultra [7].transform.DOLocalMoveX (-3, Random.Range (1f, 2f)).SetRelative (true).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.Linear);
		ultra [8].transform.DOLocalMoveX (3, Random.Range (1f, 2f)).SetRelative (true).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.Linear);
		ultra [9].transform.DOLocalMoveX (-5, Random.Range (2.5f, 3.5f)).SetRelative (true).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.Linear);

		ultra [10].SetActive (true);
		ultra [11].SetActive (true);
		// Starts the two fish patrols; "role5" drives ultra[11] and "role4" drives ultra[10].
		moveRight ("role5");

		moveLeft ("role4");
	}

	public void playWin(){
		transform.parent.SendMessage ("playWin");
	}

	public void resumeUltra(){
		ultra [0].GetComponent<tk2dSpriteAnimator> ().Resume ();
		for (int i = 1; i <= 9; i++) {
			if (i == 4){
				continue;
			}
			ultra [i].transform.DOPlay ();
			if (i == 3 || i == 5) {
				ultra [i].transform.GetComponent<tk2dSpriteAnimator> ().Resume ();
			}
		}
		// During a touch animation the movement tween stays paused, because the completion
		// callback set in `onFish1` resumes it.
		if (ultra [10].GetComponent<tk2dSpriteAnimator> ().IsPlaying ("fish1Touch")) {
			ultra [10].GetComponent<tk2dSpriteAnimator> ().Resume();
		} else {
			ultra [10].transform.DOPlay();
			ultra [10].GetComponent<tk2dSpriteAnimator> ().Resume ();
		}

		if (ultra [11].GetComponent<tk2dSpriteAnimator> ().IsPlaying ("fish2Touch")) {
			ultra [11].GetComponent<tk2dSpriteAnimator> ().Resume();
		} else {
			ultra [11].transform.DOPlay();
			ultra [11].GetComponent<tk2dSpriteAnimator> ().Resume ();
		}
	}

	public void Dispose(){
		int sum = 0;
		// Averages the saved value of each item, counting a missing key as 60: saved values 80,
		// none and 70 give 210 / 3 = 70.
		for (int i = 1; i <= itemGO.Length; i++) {
			sum += PlayerPrefs.GetInt ("ck_" + Exchange.CanvasName + "_item" + i,60);
		}
		float average = (float)sum / (float)itemGO.Length;
		int score = Mathf.RoundToInt (average);
		UnityControl.StatisticsTime ("score_scene", Exchange.CanvasName,score);

		// After this the component is no longer usable, so it must be the last call.
		action = null;
		itemGO = null;
		ultra = null;
		normal.Clear ();
		normal = null;
		listAction.Clear ();
		listAction = null;
		listBeenColor.Clear ();
		listBeenColor = null;

		if (isAllDone) {			
			// "Canvas3" becomes "3"; if 3 <= maxCanvasMap - 1, the key for canvas 4 is set to 1.
			string sceneNow = Exchange.CanvasName.Replace ("Canvas", string.Empty);			
			int canvasNumber = int.Parse(sceneNow);
			UnityControl.Statistics ("finish_scene",  "scene" + canvasNumber);
			if (canvasNumber <= Exchange.maxCanvasMap - 1) {				
				PlayerPrefs.SetInt (Exchange.MapName + "Canvas" + (canvasNumber + 1).ToString (), 1);
			}			
		} else {
			
		}
	}

	public void loadData(){
		string url = string.Empty;
		GameObject itemLink = null;
		normal = new List<tk2dSprite> ();
		for (int i = 1; i <= itemGO.Length; i++) {
			itemLink = itemGO [i - 1];			

			// Children must be named line1 to lineN, matching the file numbers, or `Find` returns
			// null and the next line throws.
			int child = itemLink.transform.childCount;
			listBeenColor.Add ("item" + i.ToString (), 0);
			for (int j = 1; j <= child; j++) {
				if (Application.platform == RuntimePlatform.Android) {
					url = "file://" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i.ToString () + "/" + j.ToString () + ".png";
				} else {
					url = "file:///" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i.ToString () + "/" + j.ToString () + ".png";
				}

				Transform childLink = itemLink.transform.Find ("line" + j.ToString ());
				normal.Add(childLink.Find ("normal").GetComponent<tk2dSprite> ());
				
				// Each line overwrites the item's flag, so after the loop the flag reflects the
				// result for the last line checked.
				if (File.Exists (Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i.ToString () + "/" + j.ToString () + ".png")) {
					listBeenColor ["item" + i.ToString ()] = 1;					
					WWW www = new WWW (url);
					// Spins on the main thread until the local file has been read.
					while(!www.isDone){						
					}
					if (www.error != null) {
						listBeenColor ["item" + i.ToString ()] = 0;
					} else {						
						// Decodes the PNG into the texture that the "draw" sprite renders from.
						www.LoadImageIntoTexture (childLink.Find ("draw").GetComponent<SpriteRenderer> ().sprite.texture);						
					}
				} else { 
					listBeenColor ["item" + i.ToString ()] = 0;					
				}
			}
		}
		checkAll (true);
	}

	/// <summary>
	/// Each call flips visibility and moves every normal sprite's sorting order by 2, up when shown
	/// and back down when hidden.
	/// </summary>
	private void onNormalAll(){
		if (isNormalAll) {
			isNormalAll = false;
			for (int i = 0; i <= normal.Count - 1; i++) {
				normal [i].GetComponent<MeshRenderer> ().enabled = false;
				normal [i].SortingOrder -= 2;
			}
		} else {
			isNormalAll = true;
			for (int i = 0; i <= normal.Count - 1; i++) {
				normal [i].GetComponent<MeshRenderer> ().enabled = true;
				normal [i].SortingOrder += 2;
			}
		}		
	}

	/// <summary>
	/// Disables the button so a tap cannot retrigger it mid-animation, then pauses the patrol; the
	/// completion callback restores the button, idle animation and tween, then clears itself so it
	/// runs once.
	/// </summary>
	private void onFish1(){
		ultra [10].GetComponent<tk2dButton> ().enabled = false;
		ultra [10].transform.DOPause ();
		ultra [10].GetComponent<tk2dSpriteAnimator> ().Play("fish1Touch");
		ultra [10].GetComponent<tk2dSpriteAnimator> ().AnimationCompleted = (a, c) => {
			ultra [10].GetComponent<tk2dButton> ().enabled = true;
			ultra [10].GetComponent<tk2dSpriteAnimator> ().Play("fish1Normal");
			ultra [10].transform.DOPlay ();
			ultra [10].GetComponent<tk2dSpriteAnimator> ().AnimationCompleted = null;
		};
	}

	private void onFish2(){
		ultra [11].GetComponent<tk2dButton> ().enabled = false;
		ultra [11].transform.DOPause ();
		ultra [11].GetComponent<tk2dSpriteAnimator> ().Play("fish2Touch");
		ultra [11].GetComponent<tk2dSpriteAnimator>().AnimationCompleted = (a, c) => {
			ultra [11].GetComponent<tk2dButton> ().enabled = true;
			ultra [11].GetComponent<tk2dSpriteAnimator> ().Play("fish2Normal");
			ultra [11].transform.DOPlay ();
			ultra [11].GetComponent<tk2dSpriteAnimator> ().AnimationCompleted = null;
		};
	}

	private void OnDestroy(){
	}		

	/// <summary>
	/// `moveLeft` and `moveRight` call each other forever: ultra[10] moves 1.7 units in 2 s and
	/// ultra[11] moves 1.5 in 3 s, and each turn flips the sprite's x scale to face the new
	/// direction.
	/// </summary>
	private void moveLeft(string str){
		if (str.Equals ("role4")) {
			ultra [10].transform.DOLocalMoveX (-1.7f, 2).SetRelative().OnComplete(()=>{
				ultra [10].GetComponent<tk2dSprite> ().scale = new Vector3(-1, 1, 1);
				moveRight("role4");
			});
		} else {
			ultra [11].transform.DOLocalMoveX (-1.5f, 3).SetRelative().OnComplete(()=>{
				ultra [11].GetComponent<tk2dSprite> ().scale = new Vector3(1, 1, 1);
				moveRight("role5");
			});
		}
	}

	private void moveRight(string str){
		if (str.Equals ("role4")) {
			ultra [10].transform.DOLocalMoveX (1.7f, 2).SetRelative().OnComplete(()=>{
				ultra [10].GetComponent<tk2dSprite> ().scale = new Vector3(1, 1, 1);
				moveLeft("role4");
			});
		} else {
			ultra [11].transform.DOLocalMoveX (1.5f, 3).SetRelative().OnComplete(()=>{
				ultra [11].GetComponent<tk2dSprite> ().scale = new Vector3(-1, 1, 1);
				moveLeft("role5");
			});
		}
	}
}
