/*
 * Tracks which numbered items of one coloring scene have been painted and drives the scene's extra
 * animations from that state. On Start it adapts the background to the screen shape. loadData then
 * copies any saved line images from persistent storage into the sprites' textures, flags each item
 * and ends with checkAll(true). haveColor, noHaveColor and pauseAll all work from the shared
 * listBeenColor flags, and checkAll tells the parent object once every item is flagged. Dispose
 * reports the scene score and unlocks the next scene; it nulls the shared state, so it has to be
 * the last call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using DG.Tweening;
public class CanvasActions16 : MonoBehaviour
{

	/// <summary>
	/// Outline sprites, one per line child, collected by loadData in item-then-line order;
	/// onNormalAll shows or hides all of them together.
	/// </summary>
	private List<tk2dSprite> normal;
	public GameObject[] ultra;
	public GameObject[] itemGO;
	public GameObject[] action;
	public GameObject[] actionAdd;
	private bool isAllDone;
	private bool isNormalAll;

	public GameObject bg;
	public GameObject hutt;

	/// <summary>
	/// Key is "item" plus the 1-based item index; value 1 means colored and 0 means not. The number
	/// of keys is how many items must be colored for completion.
	/// </summary>
	Dictionary<string, int> listBeenColor = new Dictionary<string, int>();
	/// <summary>
	/// Maps an item key to indexes into action; an index outside that array throws when the item is
	/// checked or paused.
	/// </summary>
	Dictionary<string, int[]> listAction = new Dictionary<string, int[]>();
	/// <summary>
	/// Same as listAction but indexes into actionAdd, whose objects must carry a
	/// tk2dSpriteAnimator.
	/// </summary>
	Dictionary<string, int[]> listActionAdd = new Dictionary<string, int[]>();
	// Use this for initialization
	void Start()
	{
		UIAlignment();
		loadData();
	}
    void UIAlignment()
    {
        float restScaleOnlyY = 1-(1 - UIadaptation.getOnly()) * 2;
        // When width is at least height, bg is stretched vertically by the adaptation factor and
        // hutt's Y is scaled by the same factor, e.g. factor 0.9 turns Y 2 into 1.8; taller
        // screens keep the authored layout.
        if (UIadaptation.getXY().x >= UIadaptation.getXY().y)
        {
            bg.transform.localScale = new Vector3(1, UIadaptation.getOnly(), 1);
            hutt.transform.localPosition = new Vector3(hutt.transform.localPosition.x, hutt.transform.localPosition.y * UIadaptation.getOnly(), 0);
        }
        else
        {
            return;
        }
    }
    // Update is called once per frame
    void Update()
	{
		
		 

	}

	/// <summary>
	/// Leaves the item's flag as it is and only re-runs the completion check.
	/// </summary>
	public void noHaveColor(string itemName)
	{
		checkAll();
	}

	public void haveColor(string itemName)
	{
		// The indexer adds an unknown name as a new entry, which raises the count that checkAll
		// needs for completion.
		listBeenColor[itemName] = 1;
		checkAll();
	}


	/// <summary>
	/// Completion means the flagged count equals the entry count, so an empty dictionary also
	/// counts as complete. The first completion plays the ultra effect and then either the win or,
	/// during loading, an allColor message to the parent; later completions only resume.
	/// </summary>
	public void checkAll(bool isLoad =false)
	{
		int haveColorNum = 0;
		foreach (KeyValuePair<string, int> item in listBeenColor)
		{
			
			if (item.Value == 1)
			{
				haveColorNum++;
				 
				if (listAction.ContainsKey(item.Key))
				{
					int[] tempAction = listAction[item.Key];
					for (int i = 0; i <= tempAction.Length - 1; i++)
					{
                        // Only resumes tweens that DOTween still holds on that transform; killed
                        // tweens are not recreated.
                        if (DG.Tweening.DOTween.IsTweening(action[tempAction[i]].transform))
                            action[tempAction[i]].transform.DOPlay();
					}
				}
				if (listActionAdd.ContainsKey(item.Key))
				{
					int[] tempActionAdd = listActionAdd[item.Key];
					for (int i = 0; i <= tempActionAdd.Length - 1; i++)
					{
						actionAdd[tempActionAdd[i]].SetActive(true);
						// Restarts the extra animation from frame 1 every time the check runs.
						actionAdd[tempActionAdd[i]].GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
					}
				}
				 
			}
		}
		
		if (haveColorNum == listBeenColor.Count)
		{
			if (isAllDone) resumeUltra();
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




	/// <summary>
	/// itemName must be "item" followed by a number, e.g. "item3"; otherwise int.Parse throws
	/// before anything is paused. The named item's motions are reset, and every other colored
	/// item's motions are frozen.
	/// </summary>
	public void pauseAll(string itemName)
	{
		// Hides the outline overlay first if it is showing.
		if (isNormalAll)
		{
			onNormalAll();
		}
		
		int haveColorNum = 0;
		int itemNumber = int.Parse(itemName.Substring(4, itemName.Length - 4));
        foreach (KeyValuePair<string, int> item in listBeenColor)
		{
			if (item.Value == 1)
			{
				haveColorNum++;
				if (listAction.ContainsKey(item.Key))
				{
					int[] tempAction = listAction[item.Key];
					for (int i = 0; i <= tempAction.Length - 1; i++)
					{
						if (itemName.Equals(item.Key))
						{
							// Kills the tweens without completing them, so the 0.9 s rotation back
							// to zero starts from the current angle.
							action[tempAction[i]].transform.DOKill(false);
							action[tempAction[i]].transform.DORotate(Vector3.zero, 0.9f);
						}
						else
                        {
                            action[tempAction[i]].transform.DOPause();
						}
					}
				}
				if (listActionAdd.ContainsKey(item.Key))
				{
					int[] tempActionAdd = listActionAdd[item.Key];
					if (item.Key.Equals(itemName))
					{
						for (int i = 0; i <= tempActionAdd.Length - 1; i++)
						{
							actionAdd[tempActionAdd[i]].SetActive(false);
						}
					}
					else
					{
						for (int i = 0; i <= tempActionAdd.Length - 1; i++)
						{
							actionAdd[tempActionAdd[i]].transform.GetComponent<tk2dSpriteAnimator>().Stop();
						}
					}
				}
			}
		}
		if (haveColorNum == listBeenColor.Count)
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
		transform.parent.SendMessage("playWin");
	}


	public void Dispose()
	{
        int sumColor = 0;
        // Averages each item's stored value, using 60 for an item with no stored key; e.g. 70, 80
        // and 85 give 235 / 3 = 78.33, reported as 78.
        for (int i = 1; i <= itemGO.Length; i++)
        {
            sumColor += PlayerPrefs.GetInt("ck_" + Exchange.CanvasName + "_item" + i.ToString(), 60);
        }
        float average = (float)sumColor / (float)itemGO.Length;
        int score = Mathf.RoundToInt(average);
        UnityControl.StatisticsTime("score_scene", Exchange.CanvasName, score);
        // From here the shared state is nulled, so any later call on this component, including a
        // second Dispose, throws.
        action = null;

		itemGO = null;

		ultra = null;

		normal.Clear();
		normal = null;
		if (listAction != null) listAction.Clear();
		listAction = null;
		listBeenColor.Clear();
		listBeenColor = null;
		for (int i = 1; i <= 4; i++)
		{
		}
		
		if (isAllDone)
		{
			// E.g. "Canvas16" gives 16, and the key MapName + "Canvas17" is set to 1 when 16 <=
			// maxCanvasMap - 1.
			int sceneN = int.Parse(Exchange.CanvasName.Replace("Canvas", string.Empty));//关卡名
			UnityControl.Statistics("finish_scene", "scene"+sceneN);//关卡名

			if (sceneN <= (Exchange.maxCanvasMap-1))//没达到最大值 m解锁下一个canvas关卡
			{
				PlayerPrefs.SetInt(Exchange.MapName + "Canvas" + (sceneN + 1).ToString(), 1);
			}
		}
		else
		{
			 
		}
	}

	/// <summary>
	/// 加载数据
	/// </summary>
	public void loadData()
	{
		string dataPath = string.Empty;
		GameObject item = null;
		normal = new List<tk2dSprite>();

		// Item and line numbers are 1-based to match the saved files item{i}/{l}.png under
		// persistentDataPath/map1/CanvasName.
		for (int i = 1; i <= itemGO.Length; i++)
		{
			item = itemGO[i - 1];
			int lineNum = item.transform.childCount;
			listBeenColor.Add("item" + i.ToString(), 0);
			for (int l = 1; l <= lineNum; l++)
			{
				// Only the URL prefix differs by platform; the File.Exists check below uses the
				// plain path.
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					dataPath = "file://" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i.ToString() + "/" + l.ToString() + ".png";
				}
				else
				{
					dataPath = "file:///" + Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i.ToString() + "/" + l.ToString() + ".png";
				}
				// Each child of an item must be named line1..lineN and have normal and draw
				// children; a missing name makes Find return null and the next call throw.
				Transform line = item.transform.Find("line" + l.ToString());
				normal.Add(line.Find("normal").GetComponent<tk2dSprite>());
				if (File.Exists(Application.persistentDataPath + "/map1/" + Exchange.CanvasName + "/item" + i.ToString() + "/" + l.ToString() + ".png"))
				{
					// Each line overwrites the item's flag, so after the inner loop the flag holds
					// the result for the last line.
					listBeenColor["item" + i.ToString()] = 1;
					WWW www = new WWW(dataPath);
					// Blocks until the local file has been read, so the texture is filled before
					// checkAll runs.
					while (!www.isDone) { }
					if (www.error == null)
					{
						// Replaces the contents of the texture that the draw sprite already uses.
						www.LoadImageIntoTexture(line.Find("draw").GetComponent<SpriteRenderer>().sprite.texture);
					}
					else
					{
						listBeenColor["item" + i.ToString()] = 0;
					}
				}
				else
				{
					listBeenColor["item" + i.ToString()] = 0;
				}
			}
		}
		// With isLoad true, a scene that is already fully colored sends allColor instead of
		// playing the win.
		checkAll(true);

	}



	/// <summary>
	/// Each call flips the flag. Showing raises every outline's sorting order by 2 and hiding
	/// lowers it by 2, so a show followed by a hide leaves the orders as authored.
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
