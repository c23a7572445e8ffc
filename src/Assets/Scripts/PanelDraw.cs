/*
 * Runs one coloring scene: the player taps a picture item to zoom it in, drags to paint its line
 * parts or the background with a soft round brush, drags stickers out of a button, and returns to
 * the overview, where the painted textures are saved as PNGs and a score is stored. Update reads
 * the mouse every frame and uses the isPaint, isWin, isScale and isNormal flags to choose between
 * painting through setColorHand or setColorHandBG, dragging a movable item, and dragging a
 * sticker. moveToScale builds one ItemData per line part when its zoom tween ends, and
 * moveToNormal saves, disposes and clears that list when the reverse tween ends, so isPaint is
 * true only between those two callbacks. Ad panels set ADControl.IsShow, which suspends all input
 * until their callbacks clear it. LoadGameBytes and LoadGameAsset rebuild a canvas from an
 * XOR-coded asset bundle and reapply the saved PNGs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class PanelDraw : MonoBehaviour {
	public GameObject panelExitInstantiate;
	public GameObject tinyInstantiate;
	public GameObject scoreInstantiate;
	public GameObject colorInstantiate;
	private List<GameObject> item; //装载所有部件
	private List<int> beenColorList; //当前部件是否上色状态
	/// <summary>
	/// True while a brush stroke is active on a part or on the background.
	/// </summary>
	private bool isHand;
	private bool isEraser; //enable 橡皮擦
	private bool isNormal; //enable 展开按钮
	private bool isScroll; //滚动
	public Color currentColor; //当前颜色
	public GameObject bg;
	public GameObject bgPaint;
	public GameObject buttonEraser;
	public GameObject buttonNormal;
	public GameObject buttonNormalAll;
	public GameObject buttonBack;
	public GameObject buttonDone;
	public GameObject panel_down;
	private float saveButtonEraser;
	private GameObject win;
	private bool isWin;
	private GameObject panel_action;
	/// <summary>
	/// Set when any part pixel changes during the current zoom; it decides saving, scoring and what
	/// the back action does.
	/// </summary>
	private bool isHaveColor;
	private Vector2 touchPoint=Vector2.zero;
	private Vector2 touchPointSave=Vector2.zero;
	/// <summary>
	/// Previous brush point in texture pixels; Vector2.zero means no previous point, so the next
	/// frame only records a point and does not draw a segment.
	/// </summary>
	private Vector2 touchStart=Vector2.zero;
	private Vector2 touchEnd=Vector2.zero;
	/// <summary>
	/// Check-texture color under the touch when the stroke started; setColorHand paints only pixels
	/// with exactly this check color, which keeps a stroke inside one region.
	/// </summary>
	public Color currentCheckColor;
	/// <summary>
	/// Index into itemDataList of the part being painted, or -1 when the stroke paints the
	/// background.
	/// </summary>
	public int currentCheckIndex;
	public int currentItemNum;
	public long currentPaintNum;
	public Color debugColor;
	private Vector3 mouseSave=Vector3.zero;
	/// <summary>
	/// True from the end of the zoom-in tween to the end of the zoom-out tween; brush input works
	/// only then.
	/// </summary>
	private bool isPaint;
	/// <summary>
	/// True while a zoom tween runs; Update then ignores painting presses.
	/// </summary>
	public bool isScale;
	/// <summary>
	/// Position and rotation of the zoomed item before zooming; moveToNormal tweens back to these
	/// values.
	/// </summary>
	private Vector3 currentItemPos;
	private Vector3 currentItemRotation;
	/// <summary>
	/// World position of the zoomed item raised by 0.1, added to each part's p3 anchor when touches
	/// are converted to pixels.
	/// </summary>
	private Vector2 v2CurrentItemPosMove = Vector2.zero;
	private Transform currentItem;
	/// <summary>
	/// One ItemData per line part of the zoomed item, in line1..lineN order; filled when zoom-in
	/// completes, then disposed and cleared when zoom-out completes.
	/// </summary>
	private List<ItemData> itemDataList = new List<ItemData>();
	/// <summary>
	/// Home positions of buttonBack and buttonNormalAll, captured in Start after anchoring; later
	/// tweens return the buttons here.
	/// </summary>
	private Vector3 buttonLeft;
	private Vector3 buttonLeft2;
	/// <summary>
	/// Original sorting layer of each line part, saved in moveToScale and restored by index in
	/// moveToNormal.
	/// </summary>
	private List<string> sortingLayerNameList = new List<string>();
	/// <summary>
	/// Optional zoom scale per item, indexed by item number minus one; an entry of 0 means the
	/// scale is computed from the sprite size.
	/// </summary>
	public float[] itemScale;
	private float colorPercent = 0.001f;
	private Vector3 inputMouse;
	private GameObject moveItem;
	private bool isMove;
	private Vector3 moveV3=Vector3.zero;
	private Vector3 moveCha=Vector3.zero;
	/// <summary>
	/// moveWidth holds (minX, maxX) and moveHeight holds (maxY, minY) of a dragged item, copied
	/// from its ItemMove.
	/// </summary>
	private Vector2 moveWidth=Vector2.zero;
	private Vector2 moveHeight=Vector2.zero;
	/// <summary>
	/// Set by playWin or allColor; only after that can items with an ItemMove component be dragged.
	/// </summary>
	private bool isCanMove;
	/// <summary>
	/// Copy of the background's original pixels; the eraser blends toward it, and it resets the
	/// background when paint mode ends.
	/// </summary>
	private Color[] pixelsBG;
	private Texture2D bgT2d;
	/// <summary>
	/// World position of the background's p3 child, the pixel origin for background strokes.
	/// </summary>
	private Vector2 bgP3;
	/// <summary>
	/// Latest score from 60 to 100, stored in PlayerPrefs and passed to the score panel.
	/// </summary>
	private int currentPoint;
	private float scenePoint;
	private int maxTinyNum = 50; //tiny数量
	private List<GameObject> tinyList = new List<GameObject>();//tiny贴图
	private GameObject tinyItem; //当前tiny物品
	private bool isMoveTinyItem;//当前是否选中Tiny;

	public GameObject panelPayInstantiate;
	public GameObject panelVideoInstantiate;
	public GameObject buttonMore;
	/// <summary>
	/// Lets the back button open the video panel by itself at most once per scene.
	/// </summary>
	private bool isAutoShowVideo;

	void Start () {
		bgT2d = bgPaint.GetComponent<SpriteRenderer> ().sprite.texture;
		// The background pixels are copied before any painting, so pixelsBG holds the unpainted
		// image.
		pixelsBG = bgT2d.GetPixels ();
		bgPaint.transform.localScale = new Vector3(1.1f,1.1f,1);

		bg.transform.GetComponent<tk2dSprite> ().scale = new Vector3(1.1f,1.1f,1);
		buttonEraser.transform.GetComponent<tk2dSprite> ().scale = new Vector3(0.7f,0.7f,1);
		buttonNormal.transform.GetComponent<tk2dSprite> ().scale = new Vector3(0.7f,0.7f,1);
		buttonNormalAll.transform.GetComponent<tk2dSprite> ().scale = new Vector3(0.7f,0.7f,1);
		buttonNormalAll.GetComponent<tk2dSprite> ().SetSprite ("ck_button_di2");
		buttonDone.transform.GetComponent<tk2dSprite> ().scale = new Vector3(0.8f,0.8f,1);
		buttonBack.transform.GetComponent<tk2dSprite> ().scale = new Vector3(0.7f,0.7f,1);

		buttonBack.GetComponent<tk2dSprite> ().color = new Color(1f,1f,1f,0.627451f);
		buttonEraser.transform.localScale = Vector3.one;
		buttonEraser.transform.GetComponent<tk2dSprite> ().scale = new Vector3(0.97999997f,0.959f,1);
		buttonEraser.GetComponent<tk2dSprite> ().color = new Color(1f,1f,1f,0.627451f);
		buttonNormalAll.GetComponent<tk2dSprite> ().color = new Color(1f,1f,1f,0.627451f);

		if (Exchange.bgSound == 1) {
			AudioManagerScript.getInstance ().playBG (false);
			// The canvas number is the text after the first six characters, for example "Canvas12"
			// gives 12; int.Parse throws if that text is not a number.
			AudioManagerScript.getInstance().playCanvas (int.Parse(Exchange.CanvasName.Substring (6, Exchange.CanvasName.Length - 6)));
		}
		if (Exchange.effectSound == 1) {
			AudioManagerScript.getInstance ().playInGaming (true);
		}
		setCurrentGO ();
		Messenger.AddListener<Color>("color",onChangeColor);
		Messenger.AddListener("onChuoCallBack",onChuoCallBack);
		loadItem ();
		UIAlignment ();
		GameObject.FindGameObjectWithTag ("Android").SendMessage ("UTAshowTableScreen", TableScreenEnum.PLAY_ALL_FROM_MAP);
		// Each anchor is forced to its pixel offset once and then disabled, so tweens can move the
		// button's localPosition without the anchor pulling it back.
		buttonNormalAll.GetComponent<tk2dCameraAnchor>().AnchorOffsetPixels = new Vector2(190,-70);
		buttonNormalAll.GetComponent<tk2dCameraAnchor>().ForceUpdateTransform();
		buttonNormalAll.GetComponent<tk2dCameraAnchor>().enabled = false;
		buttonBack.GetComponent<tk2dCameraAnchor>().ForceUpdateTransform();
		buttonBack.GetComponent<tk2dCameraAnchor>().enabled = false;
		// The home spots are read before the buttons are moved off screen; moveToScale tweens the
		// buttons back to them.
		buttonLeft = buttonBack.transform.localPosition;
		buttonLeft2 = buttonNormalAll.transform.localPosition;
		// buttonNormalAll waits 1.5 units left of the back button's spot until an item is zoomed.
		buttonNormalAll.transform.localPosition = buttonLeft - new Vector3(3f/2,0,0);
		buttonDone.GetComponent<tk2dCameraAnchor> ().AnchorOffsetPixels = new Vector2 (-80,-80);
		buttonDone.GetComponent<tk2dCameraAnchor>().ForceUpdateTransform();
		buttonDone.GetComponent<tk2dCameraAnchor>().enabled = false;
		// buttonDone and buttonEraser mirror the back button's x and wait 1.5 units further right
		// until paint mode.
		buttonDone.transform.localPosition = new Vector3(-buttonLeft.x,buttonLeft.y,buttonLeft.z) + new Vector3(3f/2,0,0);
		// With int bounds, Random.Range excludes the upper bound, so this picks a sprite from
		// tiny1 to tiny50.
		buttonDone.GetComponent<tk2dSprite>().SetSprite("tiny" + UnityEngine.Random.Range(1, maxTinyNum+1));
		buttonEraser.GetComponent<tk2dCameraAnchor> ().AnchorOffsetPixels = new Vector2 (-200,-80);
		buttonEraser.GetComponent<tk2dCameraAnchor>().ForceUpdateTransform();
		buttonEraser.GetComponent<tk2dCameraAnchor>().enabled = false;
		buttonEraser.transform.localPosition = new Vector3(-buttonLeft.x,buttonLeft.y,buttonLeft.z) + new Vector3(3f/2,0,0);

		// Enables rest panels, shows the top banner and routes rest-panel requests to
		// onPanelRestShow.
		ADControl.getInstance ().IsCanShowRest = true;
		ADControl.getInstance ().showBanner(ADALIGN.TOP);
		ADControl.getInstance ().PanelRestShowCallBack += onPanelRestShow;

		buttonMore.SetActive (ADControl.getInstance ().IsShowVideo);
		// Swings the more button endlessly to -62 degrees and back.
		buttonMore.transform.DOLocalRotate (new Vector3 (0, 0, -62), 0.5f).SetLoops (-1, LoopType.Yoyo);
	}
		
	/// <summary>
	/// Handles a rest-panel request from ADControl: hides the banner and sets IsShow, which stops
	/// Update input, then opens the exit panel for "xiuxi" or a pay panel otherwise. Each panel
	/// callback clears IsShow, and only "quit" or "close" restores the banner and rest flag and
	/// destroys the panel.
	/// </summary>
	void onPanelRestShow(string type,string str) {
		ADControl.getInstance ().hideBanner (true);
		ADControl.getInstance ().IsCanShowRest = false;
		ADControl.getInstance ().IsShow = true;
		if (type.Equals ("xiuxi")) {
			GameObject panelExit = Instantiate (panelExitInstantiate);
			panelExit.GetComponent<PanelExit> ().initDelegate ("xiuxi", (string paras, string paras2) => {
				ADControl.getInstance ().IsShow = false;
				if (paras.Equals ("quit")) {
					ADControl.getInstance ().showBanner (ADALIGN.TOP);
					ADControl.getInstance ().IsCanShowRest = true;
					Destroy (panelExit);
				}
			});
		} else {
			GameObject panelPay = Instantiate (panelPayInstantiate);
			panelPay.GetComponent<PanelPay> ().initDelegate (str, string.Empty, (string paras, string paras2) => {
				ADControl.getInstance ().IsShow = false;
				if (paras.Equals ("close")) {
					// The banner comes back only when the pay panel was opened with "backFromAD".
					if (str.Equals ("backFromAD")) {
						ADControl.getInstance ().showBanner (ADALIGN.TOP);
					}
					ADControl.getInstance ().IsCanShowRest = true;
					Destroy (panelPay);
				}
			});
		}
	}

	/// <summary>
	/// Fits this panel to the screen. Both branches slide the eraser and normal buttons 1.5 units
	/// right and save the eraser's x, then scale this object, and for some canvases shift it, by
	/// canvas name. bol lies halfway between UIadaptation.getOnly() and 1, so a getOnly of 0.8
	/// gives 0.9.
	/// </summary>
	void UIAlignment() {
		// This branch runs when getXY().x is at least getXY().y.
		if (UIadaptation.getXY ().x >= UIadaptation.getXY ().y) {
			buttonEraser.GetComponent<tk2dCameraAnchor>().enabled = false;
			saveButtonEraser = buttonEraser.transform.localPosition.x;
			buttonEraser.transform.localPosition += new Vector3(3f/2,0,0);
			buttonNormal.GetComponent<tk2dCameraAnchor>().enabled = false;
			buttonNormal.transform.localPosition += new Vector3(3f/2,0,0);
			float bol = 1f - (1f - UIadaptation.getOnly())*0.5f;
			if(Exchange.CanvasName.Equals("Canvas3")) {
				// Canvas3 is lowered by 3.84*(1-bol), for example 0.384 units when bol is 0.9.
				gameObject.transform.localPosition = new Vector3(0f,-3.84f*(1-bol),0f);
				// Both axes are computed from the current x scale, so the result is uniform.
				gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x*UIadaptation.getOnly(),gameObject.transform.localScale.x*UIadaptation.getOnly(),1);
			}else if(Exchange.CanvasName.Equals("Canvas4") || Exchange.CanvasName.Equals("Canvas1") || Exchange.CanvasName.Equals("Canvas13")) {
				gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x*UIadaptation.getOnly(),gameObject.transform.localScale.x*UIadaptation.getOnly(),1);
			}else if(Exchange.CanvasName.Equals("Canvas6")) {
				gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x*bol,gameObject.transform.localScale.x*bol,1);
			}else if(Exchange.CanvasName.Equals("Canvas7")) {
				gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x*bol,gameObject.transform.localScale.x*bol,1);
			}else if(Exchange.CanvasName.Equals("Canvas15")) {
					
			}else if(Exchange.CanvasName.Equals("Canvas21")) {
				// Canvas21 keeps its x scale and scales y by bol.
				gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x*1,gameObject.transform.localScale.x*bol,1);
			}else {
				gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x*UIadaptation.getOnly(),gameObject.transform.localScale.x*UIadaptation.getOnly(),1);
			}
		} else {
			buttonEraser.GetComponent<tk2dCameraAnchor> ().enabled = false;
			saveButtonEraser = buttonEraser.transform.localPosition.x;
			buttonEraser.transform.localPosition += new Vector3(3f / 2, 0, 0);
			buttonNormal.GetComponent<tk2dCameraAnchor> ().enabled = false;
			buttonNormal.transform.localPosition += new Vector3(3f / 2, 0, 0);
			float bol = 1f - (1f - UIadaptation.getOnly ()) * 0.5f;
			if (Exchange.CanvasName.Equals ("Canvas3")) {
				gameObject.transform.localPosition = new Vector3 (0f, -3.84f * (1 - bol), 0f);
				gameObject.transform.localScale = new Vector3 (gameObject.transform.localScale.x * bol, gameObject.transform.localScale.x * bol, 1);
			} else if (Exchange.CanvasName.Equals("Canvas4")) {
				gameObject.transform.localPosition = new Vector3 (0f, -3.84f * (1 - bol), 0f);
				gameObject.transform.localScale = new Vector3 (gameObject.transform.localScale.x * UIadaptation.getOnly (), gameObject.transform.localScale.x * UIadaptation.getOnly (), 1);
			} else if (Exchange.CanvasName.Equals ("Canvas9") || Exchange.CanvasName.Equals ("Canvas12") || Exchange.CanvasName.Equals("Canvas5")) {
				gameObject.transform.localScale = new Vector3 (gameObject.transform.localScale.x * UIadaptation.getOnly (), gameObject.transform.localScale.x * UIadaptation.getOnly (), 1);
			} else if (Exchange.CanvasName.Equals ("Canvas13")) {

			} else {
				// Any canvas not listed is scaled uniformly by bol in this branch.
				gameObject.transform.localScale = new Vector3 (gameObject.transform.localScale.x * bol, gameObject.transform.localScale.x * bol, 1);
			}
		}
	}
	
	/// <summary>
	/// Per-frame input handling, skipped while an ad or dialog has IsShow set or while normal view
	/// is on. A press picks a target (part, background, sticker, draggable item or tap candidate),
	/// a release ends strokes and scores progress, and the rest of the frame continues a stroke or
	/// a drag.
	/// </summary>
	void Update () {
		if(!ADControl.getInstance().IsShow && !isNormal) {
			if (Input.GetMouseButtonDown (0)) {
				// Each press clears the drag state and stores the screen position, so the release
				// can tell a tap (same position) from a drag.
				isMove = false;
				moveItem = null;
				isMoveTinyItem = false;
				tinyItem = null;
				inputMouse = Input.mousePosition;
				touchPoint = (Vector2)Camera.main.ScreenToWorldPoint (Input.mousePosition);
				if(isPaint){
					if (!isScale) {
						Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
						// Touch-to-pixel mapping: the world offset from the part's p3 anchor,
						// times 100, divided by the part's SCALE and this object's x scale. For
						// example, 0.5 units with SCALE 2 and scale 1 gives pixel 25.
						v2CurrentItemPosMove = currentItem.position + new Vector3(0f,0.1f,0f);
						// Parts are tested in itemDataList order and the first opaque check pixel
						// under the touch wins; transparent pixels let the touch fall through to
						// later parts.
						for(int i=0;i<=itemDataList.Count-1;i++){
							touchStart = touchPoint-(itemDataList[i].P3+v2CurrentItemPosMove);
							touchStart *= 100;
							long _i = Mathf.RoundToInt (touchStart.y / itemDataList [i].SCALE / transform.localScale.x);
							long _j = Mathf.RoundToInt (touchStart.x / itemDataList [i].SCALE / transform.localScale.x);
							if(_i>=0 && _i<itemDataList[i].CheckHeight && _j>=0 && _j<itemDataList[i].CheckWidth) {
								Color c = itemDataList[i].Check [_i*itemDataList[i].CheckWidth + _j];
								if(c.a.Equals(0f))
									continue;
								currentCheckColor = c;
								currentCheckIndex = i;
								isHand = true;
								touchStart = Vector2.zero;
								break;
							}
						}
						// When no part was hit, a raycast decides: anything other than the named
						// buttons and stickers starts a background stroke (index -1), and
						// buttonDone or a placed sticker becomes the drag candidate.
						if(!isHand) {
							RaycastHit hit;
							if (Physics.Raycast(ray,out hit)) {
								if(!hit.collider.gameObject.name.Equals(("back")) && !hit.collider.gameObject.name.Equals("buttonNormalAll") && !hit.collider.gameObject.name.Equals("panel_downPen") && !hit.collider.gameObject.name.Equals("buttonDone") && !hit.collider.gameObject.name.Equals("tiny(Clone)") && !hit.collider.gameObject.name.Equals("buttonEraser")) {
									currentCheckIndex = -1;
									isHand = true;
									touchStart = Vector2.zero;
								}else if(hit.collider.gameObject.name.Equals("buttonDone")){
									tinyItem = hit.collider.gameObject;
								}else if(hit.collider.gameObject.name.Equals("tiny(Clone)")){
									tinyItem = hit.collider.gameObject;
								}else {
									tinyItem = null;
								}
							}else {
								tinyItem = null;
							}
						}else {
							// Even over a part, a sticker under the ray takes priority and cancels
							// the stroke.
							RaycastHit hit;
							if (Physics.Raycast(ray,out hit)) {
								if(hit.collider.gameObject.name.Equals("tiny(Clone)")){
									isHand = false;
									tinyItem = hit.collider.gameObject;
								}else {
									tinyItem = null;
								}
							}else {
								tinyItem = null;
							}
						}
					}
				}else if(isWin){
					isWin = false;
					Destroy(win);
					moveItem = null;
					tinyItem = null;
				}else{
					// Otherwise, pressing an item whose parent has ItemMove makes that parent the
					// drag candidate, but only once isCanMove is set.
					Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
					RaycastHit hit;
					if (Physics.Raycast(ray,out hit)) {
						if (hit.collider.gameObject.tag.Equals ("item")) {
							if(isCanMove && hit.collider.gameObject.transform.parent.gameObject.GetComponent<ItemMove>()!=null) {
								moveItem = hit.collider.gameObject.transform.parent.gameObject;
								moveWidth = moveItem.GetComponent<ItemMove>().width;
								moveHeight = moveItem.GetComponent<ItemMove>().height;
							}else {
								moveItem = null;
							}
						}else {
							moveItem = null;
						}
					}else {
						moveItem = null;
					}
				}
			}
			if (Input.GetMouseButtonUp (0)) {
				isMove = false;
				isMoveTinyItem = false;
				moveItem = null;
				if(isPaint) {
					touchStart = Vector2.zero;
					isHand = false;
					AudioManagerScript.getInstance().playPaint (false);
					isScroll = false;
					double saveP=0;
					// Progress is the average of Current/Max over all parts, mapped to 60..100,
					// rounded and capped at 100. For example, parts at 0.5 and 1.0 average 0.75,
					// giving 0.75*40+60 = 90.
					for(int i=1;i<=itemDataList.Count;i++) {
						double temp = (double)itemDataList[i-1].Current / (double)itemDataList[i-1].Max;
						saveP += temp;
					}
					float p = (float)saveP / itemDataList.Count * 40 + 60;
					int ip=(int)Mathf.Round(p);
					currentPoint = ip > 100 ? 100 : ip;
					if(tinyItem != null) {
						// A sticker released within 0.5 units of buttonDone is deleted; buttonDone
						// itself is never in tinyList, so it stays.
						if(Vector2.Distance(tinyItem.transform.position,buttonDone.transform.position) <= 0.5f) {
							if(tinyList.Contains(tinyItem)) {
								tinyList.Remove(tinyItem);
								Destroy(tinyItem);
							}
						}else {
							AudioManagerScript.getInstance().playTiny();
						}
					}
					tinyItem = null;
				} else if(inputMouse.Equals(Input.mousePosition)) {
					if(isWin){
						isWin = false;
						Destroy(win);
					}else{
						Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
						RaycastHit hit;
						if (Physics.Raycast(ray,out hit)) {
							if (hit.collider.gameObject.tag.Equals ("item")) {
								touchStart = Vector2.zero;
								moveToScale(hit.collider.gameObject);
							}
						}
					}
				}else{
					touchStart = Vector2.zero;
					isHand = false;
				}
			}
			// The current touch is converted as at press time, and the segment from the previous
			// point is painted; the first frame only stores the point and starts the paint sound.
			if (isHand) {
				touchPoint = (Vector2)Camera.main.ScreenToWorldPoint (Input.mousePosition);
				if(currentCheckIndex != -1) {
					touchEnd = touchPoint-(itemDataList[currentCheckIndex].P3 + v2CurrentItemPosMove);
					touchEnd *= 100;
					touchEnd.y = Mathf.RoundToInt (touchEnd.y / itemDataList [currentCheckIndex].SCALE / transform.localScale.x);
					touchEnd.x = Mathf.RoundToInt (touchEnd.x / itemDataList [currentCheckIndex].SCALE / transform.localScale.x);
					// Vector2.zero also means "no previous point", which is why it is reset on
					// press, on release and when a part is chosen.
					if (touchStart == Vector2.zero) {
						AudioManagerScript.getInstance().playPaint (true);
						touchStart = touchEnd;
						return;
					}
					setColorHand (touchEnd, touchStart);
					touchStart = touchEnd;
				}else{
					// Background pixels are measured from bgP3 and divided only by the
					// background's x scale (1.1 from Start), so 0.55 units gives pixel 50.
					touchEnd = touchPoint-bgP3;
					touchEnd *= 100;
					touchEnd.y = Mathf.RoundToInt (touchEnd.y / bgPaint.transform.localScale.x);
					touchEnd.x = Mathf.RoundToInt (touchEnd.x / bgPaint.transform.localScale.x);
					if (touchStart == Vector2.zero) {
						AudioManagerScript.getInstance().playPaint (true);
						touchStart = touchEnd;
						return;
					}
					setColorHandBG (touchEnd, touchStart);
					touchStart = touchEnd;
				}
			}else if(isScroll) {
				setItemWithHand ();
			}
			// An item drag starts on the first frame the mouse has left the press point; moveCha
			// keeps the grab offset so the item does not jump to the cursor.
			if(!isMove) {
				if(moveItem != null && !inputMouse.Equals(Input.mousePosition)) {
					isMove = true;
					Vector3 tp = Camera.main.ScreenToWorldPoint (Input.mousePosition);
					moveCha = tp - (moveItem.transform.position);
					moveV3 = tp - moveCha;
					moveV3.z = moveItem.transform.position.z;
				}
			}else {
				moveV3 = Camera.main.ScreenToWorldPoint (Input.mousePosition) - moveCha;
				moveV3.z = moveItem.transform.position.z;
				// x is clamped to moveWidth (min, max) and y to moveHeight (max, min), as read
				// from ItemMove.
				if(moveV3.x <= moveWidth.x) {
					moveV3.x = moveWidth.x;
				}
				if(moveV3.x >= moveWidth.y) {
					moveV3.x = moveWidth.y;
				}
				if(moveV3.y <= moveHeight.y) {
					moveV3.y = moveHeight.y;
				}
				if(moveV3.y >= moveHeight.x) {
					moveV3.y = moveHeight.x;
				}
				moveItem.transform.position = moveV3;
			}

			// A sticker drag starts by the same rule; dragging from buttonDone creates a new
			// sticker with the button's sprite, adds it to tinyList and picks a new sprite for the
			// button.
			if(!isMoveTinyItem) {
				if(tinyItem != null && !inputMouse.Equals(Input.mousePosition)) {
					isMoveTinyItem = true;
					Vector3 tp = Camera.main.ScreenToWorldPoint (Input.mousePosition);
					moveCha = tp - (tinyItem.transform.position);
					moveV3 = tp - moveCha;
					moveV3.z = tinyItem.transform.position.z;
					if(tinyItem.name.Equals("buttonDone")) {
						UnityControl.Statistics("sticker","drag");
						AudioManagerScript.getInstance ().playButton ();
						tinyItem = Instantiate (tinyInstantiate);
						tinyItem.GetComponent<tk2dSprite>().SetSprite(buttonDone.GetComponent<tk2dSprite>().CurrentSprite.name);
						tinyItem.transform.position = moveV3;
						tinyItem.transform.localScale = new Vector3(1,1,1);
						tinyList.Add(tinyItem);
						buttonDone.GetComponent<tk2dSprite>().SetSprite("tiny" + UnityEngine.Random.Range(1, maxTinyNum+1));
					}
				}
			}else {
				moveV3 = Camera.main.ScreenToWorldPoint (Input.mousePosition) - moveCha;
				moveV3.z = tinyItem.transform.position.z;
				tinyItem.transform.position = moveV3;
			}
		}
	}
		
	/// <summary>
	/// Makes this object keyMonitor's current receiver; onKeyCode turns Escape into onBack.
	/// </summary>
	private void setCurrentGO(){
		keyMonitor.getInstance ().CurrentReceiver = gameObject;
	}

	private void onKeyCode(KeyCode kc){
		if (kc == KeyCode.Escape) {
			onBack ();
		}
	}

	/// <summary>
	/// Enables dragging of movable items and plays this canvas's win effect and the win sound.
	/// </summary>
	public void playWin(){
		isCanMove = true;
		AudioManagerScript.getInstance ().playEffectCanvasInGaming ("win" + Exchange.CanvasName);
		AudioManagerScript.getInstance ().playWin ();
	}
		
	/// <summary>
	/// Resets the item lists and finds the child named &lt;CanvasName&gt;Actions; reading
	/// .gameObject throws if that child is missing.
	/// </summary>
	private void loadItem(){
		beenColorList = new List<int>();
		item = new List<GameObject>();
		panel_action = transform.Find(Exchange.CanvasName+"Actions").gameObject;
		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// Pans the zoomed item by the mouse movement since mouseSave, at 100 screen pixels per world
	/// unit.
	/// </summary>
	private void setItemWithHand() {
		Vector2 mouseOri = Input.mousePosition - mouseSave;
		Vector3 temp = new Vector3 (mouseOri.x,mouseOri.y,0);
		temp /= 100;
		currentItem.transform.position += temp;
		mouseSave = Input.mousePosition;
	}

	/// <summary>
	/// Paints a soft round brush along the segment from-to into the background texture. Only the
	/// segment's bounding box, grown by radius+1 and clamped to 1152 by 768, is read: from (100,50)
	/// to (110,60) reads x 81..129 and y 31..79, a 48 by 48 block. A pixel changes if its distance
	/// to the nearest point on the segment is within radius+1; its weight is Mathfx.GaussFalloff
	/// times 100, used as the Color.Lerp factor, which Color.Lerp clamps to 0..1.
	/// </summary>
	private void setColorHandBG (Vector2 from, Vector2 to){
		bool checkDiy = false;
		float BRUSH_RADIUS = 18;
		float BRUSH_DIAMETER = BRUSH_RADIUS * 2;
		float dis = 0;
		float offset = BRUSH_RADIUS + 1;
		int y = (int)Mathf.Clamp(Mathf.Min(from.y, to.y) - offset, 0, 768);
		int x = (int)Mathf.Clamp(Mathf.Min(from.x, to.x) - offset, 0, 1152);
		int max_y = (int)Mathf.Clamp(Mathf.Max(from.y, to.y) + offset, 0, 768);
		int max_x = (int)Mathf.Clamp(Mathf.Max(from.x, to.x) + offset, 0, 1152);
		int x_span = max_x - x;
		int y_span = max_y - y;
		float RADIUS_SQUARED = BRUSH_RADIUS * BRUSH_RADIUS;
		float OFFSET_RADIUS_SQUARED = (BRUSH_RADIUS + 1) * (BRUSH_RADIUS + 1);
		Color empty = new Color(1f, 1f, 1f, 0f);
		Color[] fill_pixel_array = bgT2d.GetPixels(x, y, x_span, y_span, 0);
		Vector2 fill_pixel_offset = new Vector2(x, y);
		for (int i = 0; i < y_span; i++){
			for (int j = 0; j < x_span; j++){
				Vector2 p = new Vector2(j, i) + fill_pixel_offset;
				Vector2 point = p + new Vector2(0.5f, 0.5f);
				Vector2 code = Mathfx.NearestPointStrict(from, to, point);
				dis = Vector2.Distance(point, code);
				float d2 = (point - code).sqrMagnitude;
				if (d2 < OFFSET_RADIUS_SQUARED){
					// The eraser blends toward the saved original pixel, read from pixelsBG with
					// rows 1152 pixels wide.
					if(isEraser) {
						d2 = Mathfx.GaussFalloff(dis, BRUSH_RADIUS) * 100f;
						if (d2 > 0) {
							fill_pixel_array[i * x_span + j] = Color.Lerp(fill_pixel_array[i * x_span + j], pixelsBG[(i + y) * 1152 + j + x], d2);
							checkDiy = true;
						}
					}else {
						d2 = Mathfx.GaussFalloff(dis, BRUSH_RADIUS) * 100f;
						if (d2 > 0) {
							fill_pixel_array[i * x_span + j] = Color.Lerp(fill_pixel_array[i * x_span + j], currentColor, d2);
							checkDiy = true;
						}
					}
				}
			}
		}
		// The texture is written and uploaded only when some pixel changed, so idle frames cost no
		// Apply.
		if(checkDiy) {
			bgT2d.SetPixels (x, y, x_span, y_span, fill_pixel_array,0);
			bgT2d.Apply();
		}
		fill_pixel_array = null;
	}

	/// <summary>
	/// Uses the same brush as setColorHandBG, but on the current part's draw texture in that part's
	/// own pixel space. The radius is 18 divided by the part's SCALE so the on-screen size stays
	/// the same (SCALE 2 gives radius 9), and the box is clamped to the part's check size.
	/// </summary>
	private void setColorHand (Vector2 from, Vector2 to){
		long pixelNum = 0;
		bool checkDiy = false;
		float BRUSH_RADIUS = 18 / itemDataList[currentCheckIndex].SCALE;
		float BRUSH_DIAMETER = BRUSH_RADIUS * 2;
		float dis = 0;
		float offset = BRUSH_RADIUS + 1;
		int y = (int)Mathf.Clamp(Mathf.Min(from.y, to.y) - offset, 0, itemDataList[currentCheckIndex].CheckHeight);
		int x = (int)Mathf.Clamp(Mathf.Min(from.x, to.x) - offset, 0, itemDataList[currentCheckIndex].CheckWidth);
		int max_y = (int)Mathf.Clamp(Mathf.Max(from.y, to.y) + offset, 0, itemDataList[currentCheckIndex].CheckHeight);
		int max_x = (int)Mathf.Clamp(Mathf.Max(from.x, to.x) + offset, 0, itemDataList[currentCheckIndex].CheckWidth);
		int x_span = max_x - x;
		int y_span = max_y - y;
		float RADIUS_SQUARED = BRUSH_RADIUS * BRUSH_RADIUS;
		float OFFSET_RADIUS_SQUARED = (BRUSH_RADIUS + 1) * (BRUSH_RADIUS + 1);
		Color empty = new Color(1f, 1f, 1f, 0f);
		Color[] fill_pixel_array = itemDataList[currentCheckIndex].BaseDraw.GetPixels(x, y, x_span, y_span, 0);
		Vector2 fill_pixel_offset = new Vector2(x, y);
		for (int i = 0; i < y_span; i++){
			for (int j = 0; j < x_span; j++){
				Vector2 p = new Vector2(j, i) + fill_pixel_offset;
				Vector2 point = p + new Vector2(0.5f, 0.5f);
				Vector2 code = Mathfx.NearestPointStrict(from, to, point);
				dis = Vector2.Distance(point, code);
				float d2 = (point - code).sqrMagnitude;
				if (d2 < OFFSET_RADIUS_SQUARED){
					if(isEraser) {
						d2 = Mathfx.GaussFalloff(dis, BRUSH_RADIUS) * 100f;
						if (d2 > 0) {
							// Only pixels whose check color equals the color picked at press time
							// change, which keeps the stroke inside one region; the eraser blends
							// those pixels toward white.
							if(itemDataList [currentCheckIndex].Check [(i + y) * itemDataList [currentCheckIndex].CheckWidth + j + x].Equals (currentCheckColor)) {
								fill_pixel_array[i * x_span + j] = Color.Lerp(fill_pixel_array[i * x_span + j], Color.white, d2);
								checkDiy = true;
							}
						}
					}else {
						d2 = Mathfx.GaussFalloff(dis, BRUSH_RADIUS) * 100f;
						if (d2 > 0) {
							if(itemDataList [currentCheckIndex].Check [(i + y) * itemDataList [currentCheckIndex].CheckWidth + j + x].Equals (currentCheckColor)) {
								// A pixel counts toward progress only if it was exactly opaque
								// white before this stroke, so repainted pixels are not counted
								// again.
								if(!fill_pixel_array[i * x_span + j].a.Equals(0f) && fill_pixel_array[i * x_span + j].Equals(Color.white)) {
									pixelNum ++;
								}
								fill_pixel_array[i * x_span + j] = Color.Lerp(fill_pixel_array[i * x_span + j], currentColor, d2);
								checkDiy = true;
							}
						}
					}
				}
			}					
		}
		if(checkDiy) {
			itemDataList[currentCheckIndex].BaseDraw.SetPixels (x, y, x_span, y_span, fill_pixel_array,0);
			itemDataList[currentCheckIndex].BaseDraw.Apply();
			isHaveColor = true;
			// Current collects the newly colored pixels used in the progress score.
			itemDataList [currentCheckIndex].Current += pixelNum;
		}
		fill_pixel_array = null;
	}
		
	/// <summary>
	/// Zooms a tapped item into paint mode: locks the screen, stores the item's transform and
	/// number, moves its line parts to the UI sorting layer, and tweens it to the center while
	/// fading in the paint background. ItemData, isPaint and the paint buttons are set up only in
	/// the tween's OnComplete, so no stroke can start during the animation.
	/// </summary>
	private void moveToScale(GameObject target){
		buttonBack.transform.DOLocalMoveX (-2f, 0.5f).SetRelative ();
		isScale = true;
		AudioManagerScript.getInstance().playScaleTo ();
		isHaveColor = false;
		LockScreen.getInstance().lockAll ();
		currentItem = target.transform.parent.transform;
		currentItemPos = currentItem.position;
		currentItemRotation = currentItem.transform.eulerAngles;
		// The item number is the parent name after "item", for example "item3" gives 3; it selects
		// the itemScale entry and the PlayerPrefs key.
		currentItemNum = int.Parse(currentItem.name.Substring ("item".Length, currentItem.name.Length - "item".Length));
		panel_action.SendMessage("pauseAll",currentItem.name);
		AudioManagerScript.getInstance ().playEffectCanvasInGaming (currentItem.name);
		int maxt = currentItem.childCount;
		float deltaTime = 0f;
		float width = target.GetComponent<tk2dSprite>().CurrentSprite.GetBounds().size.x;
		float width2 = target.transform.Find ("lineScale").GetComponent<tk2dSprite>().CurrentSprite.GetBounds().size.x;
		float s = width2 / width;
		float persent = 0.8f;
		// A nonzero itemScale entry sets the scale; otherwise the sprite is fitted to 80% of
		// 7.68*getOnly() in height. If the width then reaches 11.52*getXY().x it is shrunk to 90%
		// of that, and the result is multiplied by 0.95. Example with height 4, width 8 and both
		// factors 1: 1.536, width 12.288 is too wide so 1.296, then 1.2312.
		if(itemScale != null && itemScale.Length >= currentItemNum) {
			if(itemScale[currentItemNum - 1] != 0f) {
				s = itemScale[currentItemNum-1];
			}else {
				s = (7.68f*UIadaptation.getOnly()) / target.GetComponent<tk2dSprite>().CurrentSprite.GetBounds().size.y * 0.8f;
			}
			if(target.GetComponent<tk2dSprite>().CurrentSprite.GetBounds().size.x*s >= 11.52f*UIadaptation.getXY().x) {
				s *= ((11.52f*UIadaptation.getXY().x)/(target.GetComponent<tk2dSprite>().CurrentSprite.GetBounds().size.x*s))*0.9f;
			}
		}else {
			s = (7.68f*UIadaptation.getOnly()) / target.GetComponent<tk2dSprite>().CurrentSprite.GetBounds().size.y * 0.8f;
			if(target.GetComponent<tk2dSprite>().CurrentSprite.GetBounds().size.x*s >= 11.52f*UIadaptation.getXY().x) {
				s *= ((11.52f*UIadaptation.getXY().x)/(target.GetComponent<tk2dSprite>().CurrentSprite.GetBounds().size.x*s))*0.9f;
			}
		}
		s *= 0.95f;
		currentItem.DOScale (new Vector3(s,s,1),1f);
		sortingLayerNameList.Clear ();
		// Children must be named line1..lineN, where N is the child count; each original sorting
		// layer is stored in that order.
		for (int i = 1; i <= maxt; i++) {
			Transform temp = currentItem.Find ("line" + i);
			sortingLayerNameList.Add (temp.GetComponent<MeshRenderer> ().sortingLayerName);
			temp.GetComponent<MeshRenderer> ().sortingLayerName = "UI";
			temp.Find ("lineScale").GetComponent<MeshRenderer> ().sortingLayerName = "UI";
			temp.Find ("draw").GetComponent<SpriteRenderer> ().sortingLayerName = "UI";
			temp.Find ("normal").GetComponent<MeshRenderer> ().sortingLayerName = "UI";
			temp.Find ("lineScale").GetComponent<MeshRenderer> ().enabled = true;
			temp.GetComponent<MeshRenderer> ().enabled = false;
		}
		currentItem.DOMove (new Vector3 (0f, -0.1f, 0f), 1f).OnUpdate (
			delegate () {
				deltaTime += Time.deltaTime;
				// Background alpha rises from 0 to 1 over the one-second move.
				bgPaint.GetComponent<SpriteRenderer>().color = Color.Lerp(new Color(1f,1f,1f,0f),Color.white,deltaTime/1f);
			}
		).OnComplete (
			delegate() {
				bgP3 = bgPaint.transform.Find("p3").transform.position;
				List<Color> itemColor = new List<Color>();
				double saveMax = 0;
				for(int i=1;i<=maxt;i++) {
					GameObject temp = currentItem.Find("line"+i).gameObject;
					Texture2D check = temp.transform.Find("check").GetComponent<SpriteRenderer>().sprite.texture;
					Texture2D draw = temp.transform.Find("draw").GetComponent<SpriteRenderer>().sprite.texture;
					Color[] tempC = temp.GetComponent<ItemColor>().getColor();
					Color[] o = check.GetPixels();
					int x = check.width;
					int y = check.height;
					Vector2 p3 = temp.transform.Find("p3").transform.position;
					// Each ItemData gets the check pixels, p3 anchor, zoom scale s, check size and
					// draw texture; its order in itemDataList matches the line numbers, which
					// savePng relies on.
					ItemData itemData = new ItemData(o,p3,s,x,y,draw);
					itemDataList.Add(itemData);
					itemData.getCurrent();
					// Palette colors from all parts' ItemColor are merged without duplicates and
					// broadcast as itemToScale.
					for(int j=1;j<=tempC.Length;j++) {
						if(!itemColor.Contains(tempC[j-1])) {
							itemColor.Add(tempC[j-1]);
						}
					}
				}
				isScale = false;
				isPaint = true;
				bgPaint.GetComponent<BoxCollider>().enabled = true;
				LockScreen.getInstance().unlockAll();
				Messenger.Broadcast<List<Color>>("itemToScale",itemColor);
				buttonEraser.transform.DOLocalMoveX(-3f/2,0.5f).SetRelative().SetEase(Ease.OutBack);
				buttonNormal.transform.DOLocalMoveX(-3f/2,0.5f).SetRelative().SetEase(Ease.OutBack);
				GameObject.FindGameObjectWithTag("Android").SendMessage ("UTAshowTableScreen",TableScreenEnum.PLAY_PART);
				buttonNormalAll.transform.DOLocalMove(buttonLeft2,0.5f).SetEase(Ease.OutBack);
				buttonBack.transform.DOLocalMove(buttonLeft,0.5f).SetEase(Ease.OutBack);
				buttonDone.SetActive(true); 
				// Running tweens are killed and the scale is reset before each button moves to its
				// home spot.
				buttonDone.transform.DOKill (false);
				buttonDone.transform.localScale = new Vector3(1,1,1);
				buttonDone.transform.DOLocalMove(new Vector3(-buttonLeft.x,buttonLeft.y,buttonLeft.z),0.5f).SetEase(Ease.OutBack);
				buttonEraser.SetActive(true); 
				buttonEraser.transform.DOKill (false);
				buttonEraser.transform.localScale = new Vector3(1,1,1);
				buttonEraser.transform.DOLocalMove(new Vector3(-buttonLeft2.x,buttonLeft.y,buttonLeft.z),0.5f).SetEase(Ease.OutBack);
				ADControl.getInstance().showBanner(ADALIGN.TOP);
			}
		);
	}

	/// <summary>
	/// Leaves paint mode: slides the buttons out, turns off the eraser and normal view, saves
	/// painted parts as PNGs, and tweens the item back to its stored position and rotation at scale
	/// 1 while the paint background fades out. OnComplete resets the background texture, restores
	/// sorting layers, disposes each ItemData, then stores progress or reports that no color was
	/// added.
	/// </summary>
	private void moveToNormal(){
		buttonNormalAll.transform.DOLocalMoveX(-4,0.5f).SetRelative();
		buttonBack.transform.DOLocalMoveX(-2f,0.5f).SetRelative();
		buttonDone.transform.DOLocalMoveX(2f,0.5f).SetRelative();
		buttonEraser.transform.DOKill(true);
		buttonEraser.transform.DOLocalMoveX(4,0.5f).SetRelative();
		isScale = true;
		buttonNormalAll.SetActive (true);
		AudioManagerScript.getInstance ().playScaleTo ();
		if (isEraser) {
			isEraser = false;
		}
		if (isNormal) {
			buttonNormalAll.GetComponent<tk2dSprite> ().SetSprite ("ck_button_di2");
			isNormal = false;
			buttonNormal.transform.DOKill(true);
			showNormal(false);
		}
		// savePng must run here, while itemDataList still holds the draw textures.
		savePng ();
		buttonNormal.transform.DOLocalMoveX(3f/2,0.5f).SetRelative().SetEase(Ease.OutBack);
		Messenger.Broadcast("itemToNormal");
		LockScreen.getInstance().lockAll ();
		currentItem.DOScale (1, 1f);
		float deltaTime = 0f;
		currentItem.DORotate (currentItemRotation, 1f);
		currentItem.DOMove(currentItemPos,1f).OnUpdate (
			delegate () {
				deltaTime += Time.deltaTime;
				bgPaint.GetComponent<SpriteRenderer>().color = Color.Lerp(Color.white,new Color(1f,1f,1f,0f),deltaTime/1f);
			}
		).OnComplete (
		delegate() {
			// Background strokes are not kept: the texture is reset from the copy taken in Start.
			bgT2d.SetPixels(pixelsBG);
			bgT2d.Apply();
			// sortingLayerNameList and itemDataList are indexed by child position, so the child
			// count must not have changed since moveToScale.
			for(int i=1;i<=currentItem.childCount;i++) {
				string layerName = sortingLayerNameList[i-1];
				Transform temp = currentItem.Find("line"+i);
				temp.Find ("lineScale").GetComponent<MeshRenderer> ().enabled = false;
				temp.GetComponent<MeshRenderer> ().sortingLayerName = layerName;
				temp.Find ("lineScale").GetComponent<MeshRenderer> ().sortingLayerName = layerName;
				temp.Find ("draw").GetComponent<SpriteRenderer> ().sortingLayerName = layerName;
				temp.Find ("normal").GetComponent<MeshRenderer> ().sortingLayerName = layerName;
				temp.GetComponent<MeshRenderer> ().enabled = true;
				itemDataList[i-1].Dispose();
				itemDataList[i-1]=null;
			}
			sortingLayerNameList.Clear();
			isPaint = false;
			isScale = false;
			bgPaint.GetComponent<BoxCollider>().enabled = false;
			LockScreen.getInstance().unlockAll ();
			itemDataList.Clear ();
			// An unpainted item only notifies the actions panel; a painted one stores currentPoint
			// under ck_<CanvasName>_item<N>, shows a short color effect and sends haveColor.
			if(!isHaveColor) {
				panel_action.SendMessage("noHaveColor","item"+currentItemNum);
			}else {
				PlayerPrefs.SetInt ("ck_"+Exchange.CanvasName+"_item"+currentItemNum,currentPoint);
				GameObject color = Instantiate(colorInstantiate);
				color.transform.position = currentItem.transform.position;
				Destroy(color,0.5f);
				panel_action.SendMessage("haveColor","item"+currentItemNum);
			}
			GameObject.FindGameObjectWithTag("Android").SendMessage ("UTAshowTableScreen",TableScreenEnum.PLAY_ALL_FROM_PART);
			buttonBack.transform.DOLocalMove(buttonLeft,0.5f).SetEase(Ease.OutBack);
			ADControl.getInstance().showBanner(ADALIGN.TOP);
		}
		);
	}

	private void onChangeColor(Color c){
		currentColor = c;
	}

	/// <summary>
	/// Toggles the eraser; turning it on or off first switches normal view off, and panel_down is
	/// told each eraser state.
	/// </summary>
	private void onEraser(){
		AudioManagerScript.getInstance ().playButton ();
		if (isNormal) {
			buttonNormalAll.GetComponent<tk2dSprite> ().SetSprite ("ck_button_di2");
			isNormal = false;
			buttonNormal.transform.DOKill(true);
			panel_down.SendMessage("onNormal",false);
			showNormal (false);
		}
		if (isEraser) {
			isEraser = false;
			buttonEraser.transform.DOKill(true);
			panel_down.SendMessage("onEraser",false);
		} else {
			AudioManagerScript.getInstance ().playEffectCommonInGaming (5);
			isEraser = true;
			buttonEraser.transform.localEulerAngles = new Vector3(0,0,-10f);
			buttonEraser.transform.DORotate (new Vector3(0,0,10f),0.7f).SetLoops (-1,LoopType.Yoyo);
			panel_down.SendMessage("onEraser",true);
		}
	}

	/// <summary>
	/// Toggles normal view, which shows each part's normal renderer instead of its draw sprite;
	/// while it is on, Update ignores all input.
	/// </summary>
	private void onNormal(){
		AudioManagerScript.getInstance ().playButton ();
		if (isEraser) {
			isEraser = false;
			buttonEraser.transform.DOKill(true);
		}
		if (isNormal) {
			buttonNormalAll.GetComponent<tk2dSprite> ().SetSprite ("ck_button_di2");
			isNormal = false;
			buttonNormal.transform.DOKill(true);
			panel_down.SendMessage("onNormal",false);
			showNormal (false);
		} else {
			buttonNormalAll.GetComponent<tk2dSprite> ().SetSprite ("ck_button_di3");
			AudioManagerScript.getInstance ().playEffectCommonInGaming (4);
			isNormal = true;
			buttonNormal.transform.localEulerAngles = new Vector3(0,0,-10f);
			buttonNormal.transform.DORotate (new Vector3(0,0,10f),0.7f).SetLoops (-1,LoopType.Yoyo);
			panel_down.SendMessage("onNormal",true);
			showNormal (true);
		}
	}

	private void onNormalAll(){
		onNormal ();
	}

	/// <summary>
	/// A plain tap on buttonDone picks a new sticker sprite; during a sticker drag it only plays
	/// the click.
	/// </summary>
	private void onDone() {
		AudioManagerScript.getInstance ().playButton ();
		if(!isMoveTinyItem) {
			UnityControl.Statistics("sticker","press");
			buttonDone.GetComponent<tk2dSprite> ().SetSprite("tiny" + UnityEngine.Random.Range(1, maxTinyNum+1));
		}
	}
		
	/// <summary>
	/// Enables item dragging, as playWin does.
	/// </summary>
	private void allColor(){
		isCanMove = true;
	}

	private void showNormal(bool isShow) {
		for (int i = 1; i <= currentItem.childCount; i++) {
			Transform temp = currentItem.Find("line"+i);
			temp.Find("draw").GetComponent<SpriteRenderer>().enabled = !isShow;
			temp.Find("normal").GetComponent<MeshRenderer>().enabled = isShow;
		}
	}

	/// <summary>
	/// Resets both tool toggles and their button animations without sound or messages.
	/// </summary>
	private void eraserAndnormalOFF(){
		buttonNormalAll.GetComponent<tk2dSprite> ().SetSprite ("ck_button_di2");
		isEraser = false;
		buttonEraser.transform.DOKill(true);
		isNormal = false;
		buttonNormal.transform.DOKill(true);
		showNormal (false);
	}

	/// <summary>
	/// Returns to the overview, sends buttonDone 2 units right of its home spot and destroys every
	/// placed sticker.
	/// </summary>
	private void onChuoCallBack() {
		moveToNormal ();
		buttonDone.transform.DOKill (false);
		Vector3 temp = new Vector3 (-buttonLeft.x+2, buttonLeft.y, 0);
		buttonDone.transform.DOLocalMove (temp, 0.5f);
		if(tinyList.Count > 0) {
			for(int i=1;i<=tinyList.Count;i++) {
				Destroy(tinyList[i-1]);
				tinyList[i-1]=null;
			}
		}
		tinyList.Clear ();
	}

	/// <summary>
	/// The back action depends on state. In paint mode, a painted item opens the score panel with
	/// currentPoint under a screen lock, and an unpainted one returns to the overview as
	/// onChuoCallBack does. Outside paint mode it first dismisses a win object; otherwise it may
	/// open the video panel once or opens the exit dialog.
	/// </summary>
	private void onBack(){
		if (isPaint) {
			AudioManagerScript.getInstance ().playButton ();
			if (isHaveColor) {
				LockScreen.getInstance ().lockAll ();
				GameObject c = Instantiate (scoreInstantiate);
				c.SendMessage("init",currentPoint.ToString());
			}else {
				moveToNormal ();
				buttonDone.transform.DOKill (false);
				Vector3 temp = new Vector3 (-buttonLeft.x+2, buttonLeft.y, 0);
				buttonDone.transform.DOLocalMove (temp, 0.5f);
				if(tinyList.Count > 0) {
					for(int i=1;i<=tinyList.Count;i++) {
						Destroy(tinyList[i-1]);
						tinyList[i-1]=null;
					}
				}
				tinyList.Clear ();
			}
		} else {
			AudioManagerScript.getInstance ().playButton ();
			if (isWin) {
				isWin = false;
				if(win != null) {
					win.transform.DOKill (false);
					Destroy (win);
				}
			}else{
				// A random draw from 1 to 100 is compared with VideoPercent: with 30, draws 1..30
				// open the video, about 30% of presses, and only once per scene.
				int random = UnityEngine.Random.Range (1, 101);
				if (!isAutoShowVideo && ADControl.getInstance ().IsShowVideo && ADControl.getInstance ().VideoPercent >= random) {
					isAutoShowVideo = true;
					onMore ();
				} else {
					ADControl.getInstance ().hideBanner (true);
					ADControl.getInstance ().IsCanShowRest = false;
					ADControl.getInstance ().IsShow = true;
					GameObject panelExit = Instantiate (panelExitInstantiate);
					panelExit.GetComponent<PanelExit> ().initDelegate ("fanhui", (string paras, string paras2) => {
						ADControl.getInstance ().IsShow = false;
						if (paras.Equals ("close")) {
							ADControl.getInstance ().showBanner (ADALIGN.TOP);
							ADControl.getInstance ().IsCanShowRest = true;
							Destroy (panelExit);
						} else if (paras.Equals ("quit")) {
							// Quitting unsubscribes the rest-panel handler, tells the actions
							// panel to dispose, restores the menu music and drops texture
							// references before loading home.
							ADControl.getInstance ().PanelRestShowCallBack -= onPanelRestShow;
							item = null;
							panel_action.SendMessage ("Dispose");
							if (Exchange.bgSound == 1) {
								AudioManagerScript.getInstance ().playBG (true);
								AudioManagerScript.getInstance ().stopCanvas ();
								AudioManagerScript.getInstance ().playInGaming (false);
							}
							bgT2d = null;
							pixelsBG = null;
							SceneManager.LoadScene ("home");
						}
					});
				}
			}
		}	
	}

	/// <summary>
	/// Writes each part's draw texture to persistentDataPath/map1/&lt;CanvasName&gt;/&lt;item
	/// name&gt;/&lt;n&gt;.png, with n starting at 1, the layout LoadGameAsset reads; an unpainted
	/// item writes nothing. CreateDirectory does nothing when the folder exists.
	/// </summary>
	private void savePng() {
		if(isHaveColor) {
			string path = Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/" +currentItem.name;
			Directory.CreateDirectory(path);
			for (int i = 0; i <= itemDataList.Count - 1; i++){
				byte[] bytes = itemDataList[i].BaseDraw.EncodeToPNG();
				File.WriteAllBytes(path + "/" + (i + 1) + ".png", bytes);
			}
		}
	}

	/// <summary>
	/// Coroutine that reads a file through WWW, decodes it with Decryption and passes the bytes to
	/// LoadGameAsset.
	/// </summary>
	private IEnumerator LoadGameBytes(string path){
		WWW bundle = new WWW (path);
		while (!bundle.isDone) {
			yield return bundle;
		}
		byte[] data = bundle.bytes;
		byte[] decryptedData = Decryption(data);
		data=null;
		Resources.UnloadUnusedAssets ();
		StartCoroutine(LoadGameAsset(decryptedData));
	}

	/// <summary>
	/// Loads an asset bundle from the decoded bytes, puts &lt;CanvasName&gt;Actions under this
	/// object, and for each itemN child reloads saved PNGs into line1, line2 and so on, stopping at
	/// the first missing file. An item is marked 1 in beenColorList when a saved file exists, reset
	/// to 0 if loading reports an error, and each loaded line sends playAction.
	/// </summary>
	private IEnumerator LoadGameAsset(byte[] decryptedData){
		AssetBundleCreateRequest acr = AssetBundle.LoadFromMemoryAsync(decryptedData);
		yield return acr;
		AssetBundle bundle = acr.assetBundle;
		beenColorList = new List<int>();
		item = new List<GameObject>();
		panel_action = (Instantiate(bundle.LoadAsset(Exchange.CanvasName+"Actions")) as GameObject); 
		panel_action.transform.parent = transform;
		for(int i=1;i<=panel_action.transform.childCount;i++){
			beenColorList.Add(0);
			GameObject go = panel_action.transform.Find("item"+i).gameObject;
			item.Add(go);
			string filePath = string.Empty;
			int max = go.transform.childCount;
			for(int j=1;j<=max;j++){
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
					filePath = "file://"+Application.persistentDataPath+"/map1/"+Exchange.CanvasName+"/item"+i+"/"+j+".png";
				}else if (Application.platform == RuntimePlatform.Android) {
					filePath = "file:///"+Application.persistentDataPath+"/map1/"+Exchange.CanvasName+"/item"+i+"/"+j+".png";
				}
				if(File.Exists(Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i + "/" + j + ".png")) {
					beenColorList[i-1] = 1;

					WWW wwwMode = new WWW(filePath);
					while (!wwwMode.isDone)
					{
						yield return null;
					}
					if (wwwMode.error != null) // 是否加载出错
					{
						beenColorList[i-1] = 0;
					}
					else
					{
						wwwMode.LoadImageIntoTexture(go.transform.Find("line"+j).transform.Find("draw").GetComponent<SpriteRenderer>().sprite.texture);
						panel_action.SendMessage("playAction","item"+i);
					}
				}else {
					break;
				}
			}
		}
		// Unload(false) frees the bundle but keeps the objects created from it.
		bundle.Unload (false);
		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// Copies the input so the caller's array is unchanged, then XORs the copy in place through
	/// packXor with a fixed key string.
	/// </summary>
	private byte[] Decryption(byte[] data){
		byte[] decryptedData = new byte[data.Length];
		for(int i = 0;i < data.Length;i++){
			decryptedData[i] = data[i];
		}
		packXor (decryptedData, decryptedData.Length, "unity4");
		return decryptedData;
	}
	
	/// <summary>
	/// XORs each of the first _len bytes with the key's characters in turn, starting again at the
	/// first character after the last: with a 6-character key, byte 6 uses character 0 again. The
	/// (byte) cast keeps each char's low 8 bits, and running this twice with the same key restores
	/// the input.
	/// </summary>
	private void packXor(byte[] _data, int _len, string _pstr) {
		int i = 0;
		int strIdx = 0;
		for (i = 0; i < _len; i++) {
			if (strIdx >= _pstr.Length) {
				strIdx = 0;
			}
			_data [i] ^= (byte)_pstr [strIdx++];
		}
	}

	/// <summary>
	/// Opens the video panel only when ADControl allows video; "failed", "reward", "skip" and
	/// "quit" each close it and restore IsShow, the banner and the rest flag, while "playing"
	/// leaves it open.
	/// </summary>
	private void onMore() {
		if (ADControl.getInstance ().IsShowVideo) {
			ADControl.getInstance ().hideBanner (true);
			ADControl.getInstance ().IsCanShowRest = false;
			ADControl.getInstance ().IsShow = true;
			GameObject panelVideo = Instantiate (panelVideoInstantiate);
			panelVideo.GetComponent<PanelVideo> ().initDelegateAuto ((string rs) => {
				if (rs.Equals ("failed")) {
					ADControl.getInstance ().IsShow = false;
					ADControl.getInstance ().showBanner (ADALIGN.TOP);
					ADControl.getInstance ().IsCanShowRest = true;
					Destroy (panelVideo);
				}else if (rs.Equals ("reward")) {
					ADControl.getInstance ().IsShow = false;
					ADControl.getInstance ().showBanner (ADALIGN.TOP);
					ADControl.getInstance ().IsCanShowRest = true;
					Destroy (panelVideo);
				}else if (rs.Equals ("playing")) {

				}else if (rs.Equals ("skip")) {
					ADControl.getInstance ().IsShow = false;
					ADControl.getInstance ().showBanner (ADALIGN.TOP);
					ADControl.getInstance ().IsCanShowRest = true;
					Destroy (panelVideo);
				}else if(rs.Equals("quit")) {
					ADControl.getInstance ().IsShow = false;
					ADControl.getInstance ().showBanner (ADALIGN.TOP);
					ADControl.getInstance ().IsCanShowRest = true;
					Destroy (panelVideo);
				}
			});
		}
	}
}
