/*
 * Drives the scene-selection map. On Start it makes this object the key receiver, adapts the
 * scroll area to the screen, restores the saved scroll offset, starts looping decorative tweens
 * and subscribes to ADControl and MainJson events. Tapping a canvas button saves the scroll
 * offset, locks the screen, then downloads, XOR-decodes and loads that canvas's sound asset
 * bundle. When the loading panel closes, it loads the matching colorGame scene. Static Exchange
 * fields carry the chosen canvas between scenes, and both singleton subscriptions made in Start
 * are removed in onButton and onMenu before the scene is left.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class PanelHome : MonoBehaviour {

  public GameObject panelWX;

  public GameObject panelLoadingInstantiate;

  public GameObject panelExitInstantiate;

  public GameObject pushInstantiate;

  public GameObject bg;

  public GameObject b1;

  public GameObject b2;

  public GameObject w1;

  public GameObject w2;

  public GameObject boat;

  public GameObject[] buttons;

  public GameObject panelPayInstantiate;

  public GameObject panelVideoInstantiate;

  public GameObject buttonMore;


    /// <summary>
    /// Numeric suffix of the last tapped button name; the loading-panel delegate reads it later to
    /// pick the scene.
    /// </summary>
    private string canvasNum = "1";

    /// <summary>
    /// Canvas names handed to the push panel's init in Start.
    /// </summary>
    private string[] pushArray = new string[] { "Canvas21", "Canvas22" };

    // Use this for initialization
    void Start ()
        {

            // Makes this GameObject the keyMonitor receiver; Escape handling lives in onKeyCode.
            setCurrentGO();

            UIAlignment();

            AudioManagerScript.getInstance().stopHaha();
            AudioManagerScript.getInstance().playEffectCommon(2);
            AudioManagerScript.getInstance().stopEffectCommon(1);

            init();

            GameObject.FindGameObjectWithTag("Android").SendMessage("UTAshowTableScreen", TableScreenEnum.MAP);

            // Re-enables the rest-panel flag that onButton and the popup handlers clear, then
            // listens for ADControl rest-panel requests.
            ADControl.getInstance().IsCanShowRest = true;
            ADControl.getInstance().showBanner(ADALIGN.TOP);
            ADControl.getInstance().PanelRestShowCallBack += onPanelRestShow;

        MainJson.getInstance().Callback += onJsonCallBack;
        MainJson.getInstance().GetJson();

        // The More button is shown only when ADControl reports video, and it rocks to -62 degrees
        // and back forever.
        buttonMore.SetActive(ADControl.getInstance().IsShowVideo);
        buttonMore.transform.DOLocalRotate(new Vector3(0, 0, -62), 0.5f, RotateMode.Fast).SetLoops(-1, LoopType.Yoyo);
        GameObject push = Instantiate(pushInstantiate);
        push.SendMessage("init", pushArray);
    }

    /// <summary>
    /// Hides the banner and clears IsCanShowRest while a panel is open. Type "xiuxi" opens the exit
    /// panel; any other type opens the pay panel with str as its first argument.
    /// </summary>
    private void onPanelRestShow(string type, string str)
    {
        ADControl.getInstance().hideBanner(true);
        ADControl.getInstance().IsCanShowRest = false;
        ADControl.getInstance().IsShow = true;
        if (type.Equals("xiuxi"))
        {
            GameObject panelExit = Instantiate(panelExitInstantiate);
            // IsShow is cleared on any callback, but only "quit" restores the banner and rest flag
            // and destroys the panel.
            panelExit.GetComponent<PanelExit>().initDelegate("xiuxi", delegate (string paras, string paras2)
            {
                ADControl.getInstance().IsShow = false;
                if (paras.Equals("quit"))
                {
                    ADControl.getInstance().showBanner(ADALIGN.TOP);
                    ADControl.getInstance().IsCanShowRest = true;
                    Destroy(panelExit);
                }
            });
        }
        else
        {
            GameObject panelPay = Instantiate(panelPayInstantiate);

            panelPay.GetComponent<PanelPay>().initDelegate(str, string.Empty, delegate (string paras, string paras2)
            {
                ADControl.getInstance().IsShow = false;

                if (paras.Equals("close"))
                {
                    // The banner comes back only when the request's str was "backFromAD";
                    // otherwise it stays hidden after closing.
                    if(str.Equals("backFromAD"))
                    {
                        ADControl.getInstance().showBanner(ADALIGN.TOP);
                    }

                    ADControl.getInstance().IsCanShowRest = true;
                    Destroy(panelPay);
                }
            });
        }
    }
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Escape leaves for the menu scene through onMenu.
	/// </summary>
	private  void onKeyCode(KeyCode kc) {
		if (kc == KeyCode.Escape) {
			onMenu();
		}
	}

	private void setCurrentGO(){
		keyMonitor.getInstance ().CurrentReceiver = this.gameObject;
	}

    private void UIAlignment()
    {
		
        float screenAspect = UIadaptation.getXY().x;

        // Only when x is below y is the scroll area's visible length widened; otherwise nothing
        // changes.
        if (screenAspect >= UIadaptation.getXY().y)
        {
        }
        else
        {
            // Example: if getOnly() returns 0.8, multiple = 1 - 0.2*0.5 = 0.9, so
            // VisibleAreaLength grows by about 11 percent; a value of 1 leaves it unchanged.
            float multiple = 1 - (1 - UIadaptation.getOnly()) * 0.5f;

            gameObject.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength /= multiple;
        }
    }

    private void init()
    {
        ADControl.getInstance().initVideo();

        // Visits every button (i runs 1..Length, indexing i-1), enables its collider, and pulses
        // between scale 1 and 1.2 the one named like Exchange.CanvasName.
        for (int i = 1; i <= buttons.Length; i++)
        {
            buttons[i - 1].GetComponent<BoxCollider>().enabled = true;
            if (Exchange.CanvasName.Equals(buttons[i - 1].gameObject.name))
            {
                buttons[i-1].transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.6f).SetLoops(-1, LoopType.Yoyo);

            }
        }

        Exchange.CanvasDone = "Canvas0";

        float currx = 0;

        // -1 means no value saved, so the first visit starts at 0. onButton and onMenu store the
        // container's x offset here, so returning restores the scroll; a stored value of exactly
        // -1 also reads as unsaved.
        currx = PlayerPrefs.GetFloat("ck_scroll", -1);

        if (currx == -1)
        {
            gameObject.GetComponent<tk2dUIScrollableArea>().contentContainer.transform.localPosition = new Vector3(0, 0, 0);
        }
        else
        {
            gameObject.GetComponent<tk2dUIScrollableArea>().contentContainer.transform.localPosition = new Vector3( currx, 0, 0);


        }




        // b1, b2, w1 and w2 restart from their start positions after each pass; b2 waits 1 second
        // before its first pass.
        b1.transform.DOLocalMove(new Vector3(-10.01f, 0.44f,0), 5).SetLoops(-1, LoopType.Restart);
        b2.transform.DOLocalMoveX(-7.8f, 9).SetDelay(1f).SetLoops(-1, LoopType.Restart);

        w1.transform.DOLocalMoveX( -0.45f, 5).SetLoops(-1, LoopType.Restart);
        w2.transform.DOLocalMoveX(-0.41f, 8).SetLoops(-1, LoopType.Restart);

        // Tilting to -5 first makes the yoyo rotation swing between -5 and 5, while a relative
        // yoyo move bobs the boat 0.1 units.
        boat.transform.localEulerAngles = new Vector3(0, 0, -5);
        boat.transform.DOLocalRotate(new Vector3(0, 0, 5), 2.3f,RotateMode.Fast).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
         boat.transform.DOLocalMoveY(0.1f,0.6f).SetRelative().SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
    }



    void OnEnable()
    {

        // Added here and removed in OnDisable, so each enable cycle attaches onButton once per
        // button.
        for (int i = 1; i <= buttons.Length; i++)
        {
            buttons[i - 1].GetComponent<tk2dUIItem>().OnClickUIItem += onButton;

        }

    }


    void OnDisable()
    {
        for (int i = 1; i <= buttons.Length; i++)
        {
            buttons[i - 1].GetComponent<tk2dUIItem>().OnClickUIItem -= onButton;

        }

    }

    private void onButton(tk2dUIItem source)
    {
        // Drops the MainJson subscription and saves the scroll offset for init to restore on
        // return.
        MainJson.getInstance().Callback -= onJsonCallBack;
        PlayerPrefs.SetFloat("ck_scroll", gameObject.GetComponent<tk2dUIScrollableArea>().contentContainer.transform.localPosition.x);

        // Input stays locked until loadSound or LoadSoundAsset calls unlockAll.
        LockScreen.getInstance().lockAll();
        // Strips the 6-character "Canvas" prefix: "Canvas12" gives "12", which feeds statistics,
        // Exchange.CanvasName, the sound file and scene "colorGame12"; Int32.Parse throws on a
        // non-numeric rest.
        canvasNum = source.gameObject.name.Substring(6, source.gameObject.name.Length - 6);

        UnityControl.Statistics("open_scene", "scene" + canvasNum);

        Exchange.CanvasName = "Canvas" + canvasNum;

        AudioManagerScript.getInstance().playCanvasButton(canvasNum);
        AudioManagerScript.getInstance().stopEffectCommon(2);

        loadSound(Int32.Parse(canvasNum));

        ADControl.getInstance().hideBanner(true);
        ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
        ADControl.getInstance().IsCanShowRest = false;
        GameObject panelLoading = Instantiate(panelLoadingInstantiate);
        // The scene switch waits for the loading panel to report "close"; canvasNum is read at
        // that moment.
        panelLoading.GetComponent<PanelLoading>().initDelegate(delegate(string paras)
             {
                 if (paras.Equals("close"))
                 {
                     Application.LoadLevel("colorGame" + canvasNum);
                 }
             });



    }

    private void onMenu()
    {
        
        // Same teardown as onButton, but goes to "menu" without locking or loading sounds.
        MainJson.getInstance().Callback -= onJsonCallBack;
        ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
        AudioManagerScript.getInstance().stopEffectCommon(2);
        AudioManagerScript.getInstance().playButton();
        PlayerPrefs.SetFloat("ck_scroll", gameObject.GetComponent<tk2dUIScrollableArea>().contentContainer.transform.localPosition.x);
        Application.LoadLevel("menu");
    }

    private void DebugHome()
    {
        // Sets MapName + "Canvas" + i to 1 for i = 0 through 12, thirteen keys.
        for (int i = 0; i <= 12; i++)
        {
            PlayerPrefs.SetInt(Exchange.MapName + "Canvas" + i, 1);
        }

    }

    public void loadSound(int i)
    {
        // For i of 13 or more no file is requested: effect sounds are cleared, unused assets
        // released and the screen unlocked at once.
        if (i >= 13)
        {
            AudioManagerScript.getInstance().playButton();
            AudioManagerScript.getInstance().setEffectCanvas(null);
            Resources.UnloadUnusedAssets();
            LockScreen.getInstance().unlockAll();
            return;
        }

        string path = string.Empty;
        if (Application.systemLanguage.Equals(SystemLanguage.Chinese)
            || Application.systemLanguage.Equals(SystemLanguage.ChineseSimplified)
            || Application.systemLanguage.Equals(SystemLanguage.ChineseTraditional))
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                path = Application.streamingAssetsPath + "/sytatraFiles/soundCanvas" + i + "B.sytatra";

            }
            else
            {
                path = "file://" + Application.streamingAssetsPath + "/sytatraFiles/soundCanvas" + i + "B.sytatra";

            }


        }
        else
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                path = Application.streamingAssetsPath + "/sytatraFiles/soundCanvasEN" + i + "B.sytatra";
            }
            else
            {
                path = "file://" + Application.streamingAssetsPath + "/sytatraFiles/soundCanvasEN" + i + "B.sytatra";

            }

        }

        StartCoroutine(LoadSoundBytes(path));
    }

    /// <summary>
    /// Waits for the download, decodes the bytes, then starts LoadSoundAsset as a new coroutine
    /// with the result.
    /// </summary>
    IEnumerator LoadSoundBytes(string path)
    {
        WWW bundle = new WWW(path);
        while (!bundle.isDone)
        {
            yield return bundle;
        }
        byte[] data = bundle.bytes;
        byte[] decryptedData = Decryption(data);
        data = null;
        StartCoroutine(LoadSoundAsset(decryptedData));
      
    }

    IEnumerator LoadSoundAsset(byte[] decryptedData)
    {
        // Loads all bundle assets into AudioManagerScript, then Unload(false) frees the bundle
        // while keeping those assets loaded.
        AssetBundleCreateRequest acr = AssetBundle.LoadFromMemoryAsync(decryptedData);
        yield return acr;

        AssetBundle bundle = acr.assetBundle;

        UnityEngine.Object[] obs = bundle.LoadAllAssets();

        AudioManagerScript.getInstance().setEffectCanvas(obs);
        bundle.Unload(false);
        Resources.UnloadUnusedAssets();


        // Unlocks when a 0.1-second tween of z scale to 1 completes, shortly after the sounds are
        // set.
        transform.DOScaleZ(1, 0.1f).OnComplete(delegate()
        {
            LockScreen.getInstance().unlockAll();
        });
    }

    /// <summary>
    /// Works on a copy so the downloaded array stays unchanged; XOR with the same key both encodes
    /// and decodes.
    /// </summary>
    private byte[] Decryption(byte[] data)
    {
        byte[] temp = new byte[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            temp[i] = data[i];
        }
        packXor(temp, temp.Length, Exchange.all2ToB);
        return temp;

    }

    /// <summary>
    /// XORs the first _len bytes in place with key characters in turn, wrapping to the key start:
    /// with a 3-character key, bytes 0 to 5 use positions 0,1,2,0,1,2. Each char is cast to byte.
    /// </summary>
    private void packXor(byte[] _data, int _len, string _pstr)
    {
        int n = 0;
        for (int i = 0; i < _len; i++)
        {
            if (n >= _pstr.Length)
            {
                n = 0;
            }

            _data[i] ^= (byte)_pstr[n++];
        }

    }

    /// <summary>
    /// On SUCCESS with a non-null wxList, gathers keys of entries neither clicked nor shown and
    /// gives one at random to panelWX's Tile; otherwise nothing happens.
    /// </summary>
    private void onJsonCallBack(State s)
    {
        if(s == State.SUCCESS)
        {
            if(ADControl.getInstance().wxList != null)
            {
                List<int> list = new List<int>();
                foreach (KeyValuePair<int, ADControl.WXxcxClass> kvp in ADControl.getInstance().wxList)
                {
                    if(!kvp.Value.isClick && !kvp.Value.isShow)
                    {
                        list.Add(kvp.Key);
                    }
                }

                if(list.Count > 0)
                {
                    // The int overload excludes the upper bound, so index lies in 0..Count-1.
                    int index = UnityEngine.Random.Range(0, list.Count);
                    ADControl.WXxcxClass wxxcx = ADControl.getInstance().wxList[list[index]];
                    panelWX.GetComponent<Tile>().set(wxxcx.id, wxxcx.pic2, wxxcx.path, list[index]);
                }
            }
        }
    }

    /// <summary>
    /// Runs only when both IsShowWX and IsCanShowRest hold; marks the tile's entry shown so
    /// onJsonCallBack skips it later.
    /// </summary>
    private void onTileDone()
    {
        if(ADControl.getInstance().IsShowWX && ADControl.getInstance().IsCanShowRest)
        {
            ADControl.getInstance().wxList[panelWX.GetComponent<Tile>().listID].isShow = true;
            ADControl.getInstance().IsCanShowRest = false;
            ADControl.getInstance().IsShow = true;
            ADControl.getInstance().hideBanner(true);
            panelWX.SetActive(true);
            panelWX.GetComponent<PanelWX>().initDelegate(delegate (string paras) {

                // "close" restores the rest flag and banner; "click" marks the entry clicked,
                // saves a PlayerPrefs flag under the tile id and opens it through AndroidControl.
                if(paras.Equals("close"))
                {
                    ADControl.getInstance().IsCanShowRest = true;
                    ADControl.getInstance().showBanner(ADALIGN.TOP);
                    Destroy(panelWX);
                }
                else if(paras.Equals("click"))
                {
                    ADControl.getInstance().wxList[panelWX.GetComponent<Tile>().listID].isClick = true;
                    PlayerPrefs.SetInt(panelWX.GetComponent<Tile>().id,1);
                    Destroy(panelWX);
                    AndroidControl.OpenS(panelWX.GetComponent<Tile>().id, panelWX.GetComponent<Tile>().path);
                  }

            }, "menu", ADControl.getInstance().wxList[panelWX.GetComponent<Tile>().listID].isForceOpen);
        }
       

    }

    /// <summary>
    /// Every outcome except "playing" restores IsShow, the banner and the rest flag and destroys
    /// the video panel.
    /// </summary>
    private void onMore()
    {
        if (ADControl.getInstance().IsShowVideo)
        {
            ADControl.getInstance().hideBanner(true);
            ADControl.getInstance().IsCanShowRest = false;
            ADControl.getInstance().IsShow = true;
            GameObject panelVideo = Instantiate(panelVideoInstantiate);
            panelVideo.GetComponent<PanelVideo>().initDelegateAuto(delegate (string rs)
            {
                if (rs.Equals("failed"))
                {
                    ADControl.getInstance().IsShow = false;
                    ADControl.getInstance().showBanner(ADALIGN.TOP);
                    ADControl.getInstance().IsCanShowRest = true;
                    Destroy(panelVideo);
                }
                else if (rs.Equals("reward"))
                {
                    ADControl.getInstance().IsShow = false;
                    ADControl.getInstance().showBanner(ADALIGN.TOP);
                    ADControl.getInstance().IsCanShowRest = true;
                    Destroy(panelVideo);
                }
                else if (rs.Equals("playing"))
                {

                }
                else if (rs.Equals("skip"))
                {
                    ADControl.getInstance().IsShow = false;
                    ADControl.getInstance().showBanner(ADALIGN.TOP);
                    ADControl.getInstance().IsCanShowRest = true;
                    Destroy(panelVideo);
                }
                else if (rs.Equals("quit"))
                {
                    ADControl.getInstance().IsShow = false;
                    ADControl.getInstance().showBanner(ADALIGN.TOP);
                    ADControl.getInstance().IsCanShowRest = true;
                    Destroy(panelVideo);
                }
            });
        }
    }
    

}
