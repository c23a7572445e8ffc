/*
 * Tracks which items on one colouring page are coloured, runs the animations tied to those items,
 * and reports to its parent object when every item is done. Start first scales the background to
 * the screen, then loadData rebuilds each item's state from saved PNG files and ends with
 * checkAll(true). After that, haveColor and noHaveColor re-run checkAll, and pauseAll halts motion
 * when painting begins. All of these read listBeenColor, whose keys are "item1" to "itemN" and
 * whose value 1 means coloured. Dispose sends a score and nulls the collections the other methods
 * use, so it must be the last call.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 马
/// </summary>
public class CanvasActions13 : MonoBehaviour
{

    /// <summary>
    /// Every line's "normal" tk2dSprite, collected by loadData in item-then-line order; onNormalAll
    /// shows or hides them together.
    /// </summary>
    private List<tk2dSprite> normal;

    /// <summary>
    /// 额外动效（有颜色时开始播放的动效）
    /// </summary>
    public GameObject[] ultra;

    /// <summary>
    /// 几个Item
    /// </summary>
    public GameObject[] itemGO;

    /// <summary>
    /// 有颜色才开始播放的动效
    /// </summary>
    public GameObject[] action;

    public GameObject[] actionAdd;

    /// <summary>
    /// Set the first time every item is coloured. It limits playWin and the allColor message to one
    /// send per page, and it makes Dispose report the finish statistic.
    /// </summary>
    private bool isAllDone;

    /// <summary>
    /// Item key mapped to 1 when coloured and 0 otherwise; checkAll and pauseAll compare the number
    /// of 1 values with Count.
    /// </summary>
    private Dictionary<string, int> listBeenColor = new Dictionary<string, int>();

    private Dictionary<string, int[]> listAction = new Dictionary<string, int[]>();     // key:item1;  value:action[index]
    private Dictionary<string, int[]> listActionAdd = new Dictionary<string, int[]>();
    private bool isNormalAll;

    public GameObject bg;
    void Start()
    {

        // item2 drives actionAdd[0] and item3 drives actionAdd[1], so actionAdd needs at least two
        // entries.
        listActionAdd.Add("item2", new int[1] { 0 });
        listActionAdd.Add("item3", new int[1] { 1 });

        UIAlignment();

        loadData();
    }

    void UIAlignment()
    {
        float global_Yto1 = 1 - (1 - UIadaptation.getOnly()) * 2f;
        if (UIadaptation.getXY().x >= UIadaptation.getXY().y)
        {
            bg.transform.localScale = new Vector3(1f, UIadaptation.getOnly(), 1f);
        }
        else
        {

        }
    }

    void Update()
    {

    }

    #region 公用部分

    /// <summary>
    /// 该颜色还未涂，暂停所有与此颜色相关的运动/动效
    /// </summary>
    public void noHaveColor(string itemName)
    {
        checkAll();
    }

    /// <summary>
    /// 该颜色已经涂，开始所有与此颜色相关的运动/动效
    /// </summary>
    public void haveColor(string itemName)
    {
        // The indexer adds a missing key, so an unknown name becomes an extra item that must also
        // be coloured before the page counts as complete.
        listBeenColor[itemName] = 1;
        checkAll();
    }

    /// <summary>
    /// 判断是否都涂色，进行动画/动效播放
    /// </summary>
    public void checkAll(bool isLoad = false)
    {
        int allItemCount = 0;

        foreach (KeyValuePair<string, int> kv in listBeenColor)
        {
            if (kv.Value == 1)
            {
                allItemCount++;

                #region 启动动效
                if (listAction.ContainsKey(kv.Key))
                {
                    int[] tempActions = listAction[kv.Key];

                    for (int i = 0; i <= tempActions.Length - 1; i++)
                    {
                        // Only transforms that still have a tween are resumed, so a tween that
                        // pauseAll killed is not restarted here.
                        if (DOTween.IsTweening(action[tempActions[i]].transform))
                        {
                            action[tempActions[i]].transform.DOPlay();
                        }
                    }
                }

                #endregion

                #region 启动Action
                if (listActionAdd.ContainsKey(kv.Key))
                {
                    int[] tempActions = listActionAdd[kv.Key];

                    for (int i = 0; i <= tempActions.Length - 1; i++)
                    {
                        actionAdd[tempActions[i]].SetActive(true);
                        actionAdd[tempActions[i]].GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
                    }
                }
                #endregion
            }
        }

        #region 判断是否全涂色
        // With no items, 0 equals 0 and the page counts as complete at once.
        if (allItemCount == listBeenColor.Count)
        {
            if (isAllDone)
            {
                resumeUltra();
            }
            else
            {
                playUltra();
                // During loading, a page that is already complete sends allColor to the parent
                // instead of the win message.
                if (!isLoad) playWin();
                else
                    transform.parent.SendMessage("allColor");
            }
            isAllDone = true;
        }
        #endregion
    }

    /// <summary>
    /// 该颜色开始涂，暂停已有的运动
    /// </summary>
    public void pauseAll(string itemName)
    {
        if (isNormalAll)
        {
            onNormalAll();
        }

        int allItemCount = 0;       //已经涂的个数

        // itemName must be "item" followed by digits, for example "item12" gives 12; any other
        // form makes int.Parse throw before anything is paused.
        int tempItemIndex = int.Parse(itemName.Substring(4, itemName.Length - 4));
        foreach (KeyValuePair<string, int> kv in listBeenColor)
        {
            if (kv.Value == 1)
            {
                allItemCount++;

                #region 暂停相关动效
                if (listAction.ContainsKey(kv.Key))
                {
                    int[] tempActions = listAction[kv.Key];

                    for (int i = 0; i <= tempActions.Length - 1; i++)
                    {
                        // The item being painted has its tweens killed and is rotated back to zero
                        // over 0.9 seconds. Every other coloured item is only paused, so checkAll
                        // can resume it.
                        if (itemName.Equals(kv.Key))
                        {
                            action[tempActions[i]].transform.DOKill();
                            action[tempActions[i]].transform.DORotate(Vector3.zero, 0.9f, RotateMode.Fast);
                        }
                        else
                        {
                            action[tempActions[i]].transform.DOPause();
                        }
                    }
                }
                #endregion

                #region 暂停相关Action
                if (listActionAdd.ContainsKey(kv.Key))
                {
                    int[] tempActions = listActionAdd[kv.Key];

                    if (kv.Key.Equals(itemName))
                    {
                        for (int i = 0; i <= tempActions.Length - 1; i++)
                        {
                            actionAdd[tempActions[i]].SetActive(false);
                        }
                    }
                    else
                    {
                        for (int i = 0; i <= tempActions.Length - 1; i++)
                        {
                            actionAdd[tempActions[i]].transform.GetComponent<tk2dSpriteAnimator>().Stop();
                        }
                    }
                }
                #endregion
            }
        }

        #region 暂停全涂色动效
        if (allItemCount == listBeenColor.Count)
        {
            pauseUltra();
        }
        #endregion
    }

    public void pauseUltra()
    {
    }

    public void playUltra()
    {
    }

    public void resumeUltra()
    {
    }
    public void playWin()
    {
        transform.parent.SendMessage("playWin");
    }

    /// <summary>
    /// 页面关闭时释放
    /// </summary>
    public void Dispose()
    {
        #region 统计
        // Score is the mean of the values under ck_<CanvasName>_item<i>, with 60 used for a
        // missing key; for example, 80, 60 and 71 give 211 / 3 = 70.33, which rounds to 70.
        int totalStars = 0;
        for (int i = 1; i <= itemGO.Length; i++)
            totalStars += PlayerPrefs.GetInt("ck_" + Exchange.CanvasName + "_item" + i, 60);

        float starsMean = (float)totalStars / itemGO.Length;
        int score = Mathf.RoundToInt(starsMean);
        UnityControl.StatisticsTime("score_scene", Exchange.CanvasName, score);
        #endregion

        #region Dispose
        // This runs after the score, which still needs itemGO.Length. From here on, other methods
        // of this component would hit null fields.
        action = null;
        itemGO = null;
        ultra = null;

        normal.Clear();
        normal = null;

        if (listAction != null)
            listAction.Clear();
        listAction = null;

        listBeenColor.Clear();
        listBeenColor = null;
        #endregion

        #region 线上统计
        if (isAllDone)
        {
            int nowIndex = int.Parse(Exchange.CanvasName.Replace("Canvas", string.Empty));

            var e = "scene" + nowIndex;
            UnityControl.Statistics("finish_scene", e);
            // CanvasName "Canvas13" gives 13 and "scene13". If maxCanvasMap were 20, this would
            // set <MapName>Canvas14 to 1, while canvas 20 would set nothing.
            if (nowIndex <= Exchange.maxCanvasMap - 1)
                PlayerPrefs.SetInt(Exchange.MapName + "Canvas" + (nowIndex + 1), 1);
        }
        #endregion

    }

    /// <summary>
    /// 加载原来颜色
    /// </summary>
    public void loadData()
    {
        string tempStr = string.Empty;
        GameObject everyItem = null;

        normal = new List<tk2dSprite>();

        for (int i = 1; i <= itemGO.Length; i++)
        {
            everyItem = itemGO[i - 1];

            int tempTotalNum = everyItem.transform.childCount;

            // Add throws on a duplicate key, so loadData can run only once per component.
            listBeenColor.Add("item" + i, 0);
            for (int j = 1; j <= tempTotalNum; j++)
            {

                #region 获取地址
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    tempStr = "file://" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i + "/" + j + ".png";
                }
                else
                {
                    tempStr = "file:///" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i + "/" + j + ".png";
                }

                #endregion

                Transform currLineColor = everyItem.transform.Find("line" + j);

                normal.Add(currLineColor.Find("normal").GetComponent<tk2dSprite>());

                // Each line overwrites its item's flag, so the item ends as coloured only if its
                // last line's PNG exists and loads; for example, line1 loaded and line2 missing
                // leaves 0.
                if (File.Exists(Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i + "/" + j + ".png"))
                {

                    listBeenColor["item" + i] = 1;

                    WWW tempWWW = new WWW(tempStr);
                    // Polls until the request finishes, so the texture is filled before the next
                    // line is read.
                    while (!tempWWW.isDone)
                    {

                    }
                    if (tempWWW.error != null)
                    {
                        listBeenColor["item" + i] = 0;
                    }
                    else
                    {
                        tempWWW.LoadImageIntoTexture(currLineColor.Find("draw").GetComponent<SpriteRenderer>().sprite.texture);
                    }
                }
                else
                {
                    listBeenColor["item" + i] = 0;
                }
            }
        }

        checkAll(true);
    }

    #endregion

    /// <summary>
    /// Each call flips the state and shifts every normal sprite's sorting order by 2 in the
    /// matching direction. On and off calls must therefore pair up to restore the starting order.
    /// </summary>
    private void onNormalAll()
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
