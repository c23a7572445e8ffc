/*
 * A confirm box that, from Start, holds keyMonitor's CurrentReceiver so Escape reaches it as
 * close, and keeps the earlier receiver to hand back. initDelegate sets the type and the callback;
 * for "xiuxi" the quit button is hidden and close reports "quit". onCallBack runs once, gives the
 * receiver back only if this panel still holds it, and passes "1" or "0" from IsPay as the second
 * argument.
 */
using UnityEngine;

//============
//退出 / 返回 / 休息 提示框
//type: "tuichu" 退出游戏, "fanhui" 离开画, "xiuxi" 休息提醒
//============
public class PanelExit : MonoBehaviour {

	public GameObject buttonClose;
	public GameObject buttonQuit;

	private GameObject callback;
	private string type = string.Empty;
	private bool isDone = false;

	// Use this for initialization
	void Start () {
		setCurrentGO ();
	}

	// Update is called once per frame
	void Update () {
	}

	void setCurrentGO () {
		// If the callback already ran before Start, the panel does not take a receiver it would
		// never give back.
		if (isDone) {
			return;
		}
		callback = keyMonitor.getInstance ().CurrentReceiver;
		keyMonitor.getInstance ().CurrentReceiver = this.gameObject;
	}

	void onKeyCode (KeyCode kc) {
		if (kc == KeyCode.Escape) {
			onButtonClose ();
		}
	}

	public void initDelegate (string type, panelClose cb) {
		this.type = type;
		PanelCloseCallBack = cb;
		if (type.Equals ("xiuxi")) {
			buttonQuit.SetActive (false);
		} else {
			buttonQuit.SetActive (true);
		}
	}

	void onButtonClose () {
		AudioManagerScript.getInstance ().playButton ();
		if (type.Equals ("xiuxi")) {
			onCallBack ("quit");
		} else {
			onCallBack ("close");
		}
	}

	void onButtonQuit () {
		AudioManagerScript.getInstance ().playButton ();
		onCallBack ("quit");
	}

	void onCallBack (string paras) {
		if (isDone) {
			return;
		}
		isDone = true;
		if (keyMonitor.getInstance ().CurrentReceiver == this.gameObject) {
			keyMonitor.getInstance ().CurrentReceiver = callback;
		}
		string paras2 = ADControl.getInstance ().IsPay ? "1" : "0";
		if (PanelCloseCallBack != null) {
			PanelCloseCallBack (paras, paras2);
		}
		PanelCloseCallBack = null;
	}

	public delegate void panelClose (string paras, string paras2);

	public event panelClose PanelCloseCallBack;
}
