/*
 * Manages one colouring canvas. At start it shifts item positions on wide screens, maps each item
 * to the objects it animates, and loads saved PNG drawings into each line's draw texture. Items
 * are marked coloured in listBeenColor, and checkAll starts or resumes their DOTween loops. When
 * every item is coloured, checkAll runs the ultra effects and messages the parent. pauseAll
 * freezes every item except the clicked one, which it eases back to rest. Dispose reports an
 * average score, clears the collections and unlocks the next canvas if this one was finished.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;

public class CanvasActions11 : MonoBehaviour
{
    /// <summary>
    /// Filled by loadData with one tk2dSprite per line child, from that line's "normal" child, in
    /// item order then line order; onNormalAll shows or hides all of them together.
    /// </summary>
    private List<tk2dSprite> normal;//可能需要存放到狒数组
    public GameObject[] ultra;
    public GameObject[] itemGO;

    /// <summary>
    /// Key is "item" plus the 1-based itemGO index, value 1 when coloured and 0 otherwise; checkAll
    /// treats the canvas as finished only when every value is 1.
    /// </summary>
    private Dictionary<string, int> listBeenColor = new Dictionary<string, int>(); //消除已经上过的颜色
    /// <summary>
    /// Maps an item name to indexes into the action array, e.g. "item1" drives action[0] and
    /// action[1].
    /// </summary>
    private Dictionary<string, int[]> listAction = new Dictionary<string, int[]>();//Item包含的动作//不包含渐渐添加的
    /// <summary>
    /// Maps an item name to indexes into actionAdd; those objects are activated and their tk2d
    /// animation replayed from frame 1 while the item is coloured.
    /// </summary>
    private Dictionary<string, int[]> listActionAdd = new Dictionary<string, int[]>();//Item包含的动作 渐渐添加的
    public GameObject[] action;//不包含渐渐添加的
    public GameObject[] actionAdd;//渐渐添加的
    private int snowInt1 = 1, snowInt2 = -1, snowInt3 = 1, snowInt4 = -1;
    private Vector3[] v3Path1 = new Vector3[3];
    private Vector3[] v3Path2 = new Vector3[3];
    /// <summary>
    /// Set by the first checkAll pass that sees every item coloured; later full passes resume the
    /// ultra effects instead of starting them again, and Dispose unlocks the next canvas only when
    /// it is true.
    /// </summary>
    private bool isAllDone;//是否所有颜色均上完
    private bool isNormalAll = false;//是否显示轮廓线
    void Start()
    {
        UIAlignment();
        // Keys must match the "item"+index names that loadData builds, or the item's animations
        // never start.
        listAction.Add("item1", new int[] { 0, 1});
        listAction.Add("item3", new int[] { 2, 3});
        listAction.Add("item4", new int[] { 4, 5});
        listAction.Add("item5", new int[] { 6});
        listAction.Add("item6", new int[] { 7});
        listAction.Add("item2", new int[] { 8});
        // Gives the particle renderer of ultra[2] a low sorting order, so it draws beneath
        // renderers in the same layer that have higher orders.
        ultra[2].GetComponent<ParticleSystemRenderer>().sortingOrder = -10;
        // loadData must run after listAction is filled, because it ends with checkAll(true), which
        // looks up listAction.
        loadData();
    }

    private void UIAlignment()
    {
        float orthographicSizeUI = 1f - ((1f - UIadaptation.getOnly()) / 2);//根据比例改变运动路线以及背景
        // On screens at least as wide as tall, the x of items 0, 4, 1, 2 and 5 is divided by
        // UIadaptation.getOnly() and z is set to 0; e.g. x 2 with a ratio of 0.8 becomes 2.5.
        // Portrait screens keep the authored positions.
        if (UIadaptation.getXY().x >= UIadaptation.getXY().y)
        {
            itemGO[0].transform.localPosition = new Vector3(itemGO[0].transform.localPosition.x / UIadaptation.getOnly(), itemGO[0].transform.localPosition.y
                , 0);
            itemGO[4].transform.localPosition = new Vector3(itemGO[4].transform.localPosition.x / UIadaptation.getOnly(), itemGO[4].transform.localPosition.y
                , 0);
            //itemGO[1] 左右缩放
            itemGO[1].transform.localPosition = new Vector3(itemGO[1].transform.localPosition.x / UIadaptation.getOnly(), itemGO[1].transform.localPosition.y
                , 0);
            itemGO[2].transform.localPosition = new Vector3(itemGO[2].transform.localPosition.x / UIadaptation.getOnly(), itemGO[2].transform.localPosition.y
               , 0);
            itemGO[5].transform.localPosition = new Vector3(itemGO[5].transform.localPosition.x / UIadaptation.getOnly(), itemGO[5].transform.localPosition.y
               , 0);
        }
        else
        {
        }



    }

    void Update()
    {
    }

    /// <summary>
    /// 没有颜色
    /// </summary>
    public void noHaveColor(string itemName)
    {
        // Only re-runs checkAll; the item's entry is not reset to 0, so an item once marked
        // coloured stays counted.
        checkAll();
    }
    /// <summary>
    /// 有颜色
    /// </summary>
    public void haveColor(string itemName)
    {
        // The indexer adds the key if it is absent, so a name that loadData never registered would
        // raise listBeenColor.Count.
        listBeenColor[itemName] = 1;
        checkAll();
    }
    /// <summary>
    /// 检查是否都有颜色
    /// </summary>
    public void checkAll(bool isLoad = false)
    {
        //遍历 满足条件 则相应播动画
        int count = 0;
        // For each coloured item its tweens are resumed if DOTween still tracks one on the
        // transform, otherwise they are created, so repeated calls do not stack loops.
        foreach (KeyValuePair<string, int> kvp in listBeenColor)
        {
            if (kvp.Value == 1)
            {
                count++;
                //遍历动画组 播放相应item动画
                if (listAction.ContainsKey(kvp.Key) == true)
                {
                    int[] temp = listAction[kvp.Key];
                    for (int i = 0; i <= temp.Length - 1; i++)
                    {
                        // Tweens paused by pauseAll still count here and are resumed by DOPlay.
                        // The clicked item's loop was killed there, so once its reset tween ends,
                        // a new loop is built below.
                        if (DOTween.IsTweening(action[temp[i]].transform) == true)
                        {
                            action[temp[i]].transform.DOPlay();
                        }
                        else
                        {
                            if (kvp.Key.Equals("item1") == true)
                            {
                                if (i == 0)
                                {
                                    // The two parts of item1 swing to opposite angles, -10 and +10
                                    // degrees, over 1.5 s each way, forever.
                                    action[temp[i]].transform.DORotate(new Vector3(0f, 0f, -10f), 1.5f).SetLoops(-1, LoopType.Yoyo);
                                }
                                else
                                {
                                    action[temp[i]].transform.DORotate(new Vector3(0f, 0f, 10f), 1.5f).SetLoops(-1, LoopType.Yoyo);
                                }
                            }
                            else if (kvp.Key.Equals("item3") == true)
                            {
                                if (i == 0)
                                {
                                    action[temp[i]].transform.DORotate(new Vector3(0f, 0f, -10f), 1.4f).SetLoops(-1, LoopType.Yoyo);
                                }
                                else
                                {
                                    action[temp[i]].transform.DORotate(new Vector3(0f, 0f, 10f), 1.4f).SetLoops(-1, LoopType.Yoyo);
                                }
                            }
                            else if (kvp.Key.Equals("item4") == true)
                            {
                                // Each part gets a random duration between 1 and 2 seconds, so the
                                // parts drift out of step.
                                action[temp[i]].transform.DORotate(new Vector3(0f, 0f, 10f), Random.Range(1, 2f)).SetLoops(-1, LoopType.Yoyo);
                            }
                            else if (kvp.Key.Equals("item5") == true)
                            {
                                // Adds 360 degrees every 5 s and restarts, giving a continuous
                                // spin.
                                action[temp[i]].transform.DOLocalRotate(new Vector3(0, 0, 360), 5f, RotateMode.LocalAxisAdd).SetLoops(-1, LoopType.Restart);
                            }
                            else if (kvp.Key.Equals("item6") == true)
                            {
                                // Bobs down to local y -0.2 and back every 0.6 s at constant
                                // speed.
                                action[temp[i]].transform.DOLocalMoveY(-0.2f, 0.6f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                            }
                            else if (kvp.Key.Equals("item2") == true)
                            {
                                // Alternates between a 1.1 by 0.9 squash and the starting scale,
                                // one second each way.
                                action[temp[i]].transform.DOScale(new Vector3(1.1f, 0.9f, 1), 1).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                            }
                        }
                    }
                }
                if (listActionAdd.ContainsKey(kvp.Key) == true)
                {
                    int[] temp = listActionAdd[kvp.Key];
                    for (int i = 0; i <= temp.Length - 1; i++)
                    {
                        actionAdd[temp[i]].SetActive(true);
                        actionAdd[temp[i]].GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
                    }
                }

            }
        }
        // count equals the dictionary size only when every value is 1; e.g. six items with five
        // coloured gives 5 against 6 and skips the effects. With no items, 0 equals 0 and the
        // effects start at once.
        if (count == listBeenColor.Count)//颜色上完后
        {
            if (isAllDone == true)
            {
                resumeUltra();
            }
            else
            {
                playUltra();
                // isLoad is true only from loadData, where a canvas restored as complete tells the
                // parent "allColor" instead of playing the win.
                if (!isLoad)
                {
                    playWin();
                }
                else
                {
                    transform.parent.SendMessage("allColor");
                }
            }
            isAllDone = true;
        }
    }
    /// <summary>
    /// 暂停依依其动画
    /// </summary>
    /// <param name="itemName"></param>
    public void pauseAll(string itemName)
    {

        // Outlines that are showing are hidden first through the onNormalAll toggle.
        if (isNormalAll == true)
        {
            onNormalAll();
        }
        //暂停 除了被点击的
        int count = 0;
        // itemName must be "item" followed by digits, or int.Parse throws here before anything is
        // paused.
        int snowItem = int.Parse(itemName.Substring(4, itemName.Length - 4));
        foreach (KeyValuePair<string, int> kvp in listBeenColor)
        {
            if (kvp.Value == 1)
            {
                count++;
                //遍历动画组
                if (listAction.ContainsKey(kvp.Key) == true)
                {
                    int[] temp = listAction[kvp.Key];
                    for (int i = 0; i <= temp.Length - 1; i++)
                    {
                        // The clicked item's tweens are killed and eased back to the rest pose
                        // (rotation zero, local y 0, scale 1); every other coloured item is only
                        // paused so checkAll can resume it.
                        if (itemName.Equals(kvp.Key) == true)
                        {
                            // Passing false kills without jumping to end values, so the reset
                            // tween starts from the current pose.
                            action[temp[i]].transform.DOKill(false);
                            if (kvp.Key.Equals("item1") == true || kvp.Key.Equals("item3") == true || kvp.Key.Equals("item4") == true
                                || kvp.Key.Equals("item5") == true)
                            {
                                action[temp[i]].transform.DORotate(Vector3.zero, 0.9f);
                            }
                            else if (kvp.Key.Equals("item6") == true)
                            {
                                action[temp[i]].transform.DOLocalMoveY(0, 1);
                            }
                            else if (kvp.Key.Equals("item2") == true)
                            {
                                action[temp[i]].transform.DOScale(new Vector3(1, 1, 1), 1);
                            }
                        }
                        else
                        {
                            action[temp[i]].transform.DOPause();
                        }
                    }
                }
                if (listActionAdd.ContainsKey(kvp.Key) == true)
                {
                    int[] temp = listActionAdd[kvp.Key];
                    // The clicked item's added objects are hidden, while the others' animators are
                    // stopped; checkAll later reactivates both and replays from frame 1.
                    if (kvp.Key.Equals(itemName) == true)
                    {
                        for (int i = 0; i <= temp.Length - 1; i++)
                        {
                            actionAdd[temp[i]].SetActive(false);
                        }
                    }
                    else
                    {

                        for (int i = 0; i <= temp.Length - 1; i++)
                        {
                            actionAdd[temp[i]].GetComponent<tk2dSpriteAnimator>().Stop();
                        }
                    }
                }
            }
        }
        // The ultra effects only run once every item is coloured, so they are paused only in that
        // case.
        if (count == listBeenColor.Count)//颜色上完后
        {
            pauseUltra();
        }
    }

    /// <summary>
    /// 暂停Ultra动画
    /// </summary>
    public void pauseUltra()
    {
        ultra[0].transform.DOPause();
        ultra[1].transform.DOPause();
        ultra[2].GetComponent<ParticleSystem>().Pause();
    }
    /// <summary>
    /// 播放ULtra动画
    /// </summary>
    public void playUltra()
    {
        // ultra[0] slides 10.4 left over 5 s, then jumps 17.4 right and loops a 17.4 left slide
        // every 9 s. From start x0 it goes x0-10.4, then x0+7 to x0-10.4 repeatedly.
        ultra[0].transform.DOLocalMoveX(-10.4f, 5).SetRelative().OnStepComplete(() =>
        {
            ultra[0].transform.localPosition += new Vector3(-(-10.4f) + 7f, 0);
            ultra[0].transform.DOLocalMoveX(-10.4f - 7f, 9).SetRelative().SetLoops(-1, LoopType.Restart);
        });

        // ultra[1] mirrors this: 11.4 right in 4 s, a jump 18.4 left to x0-7, then repeated 18.4
        // slides right over 8 s back to x0+11.4.
        ultra[1].transform.DOLocalMoveX(11.4f, 4).SetRelative().OnStepComplete(() =>
        {
            ultra[1].transform.localPosition += new Vector3(-11.4f + (-7f), 0);
            ultra[1].transform.DOLocalMoveX(11.4f - (-7f), 8).SetRelative().SetLoops(-1, LoopType.Restart);
        });

        ultra[2].GetComponent<ParticleSystem>().Play();
    }
    public void resumeUltra()
    {
        ultra[0].transform.DOPlay();
        ultra[1].transform.DOPlay();
        ultra[2].GetComponent<ParticleSystem>().Play();
    }
    /// <summary>
    /// 播放赢的动画
    /// </summary>
    public void playWin()
    {
        transform.parent.SendMessage("playWin");
    }

    /// <summary>
    /// 数据保存  场景统计  小朋友修改次数等级 好友列表
    /// </summary>
    public void Dispose()
    {
        //幼儿园接口  小朋友修改次数  小朋友相应场景修改得星
        int sum = 0;
        // Runs before itemGO is nulled. Each item's "ck_<CanvasName>_item<i>" value defaults to 60
        // when unset, and the mean is rounded; e.g. 60 and 81 give 70.5, which Mathf.RoundToInt
        // rounds to the even 70.
        for (int i = 1; i <= itemGO.Length; i++)
        {
            sum = sum + PlayerPrefs.GetInt("ck_" + Exchange.CanvasName + "_item" + i.ToString(), 60);
        }
        float average = ((float)sum / itemGO.Length);
        int score = Mathf.RoundToInt(average);
        UnityControl.StatisticsTime("score_scene", Exchange.CanvasName, score);


        //相应变量置空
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
        if (isAllDone == true)
        {
            // CanvasName must be "Canvas" plus a number, e.g. "Canvas11" gives 11; the next canvas
            // key is set only while the number is below Exchange.maxCanvasMap.
            int canvasNumber = int.Parse(Exchange.CanvasName.Replace("Canvas", string.Empty));
            UnityControl.Statistics("finish_scene", "scene" + canvasNumber);
            if (canvasNumber <= Exchange.maxCanvasMap - 1)
                PlayerPrefs.SetInt(Exchange.MapName + "Canvas" + (canvasNumber + 1), 1);
        }
        else
        {
        }
    }
    /// <summary>
    /// 数据加载
    /// </summary>
    public void loadData()
    {

        string url = string.Empty;
        GameObject tempItem = null;
        //设置UI
        normal = new List<tk2dSprite>();
        // i is 1-based so the keys read "item1" upward while itemGO is read at i-1. Every child is
        // looked up as "line"+j with "normal" and "draw" children, and Find returns null for other
        // names.
        for (int i = 1; i <= itemGO.Length; i++)//初始化
        {
            tempItem = itemGO[i - 1];
            int tempChildLength = tempItem.transform.childCount;
            listBeenColor.Add("item" + i.ToString(), 0);//消除已经上过的颜色
            for (int j = 1; j <= tempChildLength; j++)
            {
                // Only the URL scheme prefix differs by platform; File.Exists below checks the
                // same path without a scheme.
                if (Application.platform == RuntimePlatform.Android)
                {
                    url = "file://" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName +
                    "/item" + i.ToString() + "/" + j.ToString() + ".png";
                }
                else
                {
                    url = "file:///" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName +
                    "/item" + i.ToString() + "/" + j.ToString() + ".png";
                }

                Transform pathLine = tempItem.transform.Find("line" + j.ToString());
                normal.Add(pathLine.Find("normal").GetComponent<tk2dSprite>());//link存储
                // Each line overwrites the item's flag, so the last line decides it; e.g. line1
                // saved and line2 absent leaves the item at 0.
                if (File.Exists(Application.persistentDataPath + "/map1/" + Exchange.CanvasName +
                    "/item" + i.ToString() + "/" + j.ToString() + ".png") == true)
                {
                    //消除已经上过的颜色
                    listBeenColor["item" + i.ToString()] = 1;
                    WWW www = new WWW(url);
                    // Waits for the local read to complete before the error or the texture is
                    // used.
                    while (!www.isDone)
                    {
                    }
                    if (www.error != null)
                    {
                        listBeenColor["item" + i.ToString()] = 0;
                    }
                    else
                    {
                        // Replaces the pixels of the draw sprite's texture with the saved PNG.
                        www.LoadImageIntoTexture(pathLine.Find("draw").GetComponent<SpriteRenderer>().sprite.texture);
                    }
                }
                else
                {
                    listBeenColor["item" + i.ToString()] = 0;
                }
            }
        }
        // Passing true makes a restored complete canvas send "allColor" instead of playing the
        // win.
        checkAll(true);
    }

    /// <summary>
    /// 所有轮廓线的显示与隐藏
    /// </summary>
    private void onNormalAll()
    {
        // Showing raises each outline's sorting order by 2 and hiding lowers it by 2, so paired
        // calls restore the original orders.
        if (isNormalAll == true)
        {
            isNormalAll = false;
            for (int i = 0; i <= normal.Count - 1; i++)
            {
                normal[i].GetComponent<MeshRenderer>().enabled = false;
                normal[i].SortingOrder = normal[i].SortingOrder - 2;
            }
        }
        else
        {
            isNormalAll = true;
            for (int i = 0; i <= normal.Count - 1; i++)
            {
                normal[i].GetComponent<MeshRenderer>().enabled = true;
                normal[i].SortingOrder = normal[i].SortingOrder + 2;
            }
        }
    }

    private void OnEnable()
    {
    }
    private void OnDisable()
    {
    }
}
