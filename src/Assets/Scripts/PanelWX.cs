/*
 * A pop-up that takes keyMonitor's key receiver in initDelegate rather than in Start, and resets
 * isDone there, so each initDelegate starts a new round that ends in one callback of "close" or
 * "click". With isForceOpen the close button is hidden, and Escape then does nothing because
 * onKeyCode checks that button. The earlier receiver is given back only if this panel still holds
 * it.
 */
using UnityEngine;

//============
//小程序弹框 (地图)
//============
public class PanelWX : MonoBehaviour {

	public GameObject buttonClose;

	private GameObject callback;
	private bool isDone = false;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	void setCurrentGO () {
		callback = keyMonitor.getInstance ().CurrentReceiver;
		keyMonitor.getInstance ().CurrentReceiver = this.gameObject;
	}

	void onKeyCode (KeyCode kc) {
		if (kc == KeyCode.Escape) {
			if (buttonClose.activeSelf) {
				onButtonClose ();
			}
		}
	}

	public void initDelegate (panelClose cb, string from, bool isForceOpen) {
		isDone = false;
		PanelCloseCallBack = cb;
		buttonClose.SetActive (!isForceOpen);
		setCurrentGO ();
	}

	void onButtonClose () {
		AudioManagerScript.getInstance ().playButton ();
		onCallBack ("close");
	}

	void onButtonClick () {
		AudioManagerScript.getInstance ().playButton ();
		onCallBack ("click");
	}

	void onCallBack (string paras) {
		if (isDone) {
			return;
		}
		isDone = true;
		if (keyMonitor.getInstance ().CurrentReceiver == this.gameObject) {
			keyMonitor.getInstance ().CurrentReceiver = callback;
		}
		if (PanelCloseCallBack != null) {
			PanelCloseCallBack (paras);
		}
		PanelCloseCallBack = null;
	}

	public delegate void panelClose (string paras);

	public event panelClose PanelCloseCallBack;
}
