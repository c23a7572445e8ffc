/*
 * Runs one coloring scene: Start adapts the layout to the screen's proportions, then restores
 * saved line images for each item from persistent storage and marks which items are colored.
 * Coloring events come in through haveColor and noHaveColor, and both lead to checkAll. checkAll
 * resumes the animations linked to colored items. Once all items in listBeenColor are colored, it
 * tells the parent to play the win sequence, or only sends allColor during loading. pauseAll
 * freezes the other items' animations while one item is edited, and Dispose reports an averaged
 * score and sets the next canvas's PlayerPrefs flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
//飞龙
public class CanvasActions19 : MonoBehaviour
{
    /// <summary>
    /// The normal sprite under each line child of each item, collected in loadData and shown or
    /// hidden together by onNormalAll.
    /// </summary>
    private List<tk2dSprite> normal;
    public GameObject[] ultra;
    /// <summary>
    /// itemGO is ordered so itemGO[k] is item k+1; action and actionAdd are indexed by the int
    /// arrays stored in listAction and listActionAdd.
    /// </summary>
    public GameObject[] itemGO, action, actionAdd;
    /// <summary>
    /// Colored state per key "item1".."itemN": 1 means colored, 0 not; its Count is the total that
    /// checkAll and pauseAll compare against.
    /// </summary>
    private Dictionary<string, int> listBeenColor = new Dictionary<string, int>();
    /// <summary>
    /// Maps an item key to indices into action whose tweens belong to that item.
    /// </summary>
    private Dictionary<string, int[]> listAction = new Dictionary<string, int[]>();
    /// <summary>
    /// Maps an item key to indices into actionAdd whose sprite animators appear and play once that
    /// item is colored.
    /// </summary>
    private Dictionary<string, int[]> listActionAdd = new Dictionary<string, int[]>();

    /// <summary>
    /// isAllDone turns true at the first full completion, so later completions resume the finale
    /// instead of restarting it; isNormalAll records whether the normal sprites are currently
    /// shown.
    /// </summary>
    private bool isAllDone, isNormalAll;
    public GameObject bg;
    // Use this for initialization



    void Start()
    {
        UIAlignment();
        // loadData ends with checkAll(true), so a scene saved fully colored notifies its parent
        // right at startup.
        loadData();
    }
    //适配界面
    void UIAlignment()
    {

        float t1 = 1f - (1.0f - UIadaptation.getOnly()) / 2;

        // Positions and background scale change only when getXY's x is at least its y; otherwise
        // the authored layout stays.
        if (UIadaptation.getXY().x >= UIadaptation.getXY().y)
        {
            // Items 3 and 5 have x divided by getOnly() and item 4 has x multiplied; with
            // getOnly() 0.8 an x of 100 becomes 125 for items 3 and 5 and 80 for item 4, so itemGO
            // needs at least five entries.
            itemGO[2].transform.localPosition = new Vector3(itemGO[2].transform.localPosition.x / UIadaptation.getOnly(), itemGO[2].transform.localPosition.y, 0);
            itemGO[3].transform.localPosition = new Vector3(itemGO[3].transform.localPosition.x * UIadaptation.getOnly(), itemGO[3].transform.localPosition.y, 0);
            itemGO[4].transform.localPosition = new Vector3(itemGO[4].transform.localPosition.x / UIadaptation.getOnly(), itemGO[4].transform.localPosition.y, 0);
            // Only the background's y scale is multiplied by getOnly(); its x scale is set to 1.
            bg.transform.localScale = new Vector3(1, bg.transform.localScale.y * UIadaptation.getOnly(), 1);
                    }
        else
        {

        }
    }

    void Update()
    {

    }


    // 未涂色
    public void noHaveColor(string itemName)
    {


        // The item's entry is left unchanged; rerunning checkAll resumes the paused animations of
        // colored items after editing.
        checkAll();
    }

    //已经涂色
    public void haveColor(string itemName)
    {
        // The indexer adds the key if it is missing, which would raise the total checkAll compares
        // against, so callers pass the "itemN" names created in loadData.
        listBeenColor[itemName] = 1;



        checkAll();
    }

    //检查本场景中items是否已经全部完成
    public void checkAll(bool isLoad = false)
    {

        // Counts colored items and, for each one, resumes its linked animations, so this also
        // serves as the resume step after pauseAll.
        int count = 0;
        foreach (KeyValuePair<string, int> item in listBeenColor)
        {
            if (item.Value == 1)
            {
                count++;

                if (listAction.ContainsKey(item.Key))
                {


                    int[] actions = listAction[item.Key];

                    for (int i = 0; i <= actions.Length - 1; i++)
                    {
                        // Only a tween that already exists, such as one paused by pauseAll, is
                        // resumed; no tween is created here.
                        if (DOTween.IsTweening(action[actions[i]].transform))
                        {
                            action[actions[i]].transform.DOPlay();
                        }
                        else
                        {
                        }

                    }
                }

                if (listActionAdd.ContainsKey(item.Key))
                {
                    int[] actions = listActionAdd[item.Key];

                    for (int i = 0; i <= actions.Length - 1; i++)
                    {
                        // Add-on objects are shown again and replayed from frame 1, undoing the
                        // hide or stop done in pauseAll.
                        actionAdd[actions[i]].SetActive(true);
                        actionAdd[actions[i]].GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);


                    }
                }

            }
        }

        // With 5 items all marked 1 this branch runs; the first time it starts the finale, later
        // times only resume it.
        if (count == listBeenColor.Count)
        {
            if (isAllDone)
            {
                resumeUltra();
            }
            else
            {
                playUltra();
                // During loading the win sequence is not replayed; the parent only receives
                // allColor.
                if (!isLoad)
                {
                    playWin();
                }
                else
                {
                    transform.parent.SendMessage("allColor");
                }
            }
            // Set after the branch so the first completion takes the play path.
            isAllDone = true;
        }
    }

    //暂停所有Actions的动作（item的动作未暂停）
    public void pauseAll(string itemName)
    {
        // If the normal sprites are showing, onNormalAll switches them back off first.
        if (isNormalAll)
        {
            onNormalAll();
        }

        int count = 0;

        // Reads the number after the four-character prefix, so "item3" gives 3; a shorter name or
        // a non-numeric suffix throws.
        int index = int.Parse(itemName.Substring(4, itemName.Length - 4));


        foreach (KeyValuePair<string, int> item in listBeenColor)
        {
            if (item.Value == 1)
            {
                count++;

                if (listAction.ContainsKey(item.Key))
                {
                    int[] actions = listAction[item.Key];

                    for (int i = 0; i <= actions.Length - 1; i++)
                    {
                        // The item being edited has its tweens killed and turns back to zero
                        // rotation over 0.9 s; the others' tweens are only paused so checkAll can
                        // resume them.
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

                if (listActionAdd.ContainsKey(item.Key))
                {
                    int[] actions = listActionAdd[item.Key];

                    // The edited item's add-on objects are hidden, the others only stopped;
                    // checkAll reactivates and replays both.
                    if (item.Key.Equals(itemName))
                    {
                        for (int i = 0; i <= actions.Length - 1; i++)
                        {
                            actionAdd[actions[i]].SetActive(false);
                        }
                    }
                    else
                    {
                        for (int i = 0; i <= actions.Length - 1; i++)
                        {
                            actionAdd[actions[i]].transform.GetComponent<tk2dSpriteAnimator>().Stop();
                        }
                    }
                }

            }
        }

        // The finale is paused only when the scene is complete.
        if (count == listBeenColor.Count)
        {
            pauseUltra();
        }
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

        // The parent object receives playWin by SendMessage and handles the win sequence.
        transform.parent.SendMessage("playWin");
    }


    //销毁
    public void Dispose()
    {
        // Averages the per-item scores saved under "ck_<canvas>_item<i>", counting 60 for an item
        // with no saved score; scores 80, 60 and 70 sum to 210 and average 70.
        int sum = 0;

        for (int i = 1; i <= itemGO.Length; i++)
        {
            sum += PlayerPrefs.GetInt("ck_" + Exchange.CanvasName + "_item" + i.ToString(), 60);
        }

        float average = ((float)sum / (float)(itemGO.Length));

        // Mathf.RoundToInt sends halves to the even integer, so 70.5 becomes 70.
        int point = Mathf.RoundToInt(average);

        UnityControl.StatisticsTime("score_scene", Exchange.CanvasName, point);

        // References are released only after the score loop, which still needs itemGO.Length.
        action = null;
        itemGO = null;
        ultra = null;
        normal.Clear();
        normal = null;
        if (listAction != null)
        { listAction.Clear(); }
        listAction = null;
        listBeenColor.Clear();
        listBeenColor = null;
        for (int i = 1; i <= 4; i++)
        {

        }

        if (isAllDone)
        {
            // The canvas number is the name without "Canvas", so "Canvas19" gives 19; any other
            // leftover text makes int.Parse throw.
            int i = int.Parse(Exchange.CanvasName.Replace("Canvas", string.Empty));

            UnityControl.Statistics("finish_scene", "scene" + i);


            // The flag for canvas i+1 is set only while i is below maxCanvasMap, so the last
            // canvas sets nothing.
            if (i <= Exchange.maxCanvasMap - 1)
            {
                PlayerPrefs.SetInt(Exchange.MapName + "Canvas" + (i + 1).ToString(), 1);
            }

        }
    }

    //加载保存的着色结果
    public void loadData()
    {
        // For item i and child j, looks for persistentDataPath/map1/<canvas>/item<i>/<j>.png,
        // loads it into the texture of child line<j>'s draw sprite, and collects that child's
        // normal sprite.
        string pathRead = string.Empty;
        GameObject item = null;
        normal = new List<tk2dSprite>();
        for (int i = 1; i <= itemGO.Length; i++)
        {
            item = itemGO[i - 1];
            int lineCount = item.transform.childCount;
            // Each item starts uncolored under the key format that haveColor and pauseAll expect.
            listBeenColor.Add("item" + i.ToString(), 0);
            for (int j = 1; j <= lineCount; j++)
            {

                // The file URL gets two slashes after "file:" on Android and three elsewhere.
                if (Application.platform == RuntimePlatform.Android)
                {
                    pathRead = "file://" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i.ToString() + "/" + j.ToString() + ".png";
                }
                else
                {
                    pathRead = "file:///" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i.ToString() + "/" + j.ToString() + ".png";

                }
                // Children must be named line1..lineN to match childCount; a missing name makes
                // Find return null and the next line throw.
                Transform childT = item.transform.Find("line" + j.ToString());
                normal.Add(childT.Find("normal").GetComponent<tk2dSprite>());

                // The flag is rewritten for every line, so the last line decides: if 1.png exists
                // but 2.png does not, the item ends at 0.
                if (File.Exists(Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i.ToString() + "/" + j.ToString() + ".png"))
                {
                    listBeenColor["item" + i.ToString()] = 1;
                    WWW loadPic = new WWW(pathRead);
                    // The loop waits until the request reports done; a load error marks the item
                    // uncolored.
                    while (!loadPic.isDone) { }
                    if (loadPic.error != null)
                    { listBeenColor["item" + i.ToString()] = 0; }
                    else
                    {
                        // Loads the PNG into the draw sprite's existing texture, replacing its
                        // pixels.
                        loadPic.LoadImageIntoTexture(childT.Find("draw").GetComponent<SpriteRenderer>().sprite.texture);
                    }
                }
                else
                {
                    listBeenColor["item" + i.ToString()] = 0;

                }

            }

        }
        checkAll(true);
    }

    /// <summary>
    /// Shows or hides all normal sprites at once, raising SortingOrder by 2 on show and lowering it
    /// on hide, so calls must alternate to keep orders balanced.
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
