/*
 * Runs the animations of one coloring scene, where each numbered item group counts as colored
 * depending on whether its line images are saved on disk. Start maps item keys to action and
 * actionAdd slots, adjusts the layout to the screen shape, and then loadData reads the saved
 * images and calls checkAll. haveColor and checkAll start or resume the motion of each colored
 * item. When every item is colored, the ultra objects start and the parent is sent playWin or
 * allColor. pauseAll freezes the scene around one item, and Dispose reports an average score and
 * can unlock the next canvas.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using DG.Tweening;
using System.Security.Cryptography;

public class CanvasActions8 : MonoBehaviour {
	/// <summary>
	/// Keys run "item1" to "itemN" in itemGO order. A value of 1 means the item is treated as
	/// colored and 0 means it is not.
	/// </summary>
	private Dictionary<string, int> listBeenColor = new Dictionary<string, int>();
    /// <summary>
    /// Maps an item key to indices into action; those objects animate while the item is colored.
    /// </summary>
    private Dictionary<string, int[]> listAction = new Dictionary<string, int[]>();
    /// <summary>
    /// Maps an item key to indices into actionAdd; those objects are shown while the item is
    /// colored and hidden when pauseAll names that item.
    /// </summary>
    private Dictionary<string, int[]> listActionAdd = new Dictionary<string, int[]>();
    /// <summary>
    /// Holds the "normal" sprite of every line, in item then line order, as built by loadData;
    /// onNormalAll toggles them all together.
    /// </summary>
    private List<tk2dSprite> normal;

    public GameObject[] ultra,
    				   itemGO,
    				   action,
    				   actionAdd;
    /// <summary>
    /// isAllDone becomes true the first time every item is colored, so later checks resume the
    /// ultra tweens instead of starting them again and re-sending the win message. isNormalAll
    /// records whether the normal sprites are currently shown.
    /// </summary>
    private bool isAllDone,isNormalAll;

    public GameObject hillL,hillR;

	void Start () {
        listAction.Add("item5",new int[]{ 0 });
        listActionAdd.Add("item6", new int[] { 0 });
        listActionAdd.Add("item4", new int[] { 1 });
        listActionAdd.Add("item3", new int[] { 2 });
        listActionAdd.Add("item8", new int[] { 3 });

        UIAlignment();
        loadData();
	}

    private void UIAlignment()
    {
        // Maps getOnly value f to 1 - 2(1 - f). For example, f = 0.9 gives 0.8, and dividing a y
        // of 4 by 0.8 moves it to 5.
        float downScale = 1 - (1-UIadaptation.getOnly())*2;

        // A wide or square screen only moves ultra[0] vertically. A tall screen pulls both hills
        // in by getOnly and divides ultra[0]'s y by getOnly directly.
        if (UIadaptation.getXY().x >= UIadaptation.getXY().y)
        {
            ultra[0].transform.localPosition = new Vector3(ultra[0].transform.localPosition.x,ultra[0].transform.localPosition.y/downScale,0);
        }
        else {
            hillL.transform.localPosition = new Vector3(hillL.transform.localPosition.x*UIadaptation.getOnly(),hillL.transform.localPosition.y,0);
            hillR.transform.localPosition = new Vector3(hillR.transform.localPosition.x * UIadaptation.getOnly(), hillR.transform.localPosition.y, 0);

            ultra[0].transform.localPosition = new Vector3(ultra[0].transform.localPosition.x, ultra[0].transform.localPosition.y/UIadaptation.getOnly(), 0);
        }
    }
	
	void Update () {

	}

    public void noHaveColor(string itemName)
    {
        checkAll();
    }

    public void haveColor(string itemName)
    {
        // The indexer adds the key if it is missing, which would raise Count above the number of
        // items loaded.
        listBeenColor[itemName] = 1;
        checkAll();
    }

    /// <summary>
    /// Counts colored items in highRange. For each colored item it resumes or starts that item's
    /// tweens and shows its extra objects, and it triggers the ultra sequence when the count covers
    /// every item. It can be called many times without stacking tweens.
    /// </summary>
    public void checkAll(bool isLoad=false) {
        int highRange = 0;
        foreach (KeyValuePair<string, int> item in listBeenColor) {
            if (item.Value == 1)
            {
    			highRange += 1;
                if (listAction.ContainsKey(item.Key))
                {
                    int[] tmpAction = listAction[item.Key];
                    for (int i = 0; i <= tmpAction.Length - 1; i++)
                    {
                        // IsTweening also reports tweens that pauseAll left paused, so these are
                        // resumed with DOPlay rather than duplicated.
                        if (DOTween.IsTweening(action[tmpAction[i]].transform))
                        {
                            action[tmpAction[i]].transform.DOPlay();
                        }
                        else if (item.Key.Equals("item5"))
                        {
                            // Swings to -5 degrees and back forever. Rotation and bob each draw
                            // their own 1 to 1.3 second duration, so the two motions drift out of
                            // step.
                            action[tmpAction[i]].transform.DORotate(new Vector3(0, 0, -5), UnityEngine.Random.Range(1f, 1.3f)).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
                            // SetRelative makes this a 0.2 drop from the current y and back, not a
                            // move to y = -0.2.
                            action[tmpAction[i]].transform.DOLocalMoveY(-0.2f, UnityEngine.Random.Range(1f, 1.3f)).SetRelative(true).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
                        }
                    }
                }
                if (listActionAdd.ContainsKey(item.Key))
                {
                    int[] tmpActionAdd = listActionAdd[item.Key];
                    for (int i = 0; i <= tmpActionAdd.Length - 1; i++)
                    {
                        actionAdd[tmpActionAdd[i]].SetActive(true);
                    }
                }
            }                
        }
        // Also true when there are no items at all, since 0 equals 0.
        if (highRange == listBeenColor.Count)
        {
            if (isAllDone)
            {
                resumeUltra();
            }
            else {
                playUltra();
                // isLoad is true only when called from loadData, so a scene reopened already
                // complete sends allColor instead of playing the win again.
                if (!isLoad)
                {
                    playWin();
                }
                else {
                    transform.parent.SendMessage("allColor");
                }
            }
            isAllDone = true;
        }
    }

    /// <summary>
    /// Expects a key such as "item5". The first step hides the normal sprites if they are showing.
    /// Among colored items, the named item's tweens are killed and eased back to rest, other items'
    /// tweens are paused for checkAll to resume, and the named item's extra objects are hidden.
    /// </summary>
    public void pauseAll(string itemName)
    {
        if (isNormalAll) { onNormalAll(); }

    	int highRange = 0;
    	// Skips the four-character "item" prefix, so "item12" gives 12; any other shape throws.
    	int tmpRange = int.Parse(itemName.Substring(4, itemName.Length-4));

        foreach (KeyValuePair<string,int> item in listBeenColor)
        {
            if (item.Value==1) {
    			highRange += 1;
                if (listAction.ContainsKey(item.Key))
                {
                    int[] tmpAction = listAction[item.Key];

                    for (int i = 0; i <= tmpAction.Length - 1; i++)
                    {
                        if (itemName.Equals(item.Key))
                        {
                            // DOKill(false) stops the tween where it is without jumping to its
                            // end. The two 0.9 second tweens then return the object to zero
                            // rotation and local y 0.
                            action[tmpAction[i]].transform.DOKill(false);

                            if (item.Key.Equals("item5")) 
                            {
                                action[tmpAction[i]].transform.DORotate(Vector3.zero,0.9f);
                                action[tmpAction[i]].transform.DOLocalMoveY(0,0.9f);
                            }
                        }
                        else 
                        {
                            action[tmpAction[i]].transform.DOPause();
                        }    
                    }
                }

                if (listActionAdd.ContainsKey(item.Key))
                {
                    int[] tmpActionAdd = listActionAdd[item.Key];
                    if (item.Key.Equals(itemName))
                    {
                        for (int i = 0; i <= tmpActionAdd.Length - 1; i++)
                        {
                            actionAdd[tmpActionAdd[i]].SetActive(false);
                        }
                    }
                }
            }
        }
        // The ultra tweens only exist once everything is colored, so they are paused only in that
        // case.
        if (highRange == listBeenColor.Count) { 
        	pauseUltra();
        }
    }

    public void pauseUltra()
    {
        ultra[0].transform.DOPause();
        ultra[1].transform.DOPause();
        // ultra[2] is animated by its sprite animator, not by a tween.
        ultra[2].GetComponent<tk2dSpriteAnimator>().Pause();
    }
    
    public void playUltra()
    {
        // Moves from the current x to -11 in 5 seconds, then jumps to +11 and crosses the 22 units
        // every 10 seconds. Starting from x = 0, the first leg moves at 2.2 units per second, the
        // same speed as the loop.
        ultra[0].transform.DOLocalMoveX(-11,5).OnComplete(()=>
            {
                    ultra[0].transform.localPosition = new Vector3(11,ultra[0].transform.localPosition.y,0);
                    ultra[0].transform.DOLocalMoveX(-11,10).SetLoops(-1,LoopType.Restart);
            }
            );
        // Same scheme toward the opposite side. Starting from x = 0, the first leg covers 8.7
        // units in 2 seconds (4.35 per second), matching the loop's 17.4 units in 4 seconds.
        ultra[1].transform.DOLocalMoveX(8.7f,2).OnComplete(()=>
            {
                    ultra[1].transform.localPosition = new Vector3(-8.7f,ultra[1].transform.localPosition.y,0);
                    ultra[1].transform.DOLocalMoveX(8.7f,4).SetLoops(-1,LoopType.Restart);
            }
            );
        ultra[2].SetActive(true);
        ultra[2].GetComponent<tk2dSpriteAnimator>().Play();
    }
    
    public void resumeUltra()
    {
        ultra[0].transform.DOPlay();
        ultra[1].transform.DOPlay();
        ultra[2].GetComponent<tk2dSpriteAnimator>().Resume();
    }

    public void playWin() {
        transform.parent.SendMessage("playWin");
    }

    /// <summary>
    /// Averages the saved per-item scores, counting 60 for any item without a saved score. For
    /// example, three items at 80, 70 and unset give 210 / 3 = 70.
    /// </summary>
    public void Dispose() {
    	int score = 0;
    	for (int i = 1; i <= itemGO.Length; i++) {
    		score += PlayerPrefs.GetInt("ck_" + Exchange.CanvasName + "_item" + i, 60);
    	}

    	float numDiv = (float)score/itemGO.Length;
    	int result= Mathf.RoundToInt(numDiv);

        UnityControl.StatisticsTime("score_scene",Exchange.CanvasName,result);

        // After these fields are cleared, checkAll, pauseAll and a second Dispose can no longer
        // run on this component.
        action = null;
        itemGO = null;

        ultra = null;
        normal.Clear();
        normal = null;

        if (listAction != null)
        {
            listAction.Clear();
        }
        listAction = null;
        listBeenColor.Clear();
        listBeenColor = null;
        if (isAllDone)
        {
            // A name such as "Canvas8" yields 8; a name that leaves non-digit text behind throws.
            int tempI = int.Parse(Exchange.CanvasName.Replace("Canvas", string.Empty));
        	UnityControl.Statistics("finish_scene", "scene" + tempI);

        	// Unlocks the next canvas, for example MapName + "Canvas9" after canvas 8, as long as
        	// there is a next one below maxCanvasMap.
        	if (tempI <= Exchange.maxCanvasMap - 1)
	        {
	            PlayerPrefs.SetInt(Exchange.MapName + "Canvas" + (tempI+1), 1);
	        }
        }
    }

    /// <summary>
    /// Each item must have children named line1 to lineN, where N is its child count, and each line
    /// needs "normal" and "draw" children. Each line overwrites its item's flag, so the value left
    /// for an item comes from its last line.
    /// </summary>
    public void loadData() {
        string path = string.Empty;
        GameObject itemTmpGO = null;
        normal = new List<tk2dSprite>();
        for (int i = 1; i <= itemGO.Length; i++)
        {
            itemTmpGO = itemGO[i-1];

            int allNums = itemTmpGO.transform.childCount;
            listBeenColor.Add("item" + i, 0);
            for (int j = 1; j <= allNums; j++)
            {
                // persistentDataPath already begins with a slash on Android, so two slashes
                // complete the file URL there.
                if (Application.platform == RuntimePlatform.Android)
                {
                    path = "file://" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i + "/" + j + ".png";
                }
                else
                {
                    path = "file:///" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i + "/" + j + ".png";
                }
                Transform lineTmpTr = itemTmpGO.transform.Find("line"+j);

                normal.Add(lineTmpTr.Find("normal").GetComponent<tk2dSprite>());
                
                if (File.Exists(Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i + "/"+j+".png"))
                {
                    listBeenColor["item" + i] = 1;
                    WWW www = new WWW(path);
                    // Waits in place until the request finishes, so loadData returns with every
                    // saved texture already filled.
                    while (!www.isDone)
                    {}
                    
                    if (www.error == null)
                    {
                        // Writes the saved PNG into the texture the draw sprite already uses, so
                        // the drawing appears with no new sprite.
                        www.LoadImageIntoTexture(lineTmpTr.Find("draw").GetComponent<SpriteRenderer>().sprite.texture);

                    }
                    else
                    {
                        listBeenColor["item" + i] = 0;
                    }
                }
                else {
                    listBeenColor["item" + i] = 0;
                }
            }
        }
        // isLoad = true lets checkAll tell a restored scene apart from one the player just
        // finished.
        checkAll(true);
    }

    /// <summary>
    /// Shows or hides all normal sprites together. Showing raises their sorting order by 2 and
    /// hiding lowers it by 2, so any number of pairs of calls returns the original order.
    /// </summary>
    void onNormalAll()
    {
        if (isNormalAll)
        {
            isNormalAll = false;
            for (int i = 0; i <= normal.Count - 1; i++)
            {
                normal[i].GetComponent<MeshRenderer>().enabled = false;
                normal[i].SortingOrder -= 2;
            }
        }
        else 
        {
            isNormalAll = true;
            for (int i = 0; i <= normal.Count - 1; i++)
            {
                normal[i].GetComponent<MeshRenderer>().enabled = true;
                normal[i].SortingOrder += 2;
            }
        }
    }
}
