/*
 * Shows a native ad panel for about three seconds and then closes itself. initDelegate measures
 * the screen rectangle between the pLeft and pTop markers, asks the Android activity to show a
 * native view there, schedules onButtonClose after 3 seconds, and registers onCallBack with
 * ADControl. When ADControl delivers image blocks, the panel shows one as a sprite and moves to
 * the next every 4 seconds. On ABANDON with no blocks, it instead asks AndroidControl to draw the
 * native ad in the same rectangle. onButtonClose undoes the setup: it stops the cycling, hands key
 * input back, unregisters from ADControl and fires the close event once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class PanelLoading : MonoBehaviour
{
	public GameObject pLeft;
	public GameObject pTop;

	/// <summary>
	/// Key receiver that was active before this panel opened; onButtonClose restores it.
	/// </summary>
	GameObject callback;

	/// <summary>
	/// Set once an ad is on screen; after that, onCallBack ignores further notifications, so the
	/// shown ad is not replaced.
	/// </summary>
	bool isHaveNative;
	List<NativeInfoBlock> localNibs;

	public int nativeCurrentIndex = 0;
	int nativeMax;
	public GameObject image;
	public GameObject ad;
	public GameObject ad_kuang;
	/// <summary>
	/// Gates SafeCall: calls to the activity happen only on Android and only when this is true.
	/// </summary>
	public static bool isSDK = false;

	// Use this for initialization
	void Start ()
	{
		setCurrentGO ();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void setCurrentGO ()
	{
		// The previous receiver must be saved before this object takes over, otherwise
		// onButtonClose would hand keys back to this panel.
		callback = keyMonitor.getInstance ().CurrentReceiver;
		keyMonitor.getInstance ().CurrentReceiver = this.gameObject;
	}
	
	void onKeyCode (KeyCode kc)
	{
		if (kc == KeyCode.Escape) {
		}

	}
	
	public void initDelegate (panelClose cb)
	{
		// pLeft gives the origin and pTop the opposite corner, both in screen pixels; e.g. left at
		// (100,200) and top at (500,425) give x=100, y=200, width 400, height 225.
		Vector3 left = Camera.main.WorldToScreenPoint (pLeft.transform.position);
		Vector3 top = Camera.main.WorldToScreenPoint (pTop.transform.position);
		
		int x = (int)left.x;
		
		int y = (int)left.y;
		
		int width = (int)(top.x - left.x);
		int height = (int)(top.y - left.y);
		
		SendShowNative (x, y, width, height);
		PanelCloseCallBack = cb;
		// The panel closes after 3 seconds no matter what ADControl reports.
		this.Invoke ("onButtonClose", 3);
		ADControl.getInstance ().showNativeDelegate (new ADControl.nativeDelegate (onCallBack), true);
	}
	
	void onCallBack (ADSTATE ads, List<NativeInfoBlock> nibs)
	{
		if (!isHaveNative) {
			if (ads == ADSTATE.SHOW) {
				if (nibs != null && nibs.Count > 0) {
					localNibs = nibs;
					nativeMax = nibs.Count;
					
					int index = -1;
					// Picks the first block not yet marked isShow; e.g. flags true,false,false
					// give index 1. If every block is already shown, a random index in [0,
					// nativeMax) is used.
					for (int i=1; i<=nativeMax; i++) {
						if (!localNibs [i - 1].isShow) {
							index = i - 1;
							break;
						}
					}
								
					if (index != -1) {
						nativeCurrentIndex = index;
					} else {
						nativeCurrentIndex = UnityEngine.Random.Range (0, nativeMax); 
					}
					
					onChangeImage (nativeCurrentIndex);
					onStartScroll ();
				}
			} else if (ads == ADSTATE.FAILED || ads == ADSTATE.CLOSE) {
				
			} else if (ads == ADSTATE.ABANDON && nibs == null) {
				// No images arrived, so the sprite is shown at the fixed 7.35 x 4.13 scale with
				// its button disabled (collider size works out to 1 x 1). The ad itself is drawn
				// natively over the same screen rectangle.
				isHaveNative = true;
				image.SetActive (true);
				image.GetComponent<tk2dButton> ().enabled = false;
				
				float nativeSizeWidth = 7.35f;
				float nativeSizeHeight = 4.13f;
				image.transform.localScale = new Vector3 (nativeSizeWidth, nativeSizeHeight, 1);
				image.GetComponent<BoxCollider> ().size = new Vector2 (7.35f / nativeSizeWidth, 4.13f / nativeSizeHeight);
				
				Vector3 left = Camera.main.WorldToScreenPoint (pLeft.transform.position);
				Vector3 top = Camera.main.WorldToScreenPoint (pTop.transform.position);
				int x = (int)left.x;
				int y = (int)left.y;
				int width = (int)(top.x - left.x);
				int height = (int)(top.y - left.y);
				AndroidControl.ShowNativeAndroid (x, y, width, height);
			}
		}
	}
	
	void onChangeImage (int targetIndex)
	{
		isHaveNative = true;
		image.SetActive (true);
		
		// Scale fits the texture into a 735 x 413 pixel frame; e.g. a 1470-pixel-wide texture gets
		// x scale 0.5. The collider size is divided by the same scale, so after scaling it still
		// spans 7.35 x 4.13.
		float nativeSizeWidth = 735.0f / localNibs [targetIndex].image.texture.width;
		float nativeSizeHeight = 413.0f / localNibs [targetIndex].image.texture.height;
		image.GetComponent<SpriteRenderer> ().sprite = localNibs [targetIndex].image;
		image.transform.localScale = new Vector3 (nativeSizeWidth, nativeSizeHeight, 1);
		image.GetComponent<BoxCollider> ().size = new Vector2 (7.35f / nativeSizeWidth, 4.13f / nativeSizeHeight);
		// An impression is reported for every image shown, including each step of the rotation.
		ADControl.getInstance ().showNativeAdReport (localNibs [targetIndex].index);
		
		ad.SetActive (true);
		// Puts the badge in the frame's bottom-right corner: 3.675 and 2.065 are half of 7.35 and
		// 4.13. With 100 pixels per unit, texture size / 200 is half the badge size.
		ad.transform.localPosition = new Vector3 (image.transform.localPosition.x + 3.675f - ad.GetComponent<SpriteRenderer> ().sprite.texture.width / 200f, image.transform.localPosition.y - 2.065f + ad.GetComponent<SpriteRenderer> ().sprite.texture.height / 200f, 0);
		
		ad_kuang.SetActive (true);
	}
	
	void onStartScroll ()
	{
		// The Z-scale tween serves as a 4-second timer. On completion it advances the index, wraps
		// to 0 at nativeMax, shows that block and schedules the next step.
		this.transform.DOScaleZ (1.00f, 4).OnComplete (delegate() {
			nativeCurrentIndex ++;
			if (nativeCurrentIndex >= nativeMax) {
				nativeCurrentIndex = 0;
			}				
			
			onChangeImage (nativeCurrentIndex);
			onStartScroll ();
		}
		);
	}

	
	void onButtonClose ()
	{
		// Killing the tween stops the rotation chain before the blocks are dropped.
		this.transform.DOKill ();
		
		localNibs = null;
		
		keyMonitor.getInstance ().CurrentReceiver = callback;
		ADControl.getInstance ().closeNativeDelegate (new ADControl.nativeDelegate (onCallBack));
		ADControl.getInstance ().refleshNative ();
		// The event is cleared after firing, so it fires at most once.
		if (PanelCloseCallBack != null) {
			PanelCloseCallBack ("close");
		}
		PanelCloseCallBack = null;
	}
	
	void onButtonImage ()
	{
		// Reports a click on the block currently displayed.
		ADControl.getInstance ().clickNativeAdReport (localNibs [nativeCurrentIndex].index);
	}

	void SendShowNative (int startX, int startY, int width, int height)
	{
		SafeCall ("showNative", startX, startY, width, height);
	}
	
	void SendCloseNative ()
	{
		SafeCall ("closeNative");
	}
	void SafeCall (string method, params object[] args)
	{
		// Calls the named method with args on the current Android activity.
		if (Application.platform == RuntimePlatform.Android && isSDK) {
			AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");
			jo.Call (method, args);
		}
	}
	public delegate void panelClose (string para);
	
	public event panelClose PanelCloseCallBack;
	

}
