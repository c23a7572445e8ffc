// Stand-in for the Android ad / pay / analytics SDK bridges (ADControl, AndroidControl, UnityControl, PanelVideo and their types): no ads, pay answers unpaid, analytics and toasts are printed.
using System.Collections.Generic;
using UnityEngine;
using MyJson;

// State reported by the ad SDK to a native-ad listener.
public enum ADSTATE
{
	SHOW,
	FAILED,
	CLOSE,
	ABANDON,
}

// Banner position.
public enum ADALIGN
{
	TOP,
}

// Screen the game reports to the "Android" object (interstitial request).
public enum TableScreenEnum
{
	HOME,
	MAP,
	PLAY_ALL_FROM_MAP,
	PLAY_PART,
	PLAY_ALL_FROM_PART,
}

// One native ad (never produced here).
public class NativeInfoBlock
{
	public bool isShow;
	public Sprite image;
	public int index;
}

// The ad / pay / mini-program SDK facade. No ads here; pay state starts unpaid.
public class ADControl
{
	private static ADControl instance = new ADControl();

	public static ADControl getInstance() { return instance; }

	private ADControl() { }

	public delegate void nativeDelegate(ADSTATE ads, List<NativeInfoBlock> nibs);
	public delegate void panelRestShowDelegate(string type, string str);
	public delegate void miniGameDelegate(string str);
	public delegate void homeButtonDelegate(string buttonName, object[] obs);

	// One WeChat mini-program entry of the online "xcx" list.
	public class WXxcxClass
	{
		public string id;
		public string pic1;
		public string pic2;
		public string path;
		public bool isClick;
		public bool isShow;
		public bool isForceOpen;
	}

	public event panelRestShowDelegate PanelRestShowCallBack;
	public event miniGameDelegate MiniGameCallBack;
	public event homeButtonDelegate HomeButtonCallBack;

	public Dictionary<int, WXxcxClass> wxList = new Dictionary<int, WXxcxClass>();

	public bool IsCanShowRest { get; set; }
	public bool IsShow { get; set; }
	public bool IsShowVideo { get { return false; } }
	public bool IsShowWX { get { return wxList != null && wxList.Count > 0; } }
	public int VideoPercent { get { return 0; } }
	public bool IsPay { get; set; }
	public bool IsShowPay { get; set; } = true;   // pay is offered (the menu may show its pay button); it still answers unpaid
	public string PayValue { get { return "6"; } }
	public string PayQQ { get { return "800000000"; } }
	public string PayUserID { get { return "0"; } }
	public string ShowType { get { return "local"; } }

	// --- banner / native / video: no ads
	public void showBanner(ADALIGN align) { Host.Print("showBanner " + align); }
	public void hideBanner(bool isHide) { Host.Print("hideBanner"); }
	public void initNative() { }
	public void showNativeDelegate(nativeDelegate callback, bool isShow)
	{
		Host.Print("showNative none");
		if (callback != null) callback(ADSTATE.FAILED, null);
	}
	public void closeNativeDelegate(nativeDelegate callback) { }
	public void refleshNative() { }
	public void showNativeAdReport(int index) { }
	public void clickNativeAdReport(int index) { }
	public void initVideo() { }

	// --- WeChat mini-program list from the online JSON "xcx" array
	public void setWX(IList<IJsonNode> wxList)
	{
		Dictionary<int, WXxcxClass> list = new Dictionary<int, WXxcxClass>();
		foreach (IJsonNode node in wxList)
		{
			IDictionary<string, IJsonNode> dict = node.asDict();
			WXxcxClass wx = new WXxcxClass();
			wx.id = dict["id"].AsString();
			wx.pic1 = dict["pic1"].AsString();
			wx.pic2 = dict["pic2"].AsString();
			wx.path = dict["path"].AsString();
			wx.isForceOpen = dict["isForceOpen"].AsBool();
			wx.isClick = PlayerPrefs.GetInt(wx.id, 0) == 1;
			list[list.Count] = wx;
		}
		this.wxList = list;
	}

	// --- menu buttons
	public void ShowGameCenter() { Host.Print("ShowGameCenter"); }
	public void ShowGameRecommend() { Host.Print("ShowGameRecommend"); }
	public void ShowIconAD() { Host.Print("ShowIconAD"); }
	public void ShowParentsCenter() { Host.Print("ShowParentsCenter"); }

	public void Destroy() { Host.Print("ADControl.Destroy"); }

	// --- the SDK calling in (host `sdk` command, tests)
	public void onPanelRestShow(string type, string str)
	{
		Host.Print("sdk onPanelRestShow " + type + " " + str);
		if (PanelRestShowCallBack != null) PanelRestShowCallBack(type, str);
	}

	public void onMiniGame(string str)
	{
		Host.Print("sdk onMiniGame " + str);
		if (MiniGameCallBack != null) MiniGameCallBack(str);
	}

	public void onHomeButton(string buttonName, object[] obs)
	{
		Host.Print("sdk onHomeButton " + buttonName);
		if (HomeButtonCallBack != null) HomeButtonCallBack(buttonName, obs);
	}
}

// The Android bridge: a component of the object tagged "Android" plus static calls. Prints; pay answers unpaid.
public class AndroidControl : MonoBehaviour
{
	private static bool paid = false;

	// Test hook: after SetPaid(true) sendPay / checkPay answer "done".
	public static void SetPaid(bool isPaid) { paid = isPaid; }

	public void UTAshowTableScreen(TableScreenEnum screen) { Host.Print("UTAshowTableScreen " + screen); }

	public static void Statistics(string eventId, string label) { Host.Print("Statistics " + eventId + " " + label); }

	public static void ShowNativeAndroid(int x, int y, int width, int height)
	{
		Host.Print("ShowNativeAndroid " + x + " " + y + " " + width + " " + height);
	}

	public static void Toast(string msg) { Host.Print("Toast " + msg); }

	public static void OpenS(string id, string path) { Host.Print("OpenS " + id + " " + path); }

	// "sendPay"/"checkPay" (objectName, callbackName, value): the answer is sent to that object at the next frame.
	public static void SafeCall(string method, params object[] args)
	{
		Host.Print("SafeCall " + method + (args != null && args.Length > 0 ? " " + string.Join(" ", args) : ""));
		if ((method == "sendPay" || method == "checkPay") && args != null && args.Length >= 2)
		{
			string objectName = args[0] as string;
			string callbackName = args[1] as string;
			string answer = paid ? "done" : (method == "sendPay" ? "netstate_未开通支付" : "none");
			Host.Post(() =>
			{
				GameObject go = GameObject.Find(objectName);
				if (go != null) go.SendMessage(callbackName, answer);
				else Host.Print("SafeCall " + method + ": no object " + objectName);
			});
		}
	}
}

// Analytics.
public class UnityControl
{
	public static void Statistics(string eventId, string label) { Host.Print("Statistics " + eventId + " " + label); }

	public static void StatisticsTime(string eventId, string label, int value)
	{
		Host.Print("StatisticsTime " + eventId + " " + label + " " + value);
	}
}

// The rewarded-video panel: no video here, answers "failed".
public class PanelVideo : MonoBehaviour
{
	public delegate void panelClose(string rs);

	public void initDelegateAuto(panelClose cb)
	{
		Host.Print("PanelVideo failed");
		if (cb != null) cb("failed");
	}
}
