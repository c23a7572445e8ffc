/*
 * Runs a payment panel: it shows the price and a contact line, then gates payment behind a
 * number-matching challenge. Pressing Pay shows up2, which lists four random target numbers and
 * ten buttons labelled with numeral characters. After four clicks, all hits send sendPay through
 * AndroidControl; any miss returns to up1. Results come back by object name to onPayResult, or to
 * onCheckResult after a checkPay query started by Done or by resuming the app. Success marks
 * ADControl as paid and fires the close event with "1".
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PanelPay : MonoBehaviour
{

	public Color wordColor;
	public GameObject buttonClose;
	public GameObject buttonDone;
	public GameObject buttonPay;
	public GameObject check;
	public GameObject up1;
	public GameObject up2;

	public GameObject value;

	public GameObject[] word;

	/// <summary>
	/// Key receiver that was active before this panel; it is restored whenever the panel closes.
	/// </summary>
	public GameObject callback;

	/// <summary>
	/// Per-round counters, reset by onRefleshUp2.
	/// </summary>
	int rightCount = 0;
	int pressCount = 0;

	/// <summary>
	/// True from sendPay until a "done" or "netstate" result arrives. OnApplicationPause uses it to
	/// start a payment check when the app resumes.
	/// </summary>
	bool isSendPay = false;

	public AudioSource audio;

	public GameObject qq;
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
		callback = keyMonitor.getInstance ().CurrentReceiver;
		keyMonitor.getInstance ().CurrentReceiver = this.gameObject;
	}
	
	void onKeyCode (KeyCode kc)
	{
		if (kc == KeyCode.Escape) {
		}
		
	}
	
	public void initDelegate (string t, string t2, panelClose cb)
	{

		if (Exchange.effectSound == 1) {
			audio.Play ();
		}
		// t is logged as the statistic for where the panel was opened from.
		AndroidControl.Statistics ("PayPanelFrom", t);
		PanelCloseCallBack = cb;
		
		value.GetComponent<TextMesh> ().text = ADControl.getInstance ().PayValue + "元";
		qq.GetComponent<TextMesh>().text="客服QQ:"+ADControl.getInstance ().PayQQ+"    用户ID:"+ADControl.getInstance ().PayUserID;
	}
	
	void onCallBack (ADSTATE ads, List<NativeInfoBlock> nibs)
	{
		
	}
	
	void onButtonClose ()
	{
		AudioManagerScript.getInstance ().playButton ();
		keyMonitor.getInstance ().CurrentReceiver = callback;
		if (PanelCloseCallBack != null) {
			// "0" means the panel was closed without payment; the success paths pass "1".
			PanelCloseCallBack ("close","0");
		}
		PanelCloseCallBack = null;
	}
	
	void onButtonPay ()
	{
		AudioManagerScript.getInstance ().playButton ();
		// Switches to the challenge and deals a fresh round.
		up1.SetActive (false);
		up2.SetActive (true);
		onRefleshUp2 ();
	}
	
	void onClickWord (tk2dUIItem item)
	{
		AudioManagerScript.getInstance ().playButton ();
		// Disabling the collider keeps a word from being pressed twice in one round.
		item.GetComponent<BoxCollider> ().enabled = false;
		item.GetComponent<TextMesh> ().color = wordColor;
		item.transform.DOScale (new Vector3 (0.08f, 0.08f, 1), 0.1f).SetLoops (2, LoopType.Yoyo);
		
		// A press is a hit if the button's name (its number) equals any of the targets t1 to t4.
		// The targets are distinct, so one press adds at most one hit.
		for (int i=1; i<=4; i++) {
			if (item.gameObject.name.Equals (up2.transform.Find ("t" + i).GetComponent<TextMesh> ().text)) {
				rightCount ++;
				break;
			}
		}
		
		pressCount ++;
		// The round is judged after exactly four presses. Success needs all four to be hits;
		// otherwise a toast is shown and the panel returns to up1.
		if (pressCount == 4) {
			if (rightCount == 4) {
				AndroidControl.Statistics ("PayPanelCheck", "success");
				up2.SetActive (false);
				up1.SetActive (true);
				isSendPay = true;
				buttonDone.SetActive(false);
				buttonPay.SetActive (false);
				buttonClose.SetActive (false);
				check.SetActive (true);
				check.GetComponent<TextMesh> ().text = "支付中";
				
				check.transform.Find ("circle").transform.DOKill ();
				check.transform.Find ("circle").transform.localEulerAngles = Vector3.zero;
				// The spinner loops forever (-1) while the payment is pending.
				check.transform.Find ("circle").transform.DOLocalRotate (new Vector3 (0, 0, -360), 2, RotateMode.FastBeyond360).SetLoops (-1, LoopType.Restart);
				
				// Passes this object's name and "onPayResult" so the Android side can deliver the
				// result to onPayResult.
				AndroidControl.SafeCall ("sendPay", this.gameObject.name, "onPayResult", ADControl.getInstance ().PayValue);
				
			} else {
				AndroidControl.Statistics ("PayPanelCheck", "fail");
				up2.SetActive (false);
				up1.SetActive (true);
				AndroidControl.Toast ("验证失败");
			}
		}
	}
	
	void onRefleshUp2 ()
	{
		pressCount = 0;
		rightCount = 0;
		// Draws four distinct numbers from 1 to 10 without replacement, e.g. 3, 7, 1, 9. The
		// player must then click the buttons named with those numbers, in any order.
		List<int> num1 = new List<int> ();
		for (int i=1; i<=10; i++) {
			num1.Add (i);
		}
		for (int i=1; i<=4; i++) {
			int r = Random.Range (0, num1.Count);
			up2.transform.Find ("t" + i).GetComponent<TextMesh> ().text = num1 [r].ToString ();
			num1.RemoveAt (r);
		}
		
		List<int> num2 = new List<int> ();
		for (int i=1; i<=10; i++) {
			num2.Add (i);
		}
		// Shuffles 1 to 10 across the ten buttons. Each button's name holds its number and its
		// text shows the matching numeral character. Colour and collider are reset from the
		// previous round.
		for (int i=1; i<=10; i++) {
			int r = Random.Range (0, num2.Count);
			int beishu = num2 [r];
			word [i - 1].transform.name = beishu.ToString ();
			
			word [i - 1].GetComponent<BoxCollider> ().enabled = true;
			word [i - 1].GetComponent<TextMesh> ().color = Color.white;
			if (beishu == 1) {
				word [i - 1].GetComponent<TextMesh> ().text = "一";
			} else if (beishu == 2) {
				word [i - 1].GetComponent<TextMesh> ().text = "二";
			} else if (beishu == 3) {
				word [i - 1].GetComponent<TextMesh> ().text = "三";
			} else if (beishu == 4) {
				word [i - 1].GetComponent<TextMesh> ().text = "四";
			} else if (beishu == 5) {
				word [i - 1].GetComponent<TextMesh> ().text = "五";
			} else if (beishu == 6) {
				word [i - 1].GetComponent<TextMesh> ().text = "六";
			} else if (beishu == 7) {
				word [i - 1].GetComponent<TextMesh> ().text = "七";
			} else if (beishu == 8) {
				word [i - 1].GetComponent<TextMesh> ().text = "八";
			} else if (beishu == 9) {
				word [i - 1].GetComponent<TextMesh> ().text = "九";
			} else if (beishu == 10) {
				word [i - 1].GetComponent<TextMesh> ().text = "十";
			}
			num2.RemoveAt (r);
		}
	}
	
	void onButtonDone ()
	{
		AudioManagerScript.getInstance ().playButton ();
		buttonDone.SetActive(false);
		buttonPay.SetActive (false);
		buttonClose.SetActive (false);
		check.SetActive (true);
		check.GetComponent<TextMesh> ().text = "查询中";
		
		check.transform.Find ("circle").transform.DOKill ();
		check.transform.Find ("circle").transform.localEulerAngles = Vector3.zero;
		int checkCount = 0;
		// OnStepComplete fires at the end of each 2-second turn. checkCount limits checkPay to the
		// first turn, so one query goes out 2 seconds after the press while the spinner keeps
		// turning.
		check.transform.Find ("circle").transform.DOLocalRotate (new Vector3 (0, 0, -360), 2, RotateMode.FastBeyond360).SetLoops (-1, LoopType.Restart).OnStepComplete (delegate() {
			
		checkCount++;
		if(checkCount==1){
		AndroidControl.SafeCall ("checkPay", this.gameObject.name, "onCheckResult", ADControl.getInstance ().PayValue);
		}
		
		}
		);
	}
	
	void onCheckResult (string rs)
	{
		// "done" records payment, restores key input and closes with "1". "none" and any other
		// text restore the buttons, with a fixed toast or the raw text.
		if (rs.Equals ("done")) {
			ADControl.getInstance ().IsPay = true;
			ADControl.getInstance ().IsShowPay = false;
			AndroidControl.Toast ("支付成功");
			keyMonitor.getInstance ().CurrentReceiver = callback;
			if (PanelCloseCallBack != null) {
				PanelCloseCallBack ("close","1");
			}
			PanelCloseCallBack = null;
		} else if (rs.Equals ("none")) {
			AndroidControl.Toast ("无支付记录");
			check.SetActive (false);
			buttonDone.SetActive(true);
			buttonPay.SetActive (true);
			buttonClose.SetActive (true);
		} else {
			AndroidControl.Toast (rs);
			check.SetActive (false);
			buttonDone.SetActive(true);
			buttonPay.SetActive (true);
			buttonClose.SetActive (true);
		}
	}
	
	void onPayResult (string rs)
	{
		// Same success handling as onCheckResult; isSendPay is also cleared so resuming the app
		// does not start a check.
		if (rs.Equals ("done")) {
			isSendPay = false;
			ADControl.getInstance ().IsPay = true;
			ADControl.getInstance ().IsShowPay = false;
			AndroidControl.Toast ("支付成功");
			keyMonitor.getInstance ().CurrentReceiver = callback;
			if (PanelCloseCallBack != null) {
				PanelCloseCallBack ("close","1");
			}
			PanelCloseCallBack = null;
		} else if (rs.StartsWith ("netstate")) {
			isSendPay = false;
			AndroidControl.Toast (rs.Replace ("netstate_", ""));
			check.SetActive (false);
			buttonDone.SetActive(true);
			buttonPay.SetActive (true);
			buttonClose.SetActive (true);
		}
	}
	
	void OnApplicationPause (bool paused)
	{
		// Only on resume after a sendPay with no answer, this runs the same check flow as
		// onButtonDone.
		if (isSendPay) {
			if (!paused) {
				isSendPay = false;
	
	buttonDone.SetActive(false);
	buttonPay.SetActive (false);
	buttonClose.SetActive (false);
	check.SetActive (true);
	check.GetComponent<TextMesh> ().text = "查询中";
	
	check.transform.Find ("circle").transform.DOKill ();
	check.transform.Find ("circle").transform.localEulerAngles = Vector3.zero;
	int checkCount = 0;
	check.transform.Find ("circle").transform.DOLocalRotate (new Vector3 (0, 0, -360), 2, RotateMode.FastBeyond360).SetLoops (-1, LoopType.Restart).OnStepComplete (delegate() {
	
	checkCount++;
	if(checkCount==1){
	AndroidControl.SafeCall ("checkPay", this.gameObject.name, "onCheckResult", ADControl.getInstance ().PayValue);
	}
	
	}
	);
}
		}
	}
	/// <summary>
	/// para is "close"; rs is "1" after payment and "0" when closed without it.
	/// </summary>
	public delegate void panelClose (string para,string rs);
	
	public event panelClose PanelCloseCallBack;
}
