/*
 * A popup offering two scenes. init names each button after its array entry minus the first six
 * characters and plays the animation of that name. Pressing a button logs a statistic, sets
 * Exchange.CanvasName, unlocks the screen, and loads colorGame plus that name once the loading
 * panel closes. The popup takes over Escape from the previous receiver and hands it back in
 * onClose.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class PanelMenuPush : MonoBehaviour {

	public GameObject panelLoadingInstantiate;
	public GameObject button1;
	public GameObject button2;

	private GameObject caller;

	public void Start () {
		UIAlignment();
		setCurrentGO();
	}
	void Update () {
	}

	void onKeyCode(KeyCode kc){
		if(kc == KeyCode.Escape){
			onClose();
		}
	}

	/// <summary>
	/// The previous receiver is saved so that onClose can restore it and Escape returns to the
	/// screen that opened this popup.
	/// </summary>
	void setCurrentGO(){
		caller = keyMonitor.getInstance().CurrentReceiver;
		keyMonitor.getInstance().CurrentReceiver = this.gameObject;
	}
	void UIAlignment(){
	}
	void init(string[] array){
		// Needs at least two entries of six or more characters; an entry abcdef12 yields 12, used
		// as clip name, object name and scene suffix.
		string s1 = array[0].Substring(6,array[0].Length - 6);
		button1.GetComponent<tk2dSpriteAnimator>().Play(s1);
		button1.gameObject.name = s1;
		string s2 = array[1].Substring(6,array[1].Length - 6);
		button2.GetComponent<tk2dSpriteAnimator>().Play(s2);
		button2.gameObject.name = s2;
	}
	void onButton1(){
		UnityControl.Statistics("open_scene","scene"+button1.gameObject.name);
		Exchange.CanvasName = "Canvas" + button1.gameObject.name;
		AudioManagerScript.getInstance ().setEffectCanvas (null);
		// The effect canvas is cleared before unused assets are unloaded.
		Resources.UnloadUnusedAssets();
		LockScreen.getInstance().unlockAll();
		AudioManagerScript.getInstance().playButton();
		AudioManagerScript.getInstance().playCanvasButton(button1.gameObject.name);

		// Rest panels are switched off before the loading panel appears and are not switched back
		// on here.
		ADControl.getInstance().IsCanShowRest = false;
		GameObject panelLoad = GameObject.Instantiate(panelLoadingInstantiate);
		panelLoad.GetComponent<PanelLoading>().initDelegate(new PanelLoading.panelClose((paras) => {
			if(paras.Equals("close")){
				// The scene is loaded only when the loading panel reports close; other results
				// leave the popup in place.
				Application.LoadLevel("colorGame" + button1.gameObject.name);
			}
		}));

	}
	void onButton2(){
		UnityControl.Statistics("open_scene","scene"+button2.gameObject.name);
		Exchange.CanvasName = "Canvas" + button2.gameObject.name;
		AudioManagerScript.getInstance ().setEffectCanvas (null);
		Resources.UnloadUnusedAssets();
		LockScreen.getInstance().unlockAll();
		AudioManagerScript.getInstance().playButton();
		AudioManagerScript.getInstance().playCanvasButton(button2.gameObject.name);

		ADControl.getInstance().IsCanShowRest = false;
		GameObject panelLoad = GameObject.Instantiate(panelLoadingInstantiate);
		panelLoad.GetComponent<PanelLoading>().initDelegate(new PanelLoading.panelClose((paras) => {
			if(paras.Equals("close")){
				Application.LoadLevel("colorGame" + button2.gameObject.name);
			}
		}));
	}
	void onClose(){
		AudioManagerScript.getInstance().playButton();
		// Restoring the saved receiver before destroying this object keeps Escape routed to the
		// screen underneath.
		keyMonitor.getInstance().CurrentReceiver = caller;
		Destroy(this.gameObject);
	}
}
