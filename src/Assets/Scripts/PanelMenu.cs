/*
 * Runs the menu scene. It claims Escape, applies the saved sound flags, shows a top banner, and
 * subscribes to ADControl and MainJson events that reveal home buttons, open rest or pay panels
 * and fill the buttonWX tile. Each modal follows one pattern: hide the banner, set IsCanShowRest
 * false and IsShow true, and instantiate the panel. Its close callback then clears IsShow,
 * restores the other flags and destroys it. onStart and a successful onMiniGame remove the
 * ADControl subscriptions before the menu is left.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class PanelMenu : MonoBehaviour {

	public GameObject panelExitInstantiate;
	public GameObject bgSound;
	public GameObject effectSound;
	public GameObject start;
	public GameObject bg;
	public GameObject role1;
	public GameObject role2; 
	public GameObject buttonIcon;
	public GameObject buttonParent;
	public GameObject buttonOma;
	public GameObject buttonApps;
	public GameObject panelPayInstantiate;
	public GameObject buttonPay;
	public GameObject buttonWX;

	static DG.Tweening.TweenCallback gc;

	protected void Start () {
		setCurrentGO();
		UIAlignment();
		init();

		// Needs an object tagged Android in the scene; it receives UTAshowTableScreen with
		// TableScreenEnum.HOME.
		GameObject.FindGameObjectWithTag("Android").SendMessage("UTAshowTableScreen",TableScreenEnum.HOME);
		ADControl.getInstance().IsCanShowRest = true;
		ADControl.getInstance().showBanner(ADALIGN.TOP);
		// Handlers accumulate on the ADControl singleton, so they must be removed before the scene
		// is left; onStart and onMiniGame do this.
		ADControl.getInstance().PanelRestShowCallBack += onPanelRestShow;
	}

	/// <summary>
	/// Opens a modal when ADControl requests it. Type xiuxi opens the exit panel in rest mode, and
	/// any other type opens the pay panel with str as its source.
	/// </summary>
	void onPanelRestShow(string type,string str){
		ADControl.getInstance().hideBanner(true);
		ADControl.getInstance().IsCanShowRest = false;
		ADControl.getInstance().IsShow = true;

		if(type.Equals("xiuxi")){
			GameObject panelExit = GameObject.Instantiate(panelExitInstantiate);
			panelExit.GetComponent<PanelExit>().initDelegate("xiuxi",new PanelExit.panelClose((string paras,string paras2) => {
				// A second argument of 1 hides the pay button whatever the close reason.
				if(paras2.Equals("1")){
					buttonPay.SetActive(false);
				}
				ADControl.getInstance().IsShow = false;
				// Only quit closes this rest panel and restores the banner and rest panels; other
				// results leave it open with IsShow already cleared.
				if(paras.Equals("quit")){
					ADControl.getInstance().showBanner(ADALIGN.TOP);
					ADControl.getInstance().IsCanShowRest = true;
					Destroy(panelExit);
				}
			}));
		}else{
			GameObject panelPay = GameObject.Instantiate(panelPayInstantiate);
			panelPay.GetComponent<PanelPay>().initDelegate(str,string.Empty,new PanelPay.panelClose((string paras,string paras2) => {
				ADControl.getInstance().IsShow = false;
				if(paras.Equals("close")){
					if(paras2.Equals("1")){
						buttonPay.SetActive(false);
					}
					// The banner comes back only when the pay panel was opened with backFromAD.
					if(str.Equals("backFromAD")){
						ADControl.getInstance().showBanner(ADALIGN.TOP);
					}
					ADControl.getInstance().IsCanShowRest = true;
					Destroy(panelPay);
				}
			}));
		}
	}
	protected void Update () {
	}
	/// <summary>
	/// Reached through keyMonitor's SendMessage once setCurrentGO has made this object the
	/// receiver; Escape opens the exit dialog.
	/// </summary>
	void onKeyCode(KeyCode kc){
		if(kc == KeyCode.Escape){
			onQuit();
		}
	}

	void setCurrentGO(){
		keyMonitor.getInstance().CurrentReceiver = this.gameObject;
	}

	void UIAlignment(){
		if(UIadaptation.getXY().x >= UIadaptation.getXY().y){
			float scale = UIadaptation.getOnly();
		}
	}

	/// <summary>
	/// Starts the idle pulse, applies the sound flags and hides all five home buttons until
	/// onHomeButton reveals them. It then subscribes to events and requests the JSON.
	/// </summary>
	void init(){

		ADControl.getInstance().initNative();

		// SetLoops(-1, Yoyo) pulses endlessly between the current scale and 1.1; onStart stops it
		// with DOKill.
		start.transform.DOScale(new Vector3(1.1f,1.1f,1f),1f).SetLoops(-1,LoopType.Yoyo);

		if(Exchange.bgSound == 1){
			AudioManagerScript.getInstance().playBG(true);
		}else{
			AudioManagerScript.getInstance().playBG(false);
		}
		if(Exchange.effectSound == 1){
			AudioManagerScript.getInstance().playEffectCommon(1);
			AudioManagerScript.getInstance().stopEffectCommon(2);
		}else{
			AudioManagerScript.getInstance().stopEffectCommon(2);
		}
		buttonIcon.SetActive(false);
		buttonParent.SetActive(false);
		buttonOma.SetActive(false);
		buttonApps.SetActive(false);
		buttonPay.SetActive(false);

		ADControl.getInstance().MiniGameCallBack += onMiniGame;
		ADControl.getInstance().HomeButtonCallBack += onHomeButton;
		// Must be added before GetJson, which invokes Callback synchronously when the data is
		// already loaded.
		MainJson.getInstance().Callback += onJsonCallBack;

		MainJson.getInstance().GetJson();
	}
	/// <summary>
	/// Toggles the music flag, saves it to PlayerPrefs under bgSound (which PreLoad reads at
	/// launch) and swaps the button sprite to match.
	/// </summary>
	void onButtonBg(){
		AudioManagerScript.getInstance().playButton();
		if(Exchange.bgSound == 1){
			Exchange.bgSound = 0;
		}else{
			Exchange.bgSound = 1;
		}
		if(Exchange.bgSound == 1){
			PlayerPrefs.SetInt("bgSound",1);
			AudioManagerScript.getInstance().playBG(true);
			bgSound.GetComponent<tk2dSprite>().SetSprite("ck_button_music");
		}else{
			PlayerPrefs.SetInt("bgSound",0);
			AudioManagerScript.getInstance().playBG(false);
			bgSound.GetComponent<tk2dSprite>().SetSprite("ck_button_music_mute");
		}
	}
	/// <summary>
	/// Toggles effects, starting or stopping common effect 1 at once, then saves effectSound and
	/// swaps the sprite.
	/// </summary>
	void onButtonEffect(){
		AudioManagerScript.getInstance().playButton();
		if(Exchange.effectSound == 1){
			AudioManagerScript.getInstance().stopEffectCommon(1);
			Exchange.effectSound = 0;
		}else{
			Exchange.effectSound = 1;
			AudioManagerScript.getInstance().playEffectCommon(1);
		}
		if(Exchange.effectSound == 1){
			PlayerPrefs.SetInt("effectSound",1);
			effectSound.GetComponent<tk2dSprite>().SetSprite("ck_button_effect");
		}else{
			PlayerPrefs.SetInt("effectSound",0);
			effectSound.GetComponent<tk2dSprite>().SetSprite("ck_button_effect_mute");
		}
	}

	/// <summary>
	/// Removes every handler first, so none fires after the scene changes. It then bounces the
	/// start button and loads home when the bounce completes.
	/// </summary>
	void onStart(){
		MainJson.getInstance().Callback -= onJsonCallBack;
		ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
		ADControl.getInstance().MiniGameCallBack -= onMiniGame;
		ADControl.getInstance().HomeButtonCallBack -= onHomeButton;

		start.transform.DOKill();
		// The bounce is relative to the current scale because DOKill stopped the idle pulse
		// partway; two 0.1 s yoyo halves return it to that scale.
		float startScale = start.transform.localScale.x;
		start.transform.DOScale(new Vector3(startScale * 1.1f,startScale * 1.1f,1f),0.1f).SetLoops(2,LoopType.Yoyo).OnComplete(() => {
			Application.LoadLevel("home");
		});
		AudioManagerScript.getInstance().playButton();
		// Disabling the collider stops a second tap from starting another bounce and load.
		start.GetComponent<BoxCollider>().enabled = false;
	}
	/// <summary>
	/// Opens the exit panel in tuichu mode: close restores the banner and rest panels, while quit
	/// destroys ADControl and exits the app.
	/// </summary>
	void onQuit(){
		AudioManagerScript.getInstance().playButton();

		ADControl.getInstance().hideBanner(true);
		ADControl.getInstance().IsCanShowRest = false;
		ADControl.getInstance().IsShow = true;


		GameObject panelExit = GameObject.Instantiate(panelExitInstantiate);
		panelExit.GetComponent<PanelExit>().initDelegate("tuichu",new PanelExit.panelClose((string paras,string paras2) => {
			if(paras2.Equals("1")){
				buttonPay.SetActive(false);
			}
			ADControl.getInstance().IsShow = false;
			if(paras.Equals("close")){
				ADControl.getInstance().showBanner(ADALIGN.TOP);
				ADControl.getInstance().IsCanShowRest = true;
				Destroy(panelExit);
			}else if(paras.Equals("quit")){
				ADControl.getInstance().Destroy();
				Application.Quit();
			}
		}));
	}
	/// <summary>
	/// On success, releases the Escape receiver, stops effect 1 and drops the three ADControl
	/// subscriptions; the MainJson callback stays subscribed.
	/// </summary>
	void onMiniGame(string str){
		if(str.Equals("success")){
			keyMonitor.getInstance().CurrentReceiver = null;
			AudioManagerScript.getInstance().stopEffectCommon(1);
			ADControl.getInstance().MiniGameCallBack -= onMiniGame;
			ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
			ADControl.getInstance().HomeButtonCallBack -= onHomeButton;
		}
	}
	/// <summary>
	/// Dispatches on buttonName. Most cases read obs[0] as a string where 1 means on, while
	/// leftBottom expects a Sprite; the string cases cast without a null check.
	/// </summary>
	void onHomeButton(string buttonName , object[] obs){
		if (buttonName.Equals ("leftTop") && ((string)obs [0]).Equals ("1")) {
			buttonParent.SetActive (true);
		}
		if (buttonName.Equals ("rightTop") && ((string)obs [0]).Equals ("1")) {
			buttonOma.SetActive (true);
		}
		if (buttonName.Equals ("rightBottom") && ((string)obs [0]).Equals ("1")) {
			buttonApps.SetActive (true);
		}
		if (buttonName.Equals ("leftBottom") && obs != null) {
			Sprite sprite = obs [0] as Sprite;
			buttonIcon.SetActive (true);
			// Scale is 90 divided by each texture dimension: a 180×45 texture gives (0.5, 2, 1).
			float dw = 90f / sprite.texture.width;
			float dh = 90f / sprite.texture.height;
			buttonIcon.transform.Find ("sprite").GetComponent<SpriteRenderer> ().sprite = sprite;
			buttonIcon.transform.Find ("sprite").transform.localScale = new Vector3 (dw, dh, 1);
		}
		// A value of 0 stops both common effects; a value of 1 only sets the flag and starts
		// nothing.
		if (buttonName.Equals ("effect")) {
			if (((string)obs [0]).Equals ("1")) {
				Exchange.effectSound = 1;
			} else {
				Exchange.effectSound = 0;

				AudioManagerScript.getInstance ().stopEffectCommon (1);
				AudioManagerScript.getInstance ().stopEffectCommon (2);
			}
		}
		if (buttonName.Equals ("bg")) {
			if (((string)obs [0]).Equals ("1")) {
				Exchange.bgSound = 1;
				AudioManagerScript.getInstance ().playBG (true);
			} else {
				Exchange.bgSound = 0;
				AudioManagerScript.getInstance ().playBG (false);
			}
		}
		if (buttonName.Equals ("rightTop2")) {
			if (((string)obs [0]).Equals ("1")) {
				// The pay button appears only when IsPay is false and IsShowPay is true.
				if (!ADControl.getInstance ().IsPay && ADControl.getInstance ().IsShowPay) {
					buttonPay.SetActive (true);
				}
			} else {
				buttonPay.SetActive (false);
			}
		}
	}

	void showGameCenter(){
		AudioManagerScript.getInstance().playButton();
		ADControl.getInstance ().ShowGameCenter ();
	}
	void showGameRecommend(){
		AudioManagerScript.getInstance().playButton();
		ADControl.getInstance ().ShowGameRecommend ();
	}
	void showIconAD(){
		AudioManagerScript.getInstance().playButton();
		ADControl.getInstance ().ShowIconAD ();
	}
	void showParentsCenter(){
		AudioManagerScript.getInstance().playButton();
		ADControl.getInstance ().ShowParentsCenter ();
	}
	/// <summary>
	/// Same modal pattern with source homeButton; here the banner is always restored on close.
	/// </summary>
	void onShowPay(){
		AudioManagerScript.getInstance().playButton();


		ADControl.getInstance().hideBanner(true);
		ADControl.getInstance().IsCanShowRest = false;
		ADControl.getInstance().IsShow = true;


		GameObject panelPay = GameObject.Instantiate(panelPayInstantiate);
		panelPay.GetComponent<PanelPay>().initDelegate("homeButton",string.Empty,new PanelPay.panelClose((string paras,string paras2) => {
			ADControl.getInstance().IsShow = false;
			if(paras.Equals("close")){
				if(paras2.Equals("1")){
					buttonPay.SetActive(false);
				}
				ADControl.getInstance().showBanner(ADALIGN.TOP);
				ADControl.getInstance().IsCanShowRest = true;
				Destroy(panelPay);
			}
		}));
	}

	/// <summary>
	/// Picks one wxList entry uniformly. rand is drawn from 1 to Count and decremented for each
	/// entry, so with four entries Random.Range(1,5) returns 1–4 and a 3 selects the third pair
	/// enumerated. An empty list leaves the tile unset.
	/// </summary>
	void onJsonCallBack(State s){
		if (s == State.SUCCESS) {
			if (ADControl.getInstance ().wxList != null) {
				int rand = UnityEngine.Random.Range (1, ADControl.getInstance ().wxList.Count + 1);
				foreach (KeyValuePair<int,ADControl.WXxcxClass> kv in ADControl.getInstance().wxList) {
					rand -= 1;
					if (rand == 0) {
						ADControl.WXxcxClass tempWXCLass = kv.Value;
						buttonWX.GetComponent<Tile> ().set (tempWXCLass.id, tempWXCLass.pic1,tempWXCLass.path, kv.Key);
						break;
					}
				}
			}
		}
	}
	/// <summary>
	/// Saves the click in PlayerPrefs under the tile id and marks the entry at listID as clicked.
	/// It then logs wxClick with ShowType plus _home and opens the tile's id and path through
	/// AndroidControl.
	/// </summary>
	void showWX(){
		PlayerPrefs.SetInt (buttonWX.GetComponent<Tile> ().id, 1);
		ADControl.getInstance ().wxList [buttonWX.GetComponent<Tile> ().listID].isClick = true;
		AndroidControl.Statistics ("wxClick", ADControl.getInstance ().ShowType + "_home");
		AndroidControl.OpenS (buttonWX.GetComponent<Tile> ().id, buttonWX.GetComponent<Tile> ().path);
	}
	void onTileDone(){
	}
}
