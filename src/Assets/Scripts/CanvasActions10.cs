/*
 * Tracks which numbered items of a colouring scene already have saved artwork, and drives the
 * scene's animations from that state. Start registers which action and actionAdd entries belong to
 * items 1 to 4, adjusts layout, then calls loadData. loadData reads saved PNGs into each line's
 * "draw" sprite, fills listBeenColor, and calls checkAll(true). checkAll, also reached from
 * haveColor and noHaveColor, swings item1's action and plays the extra animations. Once every item
 * is coloured it spins ultra[0] and plays two particle systems. pauseAll halts these, and Dispose
 * reports a score and unlocks the next canvas.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;

public class CanvasActions10 : MonoBehaviour
{

    /// <summary>
    /// Key "itemN" (N from 1) maps to 1 when that item counts as coloured and 0 otherwise; loadData
    /// adds one key per itemGO entry.
    /// </summary>
    private Dictionary<string, int> listBeenColor = new Dictionary<string, int>();
    /// <summary>
    /// Item key to indices into action that receive a looping tween once that item is coloured;
    /// only item1 is registered.
    /// </summary>
    private Dictionary<string, int[]> listAction = new Dictionary<string, int[]>();
    /// <summary>
    /// Item key to indices into actionAdd to show and animate; item2 drives two entries, item3 and
    /// item4 one each.
    /// </summary>
    private Dictionary<string, int[]> listActionAdd = new Dictionary<string, int[]>();
    /// <summary>
    /// The "normal" sprite of every line, gathered in loadData and toggled together by onNormalAll.
    /// </summary>
    private List<tk2dSprite> normal;

    public GameObject[] ultra;
    public GameObject[] itemGO;
    public GameObject[] action;
    public GameObject[] actionAdd;
    /// <summary>
    /// Stretched vertically by getOnly() in UIAlignment when getXY() has x at least y.
    /// </summary>
    public GameObject bg;
    public GameObject cao;
    private bool isAllDone;
    /// <summary>
    /// True while the normal sprites are shown; pauseAll switches them off first.
    /// </summary>
    private bool isNormalAll;

    void Start()
    {
        listAction.Add("item1", new int[] { 0 });
        listActionAdd.Add("item2", new int[] { 0, 1 });
        listActionAdd.Add("item3", new int[] { 2 });
        listActionAdd.Add("item4", new int[] { 3 });
        UIAlignment();
        loadData();
    }

    private void UIAlignment()
    {
        // Two factors from g = getOnly(): 1 - (1 - g) * 2 and 1 - (1 - g) / 2. For g = 0.9 they
        // are 0.8 and 0.95, so itemGO[1] gets x / 0.8 (x 1.25) and y x 0.95.
        float baoZhengOethers = 1 - (1 - UIadaptation.getOnly()) * 2;
        float baoZhengOethers1 = 1 - (1 - UIadaptation.getOnly()) / 2;
        if (UIadaptation.getXY().x >= UIadaptation.getXY().y)
        {
            itemGO[1].transform.localPosition = new Vector3(itemGO[1].transform.localPosition.x / baoZhengOethers, itemGO[1].transform.localPosition.y * baoZhengOethers1, 0);
            itemGO[2].transform.localPosition = new Vector3(itemGO[2].transform.localPosition.x / UIadaptation.getOnly(), itemGO[2].transform.localPosition.y, 0);
            itemGO[3].transform.localPosition = new Vector3(itemGO[3].transform.localPosition.x / UIadaptation.getOnly(), itemGO[3].transform.localPosition.y, 0);
            bg.transform.localScale = new Vector3(1, UIadaptation.getOnly(), 1);
            // ultra[0] keeps its x; only its y is scaled by the first factor.
            ultra[0].transform.localPosition = new Vector3(ultra[0].transform.localPosition.x, ultra[0].transform.localPosition.y * baoZhengOethers, 0);
        }
        else
        {
            // In the other case the x positions of itemGO 1 to 3 are multiplied, not divided, by
            // getOnly().
            itemGO[1].transform.localPosition = new Vector3(itemGO[1].transform.localPosition.x * UIadaptation.getOnly(), itemGO[1].transform.localPosition.y, 0);
            itemGO[2].transform.localPosition = new Vector3(itemGO[2].transform.localPosition.x * UIadaptation.getOnly(), itemGO[2].transform.localPosition.y, 0);
            itemGO[3].transform.localPosition = new Vector3(itemGO[3].transform.localPosition.x * UIadaptation.getOnly(), itemGO[3].transform.localPosition.y, 0);
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// itemName is ignored and listBeenColor is untouched; checkAll runs only to restart the
    /// coloured items' animations.
    /// </summary>
    public void noHaveColor(string itemName)
    {
        checkAll(false);
    }

    public void haveColor(string itemName)
    {
        // An unknown name is added as a new key and then counts toward the total in checkAll.
        listBeenColor[itemName] = 1;
        checkAll(false);
    }

    public void checkAll(bool isLoad = false)
    {
        int count = 0;
        foreach (KeyValuePair<string, int> kv in listBeenColor)
        {
            if (kv.Value == 1)
            {
                count++;
                if (listAction.ContainsKey(kv.Key))
                {
                    int[] tempInt = listAction[kv.Key];
                    for (int i = 0; i <= tempInt.Length - 1; i++)
                    {
                        // A paused tween is resumed. Once none is active, item1's transform gets
                        // an endless 0.8 s yoyo between its current rotation and z = -5.
                        if (DOTween.IsTweening(action[tempInt[i]].transform))
                        {
                            action[tempInt[i]].transform.DOPlay();
                        }
                        else
                        {
                            if (kv.Key.Equals("item1"))
                            {
                                action[tempInt[i]].transform.DORotate(new Vector3(0, 0, -5), 0.8f, RotateMode.Fast).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
                            }
                        }
                    }
                }
                if (listActionAdd.ContainsKey(kv.Key))
                {
                    int[] tempInt = listActionAdd[kv.Key];
                    for (int i = 0; i <= tempInt.Length - 1; i++)
                    {
                        // Runs on every checkAll, so each registered extra animation is
                        // reactivated and restarted from frame 1.
                        actionAdd[tempInt[i]].SetActive(true);
                        actionAdd[tempInt[i]].GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
                    }
                }
            }
        }
        // The first time all items are coloured, ultra starts and the parent gets "playWin", or
        // "allColor" when called from loadData. Every later all-coloured pass only resumes ultra.
        // An empty listBeenColor also passes, since 0 == 0.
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

    public void pauseAll(string itemName)
    {
        if (isNormalAll) 
		{
			onNormalAll ();
		}
        int count = 0;
        // itemName must be "item" plus an integer, or int.Parse throws before any pausing.
        int iName = int.Parse(itemName.Substring(4, itemName.Length - 4));
        foreach (KeyValuePair<string, int> kv in listBeenColor)
        {
            if (kv.Value == 1)
            {
                count++;
                if (listAction.ContainsKey(kv.Key))
                {
                    int[] tempInt = listAction[kv.Key];
                    for (int i = 0; i <= tempInt.Length - 1; i++)
                    {
                        // The named item's swing is killed without completing and eased back to
                        // zero rotation over 0.9 s. Other coloured items' action tweens are only
                        // paused.
                        if (itemName.Equals(kv.Key))
                        {
                            action[tempInt[i]].transform.DOKill(false);
                            if (kv.Key.Equals("item1"))
                            {
                                action[tempInt[i]].transform.DORotate(Vector3.zero, 0.9f, RotateMode.Fast);
                            }
                        }
                        else
                        {
                            action[tempInt[i]].transform.DOPause();
                        }
                    }
                }
                if (listActionAdd.ContainsKey(kv.Key))
                {
                    int[] tempInt = listActionAdd[kv.Key];
                    // The named item's extra objects are hidden; every other coloured item's
                    // animators are stopped, and checkAll later reshows and replays them.
                    if (kv.Key.Equals(itemName))
                    {
                        for (int i = 0; i <= tempInt.Length - 1; i++)
                        {
                            actionAdd[tempInt[i]].SetActive(false);
                        }
                    }
                    else
                    {
                        for (int i = 0; i <= tempInt.Length - 1; i++)
                        {
                            actionAdd[tempInt[i]].transform.GetComponent<tk2dSpriteAnimator>().Stop();
                        }
                    }
                }
            }
        }
        // ultra is paused only when every item is coloured, matching when checkAll starts it.
        if (count == listBeenColor.Count)
        {
            pauseUltra();
        }
    }

    public void pauseUltra()
    {
        ultra[0].transform.DOPause();
        // Pauses both particle systems along with ultra[0]'s spin; resumeUltra calls Play on them
        // to continue.
        ultra[1].transform.GetComponent<ParticleSystem>().Pause();
        ultra[2].transform.GetComponent<ParticleSystem>().Pause();
    }

    public void playUltra()
    {
        // ultra[0] turns a full 360 degrees relative to its current angle every 7 s, restarting
        // endlessly.
        ultra[0].transform.DOLocalRotate(new Vector3(0, 0, 360), 7, RotateMode.FastBeyond360).SetRelative().SetLoops(-1, LoopType.Restart);
		// Each particle renderer's sorting order is set to 0 before that system starts playing.
		ultra[1].transform.GetComponent<ParticleSystemRenderer> ().sortingOrder = 0;
		ultra[1].transform.GetComponent<ParticleSystem> ().Play ();
		ultra[2].transform.GetComponent<ParticleSystemRenderer> ().sortingOrder = 0;
		ultra[2].transform.GetComponent<ParticleSystem> ().Play ();
    }

    public void resumeUltra()
    {
        ultra[0].transform.DOPlay();
        ultra[1].transform.GetComponent<ParticleSystem>().Play();
        ultra[2].transform.GetComponent<ParticleSystem>().Play();
    }

    public void playWin()
    {
        transform.parent.SendMessage("playWin");
    }

    /// <summary>
    /// Averages the stored per-item scores, with 60 for any missing key. For example, four items at
    /// 90, 60, 60 and 70 give 280 / 4 = 70. It then clears the arrays and tables, after which other
    /// methods of this component would fail.
    /// </summary>
    public void Dispose()
    {
        int sum = 0;
        for (int i = 1; i <= itemGO.Length; i++)
        {
            sum += PlayerPrefs.GetInt("ck_" + Exchange.CanvasName + "_item" + i, 60);
        }
        float average = (float)sum / itemGO.Length;
        int round = Mathf.RoundToInt(average);
        UnityControl.StatisticsTime("score_scene", Exchange.CanvasName, round);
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
        for (int j = 1; j <= 4; j++)
        {
        }
        if (isAllDone)
        {
            // "Canvas7" yields 7. When 7 <= maxCanvasMap - 1, PlayerPrefs key "<MapName>Canvas8"
            // is set to 1, and scene completion is always reported first.
            int canvasNumber = int.Parse(Exchange.CanvasName.Replace("Canvas", string.Empty));
            UnityControl.Statistics("finish_scene", "scene" + canvasNumber);
            if (canvasNumber <= Exchange.maxCanvasMap - 1)
            {
                PlayerPrefs.SetInt(Exchange.MapName + "Canvas" + (canvasNumber + 1), 1);
            }
        }
        else
        {
        }
    }

    public void loadData()
    {
        string path = string.Empty;
        GameObject itemGO = null;
        normal = new List<tk2dSprite>();
        for (int i = 1; i <= this.itemGO.Length; i++)
        {
            itemGO = this.itemGO[i - 1];
            // Children must be named line1..lineN, each with "normal" and "draw" children,
            // otherwise Find returns null and the next access throws.
            int count = itemGO.transform.childCount;
            listBeenColor.Add("item" + i, 0);
            for (int j = 1; j <= count; j++)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    path = "file://" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i + "/" + j + ".png";
                }
                else
                {
                    path = "file:///" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i + "/" + j + ".png";
                }
                Transform draw = itemGO.transform.Find("line" + j);
                normal.Add(draw.Find("normal").GetComponent<tk2dSprite>());
                if (File.Exists(Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i + "/" + j + ".png"))
                {
                    // Each line rewrites the item's flag, so the item's final state comes from its
                    // last line.
                    listBeenColor["item" + i] = 1;
                    WWW www = new WWW(path);
                    // Busy-waits until the request is done, so every image is loaded within this
                    // call.
                    while (!www.isDone) { }
                    if (www.error != null) { listBeenColor["item" + i] = 0; }
                    else
                    {
                        // Loads the PNG into the texture already used by the line's "draw" sprite.
                        www.LoadImageIntoTexture(draw.Find("draw").GetComponent<SpriteRenderer>().sprite.texture);
                    }
                }
                else
                {
                    listBeenColor["item" + i] = 0;
                }
            }
        }
        // true marks this as a restore, so a fully coloured scene sends "allColor" rather than
        // "playWin".
        checkAll(true);
    }

    /// <summary>
    /// Flips between showing every normal sprite with SortingOrder raised by 2 and hiding them with
    /// it lowered by 2; two calls return to the starting order.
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
            for (int j = 0; j <= normal.Count - 1; j++)
            {
                normal[j].GetComponent<MeshRenderer>().enabled = true;
                normal[j].SortingOrder += 2;
            }
        }
    }

}
