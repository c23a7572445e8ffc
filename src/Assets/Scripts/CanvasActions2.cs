/*
 * Runs a coloring scene whose colored items swing and whose finale spins. Start registers each
 * item's action indices, adapts the layout, then loads saved images. Each load ends in checkAll,
 * which starts or resumes the swing tweens of colored items and, once all items are colored,
 * starts the finale and notifies the parent. pauseAll straightens the item being edited, saving a
 * rotation that the next haveColor or noHaveColor puts back. After completion, onAN1 and onAN2
 * toggle parts of the finale, and Dispose reports an averaged score.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
//1_3
public class CanvasActions2 : MonoBehaviour
{
    /// <summary>
    /// The normal sprite of every line child, filled in loadData and toggled together by
    /// onNormalAll.
    /// </summary>
    private List<tk2dSprite> normal;
    public GameObject ob1, ob2;

    /// <summary>
    /// Finale objects: all but the last entry carry sprite animators, and ultra[2] is spun by a
    /// tween, so at least three entries are assumed.
    /// </summary>
    public GameObject[] ultra;

    /// <summary>
    /// Ordered colorable items; itemGO[k] belongs to key "item(k+1)".
    /// </summary>
    public GameObject[] itemGO;

    public GameObject[] action;

    /// <summary>
    /// Source of the rotation saved in v3Lock when pauseAll straightens an item.
    /// </summary>
    public GameObject[] chexiang;

    /// <summary>
    /// Colored state per "itemN" key, 1 colored and 0 not; its Count is the completion total.
    /// </summary>
    private Dictionary<string, int> listBeenColor = new Dictionary<string, int>();
    /// <summary>
    /// Indices into action for each item; filled in Start.
    /// </summary>
    private Dictionary<string, int[]> listAction = new Dictionary<string, int[]>();

    private bool isAllDone, isNormalAll;

    /// <summary>
    /// While lockIndex is not -1, itemGO[lockIndex] is held at zero rotation until the next
    /// coloring event writes v3Lock back.
    /// </summary>
    private Vector3 v3Lock = Vector3.zero;
    private int lockIndex = -1;

    /// <summary>
    /// Per-item scale values looked up by getItemScale.
    /// </summary>
    public Dictionary<string, float> itemScale = new Dictionary<string, float>();

    // Use this for initialization



    void Start()
    {
        UIAlignment();

        // new int[1] is {0}, so item1 drives action[0] and item5 drives action[4] and action[5].
        // checkAll reads this dictionary without ContainsKey, so every item key loadData creates
        // needs an entry, added before loadData runs.
        listAction.Add("item1", new int[1]);
        listAction.Add("item2", new int[] { 1 });
        listAction.Add("item3", new int[] { 2 });
        listAction.Add("item4", new int[] { 3 });
        listAction.Add("item5", new int[] { 4, 5 });
        listAction.Add("item6", new int[] { 6 });

        loadData();

    }
    //适配界面
    void UIAlignment()
    {
        if (UIadaptation.getXY().x >= UIadaptation.getXY().y)
        {
            // Both branches scale the whole object by getOnly(), using the x scale for both axes
            // so the result stays uniform.
            gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x * UIadaptation.getOnly(), gameObject.transform.localScale.x * UIadaptation.getOnly(), 1);
            
            // Landscape pushes ob1 outward by x*(1-getOnly()): with getOnly() 0.8, x 100 becomes
            // 120; portrait subtracts instead (100 becomes 80) and also shrinks ob1.
            ob1.transform.localPosition += new Vector3(ob1.transform.localPosition.x * (1.0f - UIadaptation.getOnly()), 0, 0);
                    }
        else
        {
            gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x * UIadaptation.getOnly(), gameObject.transform.localScale.x * UIadaptation.getOnly(), 1);
            ob1.transform.localPosition -= new Vector3(ob1.transform.localPosition.x * (1.0f - UIadaptation.getOnly()), 0, 0);
            
            ob1.transform.localScale = new Vector3(ob1.transform.localScale.x * UIadaptation.getOnly(), ob1.transform.localScale.x * UIadaptation.getOnly(), 1);
        }
    }

    void Update()
    {

    }


    // 未涂色
    public void noHaveColor(string itemName)
    {
        // Puts back the rotation that pauseAll replaced before rerunning checkAll.
        if (lockIndex != -1)
        {
            itemGO[lockIndex].transform.eulerAngles = v3Lock;
            lockIndex = -1;
        }

        checkAll();
    }

    //已经涂色
    public void haveColor(string itemName)
    {
        if (lockIndex != -1)
        {
            itemGO[lockIndex].transform.eulerAngles = v3Lock;
            lockIndex = -1;
        }
        // The indexer adds a missing key, which would also raise the completion total.
        listBeenColor[itemName] = 1;



        checkAll();
    }

    //检查本场景中items是否已经全部完成
    public void checkAll(bool isLoad = false)
    {

        int count = 0;
        foreach (KeyValuePair<string, int> item in listBeenColor)
        {
            if (item.Value == 1)
            {
                count++;

                // Throws KeyNotFoundException if a colored item has no listAction entry.
                int[] actions = listAction[item.Key];

                for (int i = 0; i <= actions.Length - 1; i++)
                {
                    // A paused tween is resumed; otherwise an endless yoyo swing to z=10 degrees
                    // starts with a random 1 to 2 s duration, so the objects move out of step.
                    if (DOTween.IsTweening(action[actions[i]].transform))
                    {
                        action[actions[i]].transform.DOPlay();
                    }
                    else
                    {
                        action[actions[i]].transform.DORotate(new Vector3(0, 0, 10), UnityEngine.Random.Range(1f, 2f)).SetLoops(-1, LoopType.Yoyo);
                    }

                }

            }
        }

        // The first completion plays the finale and, unless loading, the win; later completions
        // only resume it.
        if (count == listBeenColor.Count)
        {
            if (isAllDone)
            {
                resumeUltra();
            }
            else
            {
                playUltra();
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

    //暂停所有Actions的动作（item的动作未暂停）
    public void pauseAll(string itemName)
    {
        if (isNormalAll)
        {
            onNormalAll();
        }

        // Converts "itemN" to zero-based N-1, so "item3" gives 2; only results 0 to 4 save a
        // rotation and straighten the item.
        lockIndex = int.Parse(itemName.Substring(4, itemName.Length - 4)) - 1;

        if (lockIndex >= 0 && lockIndex <= 4)
        {
            // The saved angle is the matching chexiang entry's, not the item's own; it is applied
            // to the item on the next haveColor or noHaveColor.
            v3Lock = chexiang[lockIndex].transform.eulerAngles;
            itemGO[lockIndex].transform.eulerAngles = Vector3.zero;
        }
        int count = 0;
        foreach (KeyValuePair<string, int> item in listBeenColor)
        {
            if (item.Value == 1)
            {
                count++;

                int[] actions = listAction[item.Key];

                for (int i = 0; i <= actions.Length - 1; i++)
                {
                    // The edited item's swings are killed and eased to zero over 0.9 s, while
                    // other items' swings are only paused for checkAll to resume.
                    if (itemName.Equals(item.Key))
                    {
                        action[actions[i]].transform.DOKill(false);
                        action[actions[i]].transform.DORotate(Vector3.zero, 0.9f);

                    }
                    else
                    {
                        action[actions[i]].transform.DOPause();
                    }


                }

            }
        }

        // The finale is paused only when all items are colored.
        if (count == listBeenColor.Count)
        {
            pauseUltra();
        }
    }

    public void pauseUltra()
    {
        // Pauses the animators of all ultra entries but the last, then the ultra[2] spin and each
        // item's swing.
        for (int i = 0; i <= ultra.Length - 2; i++)
        {
            ultra[i].GetComponent<tk2dSpriteAnimator>().Pause();
        }

        ultra[2].transform.DOPause();

        for (int i = 0; i <= itemGO.Length - 1; i++)
        {
            itemGO[i].transform.DOPause();
        }
    }

    public void playUltra()
    {
        for (int i = 0; i <= ultra.Length - 2; i++)
        {
            ultra[i].GetComponent<tk2dSpriteAnimator>().Play();
        }

        // ultra[2] turns a full circle every 10 s and restarts endlessly; FastBeyond360 makes the
        // 360 target a whole turn rather than no movement.
        ultra[2].transform.DORotate(new Vector3(0, 0, 360), 10, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart);

        for (int i = 0; i <= itemGO.Length - 1; i++)
        {
            // Each item yoyos between its current rotation and zero once per second, endlessly.
            itemGO[i].transform.DORotate(new Vector3(0, 0, 0), 1).SetLoops(-1, LoopType.Yoyo);
        }
    }

    public void resumeUltra()
    {
        // Mirrors pauseUltra, resuming the same animators and tweens.
        for (int i = 0; i <= ultra.Length - 2; i++)
        {
            ultra[i].GetComponent<tk2dSpriteAnimator>().Resume();
        }

        ultra[2].transform.DOPlay();

        for (int i = 0; i <= itemGO.Length - 1; i++)
        {
            itemGO[i].transform.DOPlay();
        }
    }

    public void playWin()
    {

        // The parent receives playWin by SendMessage.
        transform.parent.SendMessage("playWin");
    }

    //销毁
    public void Dispose()
    {

        int sum = 0;

        for (int i = 1; i <= itemGO.Length; i++)
        {
            // Items with no saved score count as 60; scores 90, 60 and 75 average 75, and
            // RoundToInt rounds halves to even.
            sum += PlayerPrefs.GetInt("ck_" + Exchange.CanvasName + "_item" + i.ToString(), 60);
        }

        float average = ((float)sum / (float)(itemGO.Length));

        int point = Mathf.RoundToInt(average);

        UnityControl.StatisticsTime("score_scene", Exchange.CanvasName, point);

        // Released only after the score loop, which still reads itemGO.Length.
        action = null;
        itemGO = null;
        ultra = null;
        normal.Clear();
        normal = null;
        listAction.Clear();
        listAction = null;
        listBeenColor.Clear();
        listBeenColor = null;

        if (isAllDone)
        {
            // "Canvas2" gives 2; the next canvas's flag is set only while this number is below
            // maxCanvasMap.
            int i = int.Parse(Exchange.CanvasName.Replace("Canvas", string.Empty));

            UnityControl.Statistics("finish_scene", "scene" + i);


            if (i <= Exchange.maxCanvasMap - 1)
            {
                PlayerPrefs.SetInt(Exchange.MapName + "Canvas" + (i + 1).ToString(), 1);
            }

        }
    }


    //加载保存的着色结果
    public void loadData()
    {
        string pathRead = string.Empty;
        GameObject item = null;
        normal = new List<tk2dSprite>();
        // Rebuilds colored state and normal sprites from PNGs saved per item and line under
        // persistentDataPath/map1/<canvas>.
        for (int i = 1; i <= itemGO.Length; i++)
        {
            item = itemGO[i - 1];
            int lineCount = item.transform.childCount;
            listBeenColor.Add("item" + i.ToString(), 0);
            for (int j = 1; j <= lineCount; j++)
            {

                if (Application.platform == RuntimePlatform.Android)
                {
                    pathRead = "file://" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i.ToString() + "/" + j.ToString() + ".png";
                }
                else
                {
                    pathRead = "file:///" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i.ToString() + "/" + j.ToString() + ".png";

                }

                Transform childT = item.transform.Find("line" + j.ToString());
                normal.Add(childT.Find("normal").GetComponent<tk2dSprite>());

                // The flag is rewritten for each line, so the last line decides whether the item
                // counts as colored.
                if (File.Exists(Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i.ToString() + "/" + j.ToString() + ".png"))
                {
                    listBeenColor["item" + i.ToString()] = 1;
                    WWW loadPic = new WWW(pathRead);
                    // Waits until the request is done; an error marks the item uncolored,
                    // otherwise the PNG replaces the draw sprite's texture pixels.
                    while (!loadPic.isDone) { }
                    if (loadPic.error != null)
                    { listBeenColor["item" + i.ToString()] = 0; }
                    else
                    {
                        loadPic.LoadImageIntoTexture(childT.Find("draw").GetComponent<SpriteRenderer>().sprite.texture);
                    }
                }
                else
                {
                    listBeenColor["item" + i.ToString()] = 0;

                }

            }

        }
        // With isLoad true, a fully colored scene sends allColor to the parent instead of playing
        // the win.
        checkAll(true);
    }

    /// <summary>
    /// Showing raises each normal sprite's SortingOrder by 2 and hiding lowers it, so calls must
    /// alternate.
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

    /// <summary>
    /// Only after completion, toggles pause on the ultra[0] animator.
    /// </summary>
    private void onAN1()
    {
        if (isAllDone)
        {
            if (ultra[0].GetComponent<tk2dSpriteAnimator>().Paused)
            {
                ultra[0].GetComponent<tk2dSpriteAnimator>().Resume();
            }
            else
            {
                ultra[0].GetComponent<tk2dSpriteAnimator>().Pause();
            }
        }
    }

    /// <summary>
    /// Only after completion, toggles the ultra[2] spin, each item's swing and the ultra[1]
    /// animator; each is toggled separately, so they stay in step only while they share one paused
    /// state.
    /// </summary>
    private void onAN2()
    {
        if (isAllDone)
        {
            ultra[2].transform.DOTogglePause();

            for (int i = 0; i <= itemGO.Length - 1; i++)
            {
                DOTween.TogglePause(itemGO[i].transform);
            }


            if (ultra[1].GetComponent<tk2dSpriteAnimator>().Paused)
            {
                ultra[1].GetComponent<tk2dSpriteAnimator>().Resume();
            }
            else
            {
                ultra[1].GetComponent<tk2dSpriteAnimator>().Pause();
            }
        }

    }

    void OnDestroy()
    {
        
    }

    /// <summary>
    /// Returns the stored scale for itemName, or -1 when the dictionary is empty or lacks the key,
    /// so callers treat -1 as no value.
    /// </summary>
    public float getItemScale(string itemName)
    {
        if (itemScale.Count > 0)
        {
            if (itemScale.ContainsKey(itemName))
            {
                return itemScale[itemName];
            }
            return -1;
        }
        return -1;
    }
}
