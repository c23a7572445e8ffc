/*
 * Drives a strip of pen-style color buttons inside a tk2d scrollable area that slides up into view
 * and back down. Start subscribes to the "itemToScale" and "itemToNormal" messages, scales and
 * lowers the panel, then lays the buttons out with random idle animations. When "itemToScale"
 * arrives, onUp raises the panel, paints buttons with the supplied colors and selects one at
 * random. While the panel is raised, Update turns short taps into onPress, which moves the
 * selection and broadcasts the chosen color. onEraser and onNormal park the selection in
 * saveButton and bring it back later, and onDown re-randomizes faces and lowers the panel; all of
 * them share currentButton, hand and star.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
public class PanelColorDown : MonoBehaviour
{

	/// <summary>
	/// Screen position of the last press that hit "panel_downPen", compared with the release
	/// position to tell a tap from a drag.
	/// </summary>
	private Vector2 v2;
	public GameObject panel_draw;
	/// <summary>
	/// Selected button: it sits raised at posY2 and carries the hand and star. It is null while
	/// eraser or normal mode has parked it in saveButton.
	/// </summary>
	public GameObject currentButton;
	/// <summary>
	/// Selection parked by onEraser(true) or onNormal(true) so the false call can restore it. onUp
	/// clears it.
	/// </summary>
	private GameObject saveButton;
	public GameObject[] buttons;
	/// <summary>
	/// Parallel to buttons: true for the first list.Count buttons colored by the latest onUp, false
	/// for the rest. onNormal(true) uses it to decide which buttons rise and which drop.
	/// </summary>
	private bool[] isNormalColor;
	public GameObject hand;
	public GameObject star;
	public GameObject touchTX;
	/// <summary>
	/// Local y of the panel when raised, captured in UIAlignment before the panel is pushed 2 units
	/// down. onUp tweens back to it and onDown tweens to it minus 2.
	/// </summary>
	private float savePosY;
	private bool isScroll = true;
	/// <summary>
	/// True while the panel is lowered. Update ignores all input until onUp clears it.
	/// </summary>
	private bool isLow = true;
	/// <summary>
	/// Resting y of an unselected button.
	/// </summary>
	private float posY1 = -0.026f; 
	/// <summary>
	/// Raised y of the selected button, and of the colored buttons in normal mode.
	/// </summary>
	private float posY2 = 0.38f;
	/// <summary>
	/// Dropped y used by onNormal(true) for buttons that got no color from the list, below the
	/// resting row.
	/// </summary>
	private float posY3 = -0.34f;
	
	void Start()
	{
		// onUp needs the color list carried by "itemToScale", so it is registered with the generic
		// overload; onDown takes no arguments.
		Messenger.AddListener<List<Color>>("itemToScale", onUp);
		Messenger.AddListener("itemToNormal", onDown);
		UIAlignment();
		init();
	}
	
	
	/// <summary>
	/// Scales the panel by the midpoint between UIadaptation.getOnly() and 1, for example 0.8 gives
	/// 1 - 0.2 / 2 = 0.9. It then records the raised position and starts the panel 2 units lower,
	/// hidden until onUp.
	/// </summary>
	void UIAlignment()
	{
		if (UIadaptation.getXY().x >= UIadaptation.getXY().y) {
			float scale = 1 - (1 - UIadaptation.getOnly()) / 2;
			gameObject.transform.localScale = new Vector3(scale * gameObject.transform.localScale.x, scale * gameObject.transform.localScale.y, 1);
			// When getXY's x is at least its y, the visible scroll length is divided by the scale.
			// The other branch multiplies by it instead.
			transform.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = transform.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength / scale;
			savePosY = transform.localPosition.y;
			// Start hidden: onUp slides up to savePosY and onDown slides back to savePosY - 2, so
			// this offset must stay equal to the one used in onDown.
			transform.localPosition = transform.localPosition - new Vector3(0, 2, 0);
			GetComponent<tk2dCameraAnchor>().enabled = false;
		} else {
			float scale = 1 - (1 - UIadaptation.getOnly()) / 2;
			gameObject.transform.localScale = new Vector3(scale * gameObject.transform.localScale.x, scale * gameObject.transform.localScale.y, 1);
			transform.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = transform.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength * scale;
			savePosY = transform.localPosition.y;
			transform.localPosition = transform.localPosition - new Vector3(0, 2, 0);		
			GetComponent<tk2dCameraAnchor>().enabled = false;
		}
	}
	
	/// <summary>
	/// Tweens the scroll content container back to local y 0 with an overshoot ease. Both aspect
	/// branches do the same thing.
	/// </summary>
	void UIAlignmentAfter()
	{
		if (UIadaptation.getXY().x >= UIadaptation.getXY().y) {
			transform.GetComponent<tk2dUIScrollableArea>().contentContainer.transform.DOLocalMoveY(-0, 1).SetEase(Ease.OutBack);
		} else {
			transform.GetComponent<tk2dUIScrollableArea>().contentContainer.transform.DOLocalMoveY(-0, 1).SetEase(Ease.OutBack);
		}
	}
	
	/// <summary>
	/// Gives each button a random idle face and mouse animation and resets the sizes and offsets of
	/// its child sprites. It also places the buttons in a row and raises the Inspector-assigned
	/// currentButton, with the hand and star attached.
	/// </summary>
	void init()
	{
		star.SetActive(false);
		hand.GetComponent<MeshRenderer>().enabled = false;
		isNormalColor = new bool[buttons.Length];
		string tx = "an";
		int temp = 0;
		for (int i = 0; i <= buttons.Length - 1; i++) {
			isNormalColor[i] = false;			
			// Random.Range with ints excludes the upper bound, so temp is 1 to 11. Values 5 to 11
			// (7 of 11) freeze the face on a random frame; 1 to 4 leave it playing.
			temp = Random.Range(1, 12);
			tx = "pt" + temp;
			if (temp >= 5) {
				tx = "pt" + Random.Range(1, 4);
				buttons[i].transform.Find("face").GetComponent<tk2dSpriteAnimator>().PlayFromFrame(tx, Random.Range(1, 18));
				buttons[i].transform.Find("face").GetComponent<tk2dSpriteAnimator>().Pause();
				buttons[i].transform.Find("face").GetComponent<tk2dSpriteAnimator>().SetFrame(Random.Range(1, 12));		
			} else {
				tx = "pt" + Random.Range(1, 4);
				buttons[i].transform.Find("face").GetComponent<tk2dSpriteAnimator>().PlayFromFrame(tx, Random.Range(1, 25));
			}
			buttons[i].transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().Play("pt" + Random.Range(1, 4));
			buttons[i].transform.Find("mouse").GetComponent<tk2dSprite>().scale = new Vector3(1, 1, 1);
			buttons[i].transform.Find("mouse").transform.localPosition = new Vector3(0, -0.091f, 0);
			// Buttons are spaced 0.93 apart starting at x 0.5. For example, index 2 lands at 0.5 +
			// 0.93 * 2 = 2.36, on the resting row posY1.
			buttons[i].transform.localPosition = new Vector3(0.5f + 0.93f * i, posY1, -2);
			buttons[i].GetComponent<tk2dSprite>().scale = new Vector3(0.25f, 0.25f, 1);
			buttons[i].transform.Find("mask").GetComponent<tk2dSprite>().scale = new Vector3(1.05f, 1.05f, 1);
			buttons[i].transform.Find("mask").transform.localPosition = new Vector3(0.004f, 0.359f, 0);
			buttons[i].transform.Find("mask").GetComponent<MeshRenderer>().enabled = false;
			buttons[i].transform.Find("s").gameObject.GetComponent<MeshRenderer>().enabled = false;
			buttons[i].transform.Find("face").GetComponent<tk2dSprite>().scale = new Vector3(1.25f, 1.25f, 1);
			buttons[i].transform.Find("face").transform.localPosition = new Vector3(0, 0.18f, 0);
		}
		currentButton.transform.localPosition = new Vector3(currentButton.transform.localPosition.x, posY2, -2);
		currentButton.transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().PlayFromFrame(Random.Range(1, 31));
		currentButton.transform.Find("s").GetComponent<tk2dSprite>().SetSprite("pen3_2");
		//change hand
		hand.transform.parent = currentButton.transform;
		hand.transform.localPosition = new Vector3(0.161f, 0.02f, 0);
		// Endless yo-yo rotation toward 5 degrees. onUp kills and restarts it after resetting the
		// angle.
		hand.transform.DORotate(new Vector3(0, 0, 5), 1).SetLoops(-1, LoopType.Yoyo);
		//set star
		star.transform.parent = currentButton.transform.Find("face");
		star.transform.localPosition = new Vector3(0, 0, 0);
		star.transform.localScale = new Vector3(1, 1, 1);
		star.SetActive(true);
	}
	
	void Update()
	{
		// Taps are only handled while the panel is raised.
		if (!isLow) {
			if (Input.GetMouseButtonDown(0)) {
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit)) {
					if (hit.transform.gameObject.name.Equals("panel_downPen")) {
						isScroll = false;
						// Only a press that lands on the panel records v2. A release then compares
						// against this last recorded position.
						v2 = Input.mousePosition;
					}
				}    
			} else if (Input.GetMouseButtonUp(0)) {
				Vector3 v3 = Input.mousePosition;
				// A release within 10 screen pixels of the press counts as a tap. Anything farther
				// is treated as a scroll and selects nothing.
				if (Vector3.Distance(v2, v3) <= 10) {
					isScroll = false;
					Ray ray = Camera.main.ScreenPointToRay(v3);
					// RaycastAll is used so a tap can reach a "colorButton" even when other
					// colliders lie along the ray. The first tagged hit wins.
					RaycastHit[] hits = Physics.RaycastAll(ray);
					foreach (RaycastHit hit in hits) {
						if (hit.transform.gameObject.tag.Equals("colorButton")) {
							onPress(hit.transform.gameObject);
							break;
						}
					}
				} else {
					isScroll = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Moves the selection to button. The old selection drops to posY1 and returns to idle
	/// animations. The new one rises, takes the hand and a one-second touch effect, and announces
	/// itself: "normalColor" for the button named "buttonColor", or the button's sprite color
	/// through "color" for any other button.
	/// </summary>
	void onPress(GameObject button)
	{
		if (currentButton != null) {
			// Pressing the already selected button does nothing, not even the sound.
			if (currentButton.Equals (button)) {
				return;
			}
		
			currentButton.transform.DOKill();
			currentButton.transform.DOLocalMoveY(posY1, 0.2f);
			// The button named "buttonColor" has no face animation to restart, so only its "s"
			// sprite is reset.
			if (currentButton.name.Equals("buttonColor")) {
				currentButton.transform.Find("s").GetComponent<tk2dSprite>().SetSprite("pen3_1");
			} else {
				tk2dSpriteAnimator sa = currentButton.transform.Find("face").GetComponent<tk2dSpriteAnimator>();
				string tx = "pt" + Random.Range(1, 4);
				sa.Resume();
				sa.PlayFromFrame(tx, Random.Range(1, 25));
				currentButton.transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().Play("pt" + Random.Range(1, 4));
				currentButton.transform.Find("s").GetComponent<tk2dSprite>().SetSprite("pen3_1");
			}
		}
		AudioManagerScript.getInstance().playPenSmile();
		if (button.name.Equals("buttonColor")) {
			Messenger.Broadcast("normalColor");
			button.transform.DOKill();
			button.transform.DOLocalMoveY(posY2, 0.2f).SetEase(Ease.OutBack);
			currentButton = button;
			currentButton.transform.Find("s").GetComponent<tk2dSprite>().SetSprite("pen3_2");
			//change hand
			hand.transform.parent = currentButton.transform;
			hand.transform.localPosition = new Vector3(0.161f, 0.02f, 0);
			GameObject go = Instantiate(touchTX, button.transform.position + new Vector3(0, 1, 0), button.transform.localRotation);
			// The touch effect copy removes itself after one second.
			Destroy(go, 1);
		} else {
			Color c = button.GetComponent<tk2dSprite>().color;
			Messenger.Broadcast<Color>("color", c);
			button.transform.DOKill();
			button.transform.DOLocalMoveY(posY2, 0.2f).SetEase(Ease.OutBack);
			currentButton = button;
			currentButton.transform.Find("face").GetComponent<tk2dSpriteAnimator>().Resume();
			currentButton.transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().Play("xz");
			currentButton.transform.Find("face").GetComponent<tk2dSpriteAnimator>().Play("xz");
			currentButton.transform.Find("s").GetComponent<tk2dSprite>().SetSprite("pen3_2");
			hand.SetActive(true);
			hand.transform.parent = currentButton.transform;
			hand.transform.localPosition = new Vector3(0.161f, 0.02f, 0);
			star.transform.parent = currentButton.transform.Find("face");
			star.transform.localPosition = new Vector3(0, 0, 0);
			star.transform.localScale = new Vector3(1, 1, 1);
			star.SetActive(true);
			GameObject go = Instantiate(touchTX, button.transform.position + new Vector3(0, 1, 0), button.transform.localRotation);
			Destroy(go, 1);
			// Selecting a color pen tells the drawing panel to leave eraser and normal modes.
			panel_draw.SendMessage("eraserAndnormalOFF");
		}
		// Settles every other button at posY1. A button whose mouse clip no longer starts with
		// "pt" (for example "xz" or "tj") gets new idle clips. Both branches of the isNormalColor
		// check do the same work.
		for (int i = 1; i <= buttons.Length; i++) {
			if (isNormalColor[i - 1]) {
				if (currentButton != buttons[i - 1]) {
					buttons[i - 1].transform.DOKill();
					buttons[i - 1].transform.DOLocalMoveY(posY1, 0.2f);
					if (!buttons[i - 1].transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().CurrentClip.name.StartsWith("pt")) {
						buttons[i - 1].transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().Play("pt" + Random.Range(1, 4));
						string tx = "pt" + Random.Range(1, 4);
						buttons[i - 1].transform.Find("face").GetComponent<tk2dSpriteAnimator>().PlayFromFrame(tx,Random.Range(1, 12));
					}
				}
			} else {
				if (currentButton != buttons[i - 1]) {
					buttons[i - 1].transform.DOKill();
					buttons[i - 1].transform.DOLocalMoveY(posY1, 0.2f);
					if (!buttons[i - 1].transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().CurrentClip.name.StartsWith("pt")) {
						buttons[i - 1].transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().Play("pt" + Random.Range(1, 4));
						string tx = "pt" + Random.Range(1, 4);
						buttons[i - 1].transform.Find("face").GetComponent<tk2dSpriteAnimator>().PlayFromFrame(tx,Random.Range(1, 12));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Eraser on: the selected button drops, goes idle and loses the hand, and is parked in
	/// saveButton with currentButton set to null. Eraser off: the parked button is raised and
	/// animated again. The star is left where it was in both cases.
	/// </summary>
	void onEraser(bool isEraser)
	{
		if (isEraser) {
			if (currentButton != null) {
				currentButton.transform.DOKill();
				currentButton.transform.DOLocalMoveY(posY1, 0.2f);
				tk2dSpriteAnimator sa = currentButton.transform.Find("face").GetComponent<tk2dSpriteAnimator>();
				string tx = "pt" + Random.Range(1, 4);
				sa.Resume();
				sa.PlayFromFrame(tx, Random.Range(1, 25));
				currentButton.transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().Play("pt" + Random.Range(1, 4));
				currentButton.transform.Find("s").GetComponent<tk2dSprite>().SetSprite("pen3_1");
				hand.SetActive(false);
				saveButton = currentButton;
				currentButton = null;
			}
		} else {
			// Off with nothing parked, for example when eraser mode was entered with no selection,
			// leaves everything unchanged.
			if (saveButton != null) {
				currentButton = saveButton;
				saveButton = null;
				currentButton.transform.DOKill();
				currentButton.transform.DOLocalMoveY(posY2, 0.2f).SetEase(Ease.OutBack);
				currentButton.transform.Find("face").GetComponent<tk2dSpriteAnimator>().Resume();
				currentButton.transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().Play("xz");
				currentButton.transform.Find("face").GetComponent<tk2dSpriteAnimator>().Play("xz");
				currentButton.transform.Find("s").GetComponent<tk2dSprite>().SetSprite("pen3_2");
				hand.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Normal on: parks the selection like onEraser and also hides the star. Colored buttons rise
	/// to posY2 playing "tj", and uncolored ones drop to posY3. Normal off: restores the parked
	/// button with its star, then settles all others at posY1 as onPress does.
	/// </summary>
	void onNormal(bool isNormal)
	{
		if (isNormal) {
			if (currentButton != null) {
				currentButton.transform.DOKill();
				currentButton.transform.DOLocalMoveY(posY1, 0.2f);
				tk2dSpriteAnimator sa = currentButton.transform.Find("face").GetComponent<tk2dSpriteAnimator>();
				string tx = "pt" + Random.Range(1, 4);
				sa.PlayFromFrame(tx, Random.Range(1, 25));
				currentButton.transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().Play("pt" + Random.Range(1, 4));
				currentButton.transform.Find("s").GetComponent<tk2dSprite>().SetSprite("pen3_1");
				hand.SetActive(false);
				star.SetActive(false);
				saveButton = currentButton;
				currentButton = null;
			}
			for (int i = 1; i <= buttons.Length; i++) {
				if (isNormalColor[i - 1]) {
					buttons[i - 1].transform.DOKill();
					buttons[i - 1].transform.DOLocalMoveY(posY2, 0.2f);
					buttons[i-1].transform.Find("face").GetComponent<tk2dSpriteAnimator>().Play("tj");
					buttons[i-1].transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().Play("tj");
				} else {
					buttons[i - 1].transform.DOKill();
					buttons[i - 1].transform.DOLocalMoveY(posY3, 0.2f);
				}
			}
		} else {
			if (saveButton != null) {
				currentButton = saveButton;
				saveButton = null;
				currentButton.transform.DOKill();
				currentButton.transform.DOLocalMoveY(posY2, 0.2f).SetEase(Ease.OutBack);
				currentButton.transform.Find("face").GetComponent<tk2dSpriteAnimator>().Resume();
				currentButton.transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().Play("xz");
				currentButton.transform.Find("face").GetComponent<tk2dSpriteAnimator>().Play("xz");
				currentButton.transform.Find("s").GetComponent<tk2dSprite>().SetSprite("pen3_2");
				hand.SetActive(true);
				//set star
				star.transform.parent = currentButton.transform.Find("face");
				star.transform.localPosition = new Vector3(0, 0, 0);
				star.transform.localScale = new Vector3(1, 1, 1);
				star.SetActive(true);
			}
			for (int i = 1; i <= buttons.Length; i++) {
				if (isNormalColor[i - 1]) {
					if (currentButton != buttons[i - 1]) {
						buttons[i - 1].transform.DOKill();
						buttons[i - 1].transform.DOLocalMoveY(posY1, 0.2f);
						if (!buttons[i - 1].transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().CurrentClip.name.StartsWith("pt")) {
							buttons[i - 1].transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().Play("pt" + Random.Range(1, 4));
							string tx = "pt" + Random.Range(1, 4);
							buttons[i - 1].transform.Find("face").GetComponent<tk2dSpriteAnimator>().PlayFromFrame(tx, Random.Range(1, 12));
						}
					}
				} else {
					if (currentButton != buttons[i - 1]) {
						buttons[i - 1].transform.DOKill();
						buttons[i - 1].transform.DOLocalMoveY(posY1, 0.2f);
						if (!buttons[i - 1].transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().CurrentClip.name.StartsWith("pt")) {
							buttons[i - 1].transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().Play("pt" + Random.Range(1, 4));
							string tx = "pt" + Random.Range(1, 4);
							buttons[i - 1].transform.Find("face").GetComponent<tk2dSpriteAnimator>().PlayFromFrame(tx, Random.Range(1, 12));
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Raises the panel for a new list of colors. The scroll is reset to its start, and the old
	/// selection is put down almost at once (0.01 s). One of the first list.Count buttons is picked
	/// and snapped up, and the first list.Count buttons are recolored. Finally the picked button's
	/// color is broadcast.
	/// </summary>
	void onUp(List<Color> list)
	{
		transform.GetComponent<tk2dUIScrollableArea>().SetScrollPercentWithoutEvent(0);
		isLow = false;
		transform.DOKill();
		transform.DOLocalMoveY(savePosY, 0.5f).SetEase(Ease.OutBack);

		//random checked
		int temp = Random.Range(1, list.Count + 1);		
		if(currentButton){
			currentButton.transform.DOKill();
			currentButton.transform.DOLocalMoveY(posY1, 0.01f);
			currentButton.transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().Play("pt" + Random.Range(1, 4));
			string tx = "pt" + Random.Range(1, 4);
			currentButton.transform.Find("face").GetComponent<tk2dSpriteAnimator>().PlayFromFrame(tx, Random.Range(1, 25));
			currentButton.transform.Find("s").GetComponent<tk2dSprite>().SetSprite("pen3_1");
			hand.SetActive(false);
			star.SetActive(false);
			saveButton = null;            
			currentButton = null;
		}
		// Any parked selection is dropped: a new color set replaces whatever eraser or normal mode
		// had saved.
		currentButton = buttons[temp - 1];
		saveButton = null;
		currentButton.transform.DOKill();
		// The new selection is placed at posY2 directly rather than tweened, so it is already up
		// while the panel slides in.
		currentButton.transform.localPosition = new Vector3(currentButton.transform.localPosition.x, posY2, -2);        
		currentButton.transform.Find("face").GetComponent<tk2dSpriteAnimator>().Resume();
		currentButton.transform.Find("mouse").GetComponent<tk2dSpriteAnimator>().Play("xz");
		currentButton.transform.Find("face").GetComponent<tk2dSpriteAnimator>().Play("xz");
		currentButton.transform.Find("s").GetComponent<tk2dSprite>().SetSprite("pen3_2");
		hand.SetActive(true);
		//change hand
		hand.transform.DOKill();
		hand.transform.parent = currentButton.transform;
		hand.transform.localPosition = new Vector3(0.161f, 0.02f, 0);
		// The rotation is reset to -5 before the yo-yo restarts, so the hand swings between -5 and
		// 5 degrees.
		hand.transform.localEulerAngles = new Vector3(0, 0, -5);
		hand.transform.DORotate(new Vector3(0, 0, 5), 1).SetLoops(-1, LoopType.Yoyo);
		//set star
		star.transform.parent = currentButton.transform.Find("face");
		star.transform.localPosition = new Vector3(0, 0, 0);
		star.transform.localScale = new Vector3(1, 1, 1);
		star.SetActive(true);
		//set position and color
		for (int i = 1; i <= buttons.Length; i++) {
			// Buttons beyond the list keep their previous colors but are marked uncolored, so
			// onNormal(true) drops them to posY3.
			if(i <= list.Count){
				isNormalColor[i - 1] = true;
				buttons[i - 1].GetComponent<tk2dSprite>().color = list[i - 1];
				buttons[i - 1].transform.Find("mask").GetComponent<tk2dSprite>().color = list[i - 1];
			}else{
				isNormalColor[i - 1] = false;
			}
			if (currentButton != buttons[i - 1]) 	
				buttons[i - 1].transform.localPosition = new Vector3(buttons[i - 1].transform.localPosition.x, posY1, -2);
		}
		// Read after the loop so the broadcast uses the color just assigned to the picked button,
		// which is always within the list.
		Color c = currentButton.GetComponent<tk2dSprite>().color;
		Messenger.Broadcast<Color>("color", c);
	}
	
	/// <summary>
	/// Gives every face a fresh random idle state with the same 7-in-11 freeze odds as init, then
	/// marks the panel lowered and slides it 2 units below savePosY. The selection, colors and
	/// isNormalColor are left as they are.
	/// </summary>
	void onDown()
	{
	
		int temp = 0;
		
		for (int i = 0; i <= buttons.Length - 1; i++) {
			
			temp = Random.Range(1, 12);
			string tx = "pt" + temp;
			if (temp >= 5) {
				
				tx = "pt" + Random.Range(1, 4);
				buttons[i].transform.Find("face").GetComponent<tk2dSpriteAnimator>().PlayFromFrame(tx, Random.Range(1, 18));
				buttons[i].transform.Find("face").GetComponent<tk2dSpriteAnimator>().Pause();
				buttons[i].transform.Find("face").GetComponent<tk2dSpriteAnimator>().SetFrame(Random.Range(1, 12));	
					
			} else {
				
				// Resume is needed because faces frozen by an earlier call would otherwise stay
				// paused.
				buttons[i].transform.Find("face").GetComponent<tk2dSpriteAnimator>().Resume();
				tx = "pt" + Random.Range(1, 4);
				
				buttons[i].transform.Find("face").GetComponent<tk2dSpriteAnimator>().PlayFromFrame(tx, Random.Range(1, 25));
			}
		}
	
		// Set before the tween so taps are ignored as soon as the panel starts moving down.
		isLow = true;
		transform.DOKill();
		transform.DOLocalMoveY(savePosY - 2, 0.5f);
	}
}
