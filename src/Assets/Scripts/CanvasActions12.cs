/*
 * Manages another colouring canvas with the same load, colour-check, pause and dispose flow. Start
 * maps item4 and item5 to rotating action objects and item1 to an animated extra object, then
 * loads saved drawings. While item5 is coloured, the whole itemGO[4] also bobs. The ultra effect
 * here is a single tk2d sprite animation. UIAlignment shifts items and stretches the background
 * for both landscape and portrait screens.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;

public class CanvasActions12 : MonoBehaviour 
{
	private List<tk2dSprite> normal;//可能需要存放到狒数组
	public GameObject[] ultra;
	public GameObject[] itemGO;

	/// <summary>
	/// Scaled by UIAlignment to follow the screen ratio on one axis.
	/// </summary>
	public GameObject bg;
	public GameObject cao;

	Dictionary<string,int> listBeenColor=new Dictionary<string,int>();//消除已经上过的颜色
	Dictionary<string,int[]> listAction=new Dictionary<string, int[]>();//Item包含的动作//不包含渐渐添加的
	Dictionary<string,int[]> listActionAdd=new Dictionary<string, int[]>();//Item包含的动作 渐渐添加的
	public GameObject[] action;//不包含渐渐添加的
	public GameObject[] actionAdd;//渐渐添加的
	bool isAllDone;//是否所有颜色均上完
	private bool isNormalAll=false;//是否显示轮廓线
	void Start () 
	{
		// Both maps are filled before loadData, whose closing checkAll(true) reads them.
		listAction.Add ("item4", new int[]{ 0});
		listAction.Add ("item5", new int[]{ 1,2});
		// item1 has no rotation; being coloured activates actionAdd[0] and plays its animation.
		listActionAdd.Add ("item1", new int[]{ 0});
		UIAlignment();
		loadData ();
	}

	private void UIAlignment()
	{
		// With a ratio r, this is 1 - 2(1 - r); e.g. r = 0.9 gives 0.8, so a portrait y of 1
		// becomes 1.25.
		float orthographicSizeUI = 1f - ((1f - UIadaptation.getOnly()) * 2);//根据比例改变运动路线以及背景
		// Landscape divides the x of items 0 to 4 by r and scales the background's y by r;
		// portrait adjusts the y of items 0, 1 and 4 and scales the background's x instead.
		if (UIadaptation.getXY().x >= UIadaptation.getXY().y)
		{
            itemGO[0].transform.localPosition = new Vector3(itemGO[0].transform.localPosition.x / UIadaptation.getOnly(), itemGO[0].transform.localPosition.y
                , 0);
            itemGO[1].transform.localPosition = new Vector3(itemGO[1].transform.localPosition.x / UIadaptation.getOnly(), itemGO[1].transform.localPosition.y
                , 0);
            itemGO[2].transform.localPosition = new Vector3(itemGO[2].transform.localPosition.x / UIadaptation.getOnly(), itemGO[2].transform.localPosition.y
                , 0);
            itemGO[3].transform.localPosition = new Vector3(itemGO[3].transform.localPosition.x / UIadaptation.getOnly(), itemGO[3].transform.localPosition.y
               , 0);
            itemGO[4].transform.localPosition = new Vector3(itemGO[4].transform.localPosition.x / UIadaptation.getOnly(), itemGO[4].transform.localPosition.y
               , 0);
			bg.transform.localScale=new Vector3(1,UIadaptation.getOnly(),0);
		}
		else
		{
            itemGO[0].transform.localPosition = new Vector3(itemGO[0].transform.localPosition.x, itemGO[0].transform.localPosition.y / orthographicSizeUI, 0);
            itemGO[1].transform.localPosition = new Vector3(itemGO[1].transform.localPosition.x, itemGO[1].transform.localPosition.y / orthographicSizeUI, 0);
            // Item 4 is divided by r itself rather than by orthographicSizeUI.
            itemGO[4].transform.localPosition = new Vector3(itemGO[4].transform.localPosition.x, itemGO[4].transform.localPosition.y / UIadaptation.getOnly(), 0);
         	bg.transform.localScale=new Vector3(UIadaptation.getOnly(),1,0);
		}
	}

	void Update () 
	{
	}

	/// <summary>
	/// 没有颜色
	/// </summary>
	public void noHaveColor(string itemName)
	{
		checkAll();
	}
	/// <summary>
	/// 有颜色
	/// </summary>
	public void haveColor(string itemName)
	{
		listBeenColor [itemName] = 1;
		checkAll();
	}
	/// <summary>
	/// 检查是否都有颜色
	/// </summary>
	public void checkAll(bool isLoad=false)
	{
		//遍历 满足条件 则相应播动画
		int count=0;
		// Same pass as in the other canvases: coloured items start or resume their loops, and the
		// effects start once all are coloured.
		foreach (KeyValuePair<string,int> kvp in listBeenColor) 
		{
			if(kvp.Value==1)
			{
				count++;
				// The bob is relative: from the current y to y + 0.3 and back, taking 1 to 1.3 s
				// at random.
				if (kvp.Key.Equals ("item5")==true)
				{
					if(DOTween.IsTweening(itemGO[4].transform)==true)
					{
						itemGO[4].transform.DOPlay();
					}
					else
					{
						itemGO [4].transform.DOLocalMoveY (0.3f,Random.Range(1, 1.3f)).SetEase(Ease.Linear).SetLoops (-1, LoopType.Yoyo).SetRelative();
					}
				}
				//遍历动画组 播放相应item动画
				if(listAction.ContainsKey(kvp.Key)==true)
				{
					int[] temp=listAction[kvp.Key];
					for(int i=0;i<=temp.Length-1;i++)
					{
						if(DOTween.IsTweening(action[temp[i]].transform)==true)
						{
							action[temp[i]].transform.DOPlay();
						}
						else
						{
							if (kvp.Key.Equals ("item4") == true) {
								// Swings to -5 degrees and back with a random 1 to 1.3 s period.
								action [temp [i]].transform.DORotate (new Vector3 (0f, 0f, -5f), Random.Range(1, 1.3f)).SetEase(Ease.Linear).SetLoops (-1, LoopType.Yoyo);
							} else if (kvp.Key.Equals ("item5") == true)
							{
								if(i==0)
								{
									// item5's two parts swing to -35 and +35 degrees, one second
									// each way.
									action[temp[i]].transform.DORotate(new Vector3(0f, 0f, -35f), 1).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
								}
								else
								{
									action[temp[i]].transform.DORotate(new Vector3(0f, 0f, 35f), 1).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
								}
							}
						}
					}
				}
				if(listActionAdd.ContainsKey(kvp.Key)==true)
				{
					int[] temp=listActionAdd[kvp.Key];
					for(int i=0;i<=temp.Length-1;i++)
					{
						actionAdd[temp[i]].SetActive(true);
						actionAdd[temp[i]].GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
					}
				}
			}
		}
		// Equal only when every registered item has value 1.
		if(count==listBeenColor.Count)
		{
			if(isAllDone==true)
			{
				resumeUltra();
			}
			else
			{
				playUltra();
				if(!isLoad)
				{
					playWin();
				}
                else
                {
                    transform.parent.SendMessage("allColor");
                }
			}
			isAllDone=true;
		}
	}

	/// <summary>
	/// 暂停依依其动画
	/// </summary>
	/// <param name="itemName"></param>
	public void pauseAll(string itemName)
	{
		// Hides shown outlines first, then pauses every coloured item except the clicked one.
		if (isNormalAll == true)
		{
			onNormalAll();
		}
		//暂停 除了被点击的
		int count = 0;
		int snowItem = int.Parse(itemName.Substring(4, itemName.Length - 4));

		foreach (KeyValuePair<string, int> kvp in listBeenColor) 
		{
			if(kvp.Value==1) 
			{
				count++;
				//遍历动画组
				if(listAction.ContainsKey(kvp.Key)==true)
				{
					int[] temp=listAction[kvp.Key];
					for(int i=0;i<=temp.Length-1;i++)
					{
						if(itemName.Equals(kvp.Key)==true)
						{
							// The clicked item is killed and rotated back to zero. The itemGO[4]
							// bob is paused in both branches, never killed, so checkAll resumes it
							// with DOPlay.
							action[temp[i]].transform.DOKill(false);
							action[temp[i]].transform.DORotate(Vector3.zero,0.9f);
							if (kvp.Key.Equals ("item5") == true)
							{
								itemGO[4].transform.DOPause();
							}
						}
						else
						{
							action[temp[i]].transform.DOPause();
							if (kvp.Key.Equals ("item5") == true)
							{
								itemGO[4].transform.DOPause();
							}
						}
					}
				}
				// The clicked item's extra objects are hidden, while the others' animators are
				// stopped until checkAll replays them.
				if(listActionAdd.ContainsKey(kvp.Key)==true)
				{
					int[] temp=listActionAdd[kvp.Key];
					if(kvp.Key.Equals(itemName)==true)
					{
						for(int i=0;i<=temp.Length-1;i++)
						{
							actionAdd[temp[i]].SetActive(false);
						}
					}
					else
					{

						for(int i=0;i<=temp.Length-1;i++)
						{
							actionAdd[temp[i]].transform.GetComponent<tk2dSpriteAnimator>().Stop();
						}
					}
				}
			}
		}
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
		// ultra[0]'s animator is paused here, started by playUltra and continued by resumeUltra.
		ultra [0].transform.GetComponent<tk2dSpriteAnimator> ().Pause ();
	}
	/// <summary>
	/// 播放ULtra动画
	/// </summary>
	public void playUltra()
	{
		ultra [0].transform.GetComponent<tk2dSpriteAnimator> ().Play ();
	}
	public void resumeUltra()
	{
		ultra [0].transform.GetComponent<tk2dSpriteAnimator> ().Resume ();
	}
	/// <summary>
	/// 播放赢的动画
	/// </summary>
	public void playWin()
	{
		transform.parent.SendMessage ("playWin");
	}

	/// <summary>
	/// 数据保存  场景统计  小朋友修改次数等级 好友列表
	/// </summary>
	public void Dispose()
	{
        //幼儿园接口  小朋友修改次数  小朋友相应场景修改得星
        int sum = 0;
        // Mean of per-item saved values, with 60 as the default for a missing key, rounded and
        // reported before itemGO is cleared.
        for (int i = 1; i <= itemGO.Length; i++)
        {
            sum = sum + PlayerPrefs.GetInt("ck_" + Exchange.CanvasName + "_item" + i.ToString(), 60);
        }
        float average = ((float)sum / itemGO.Length);
        int score = Mathf.RoundToInt(average);
        UnityControl.StatisticsTime("score_scene", Exchange.CanvasName, score);


        action = null;
		itemGO = null;
		ultra = null;
		normal.Clear ();
		normal = null;
		if (listAction != null) 
		{
			listAction.Clear ();
		}
		listAction = null;
		listBeenColor.Clear ();
		listBeenColor = null;
		for (int i = 1; i <= 4; i++) 
		{
		}
		if (isAllDone == true)
		{
			// CanvasName must be "Canvas" plus a number; the next canvas is unlocked only below
			// Exchange.maxCanvasMap.
			int canvasNumber = int.Parse (Exchange.CanvasName.Replace ("Canvas", string.Empty));
			UnityControl.Statistics ("finish_scene", "scene" + canvasNumber);
			if (canvasNumber <= Exchange.maxCanvasMap -1)
				PlayerPrefs.SetInt (Exchange.MapName + "Canvas" + (canvasNumber+1), 1);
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
		// Builds listBeenColor and the outline list, then loads each line's saved PNG into its
		// draw texture.
		string url=string.Empty;
		GameObject tempItem=null;
		normal=new List<tk2dSprite>();
		for (int i = 1; i <= itemGO.Length; i++) 
		{
			tempItem = itemGO [i - 1];
			int tempChildLength = tempItem.transform.childCount;
			listBeenColor.Add ("item" + i.ToString (), 0);
			for (int j = 1; j <= tempChildLength; j++) 
			{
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

                Transform pathLine = tempItem.transform.Find ("line" + j.ToString ());
				normal.Add (pathLine.Find ("normal").GetComponent<tk2dSprite> ());
                // The flag is rewritten for every line, so the last line of an item decides
                // whether it counts as coloured.
                if (File.Exists(Application.persistentDataPath + "/map1/" + Exchange.CanvasName +
                    "/item" + i.ToString() + "/" + j.ToString() + ".png") == true)
                {
					listBeenColor ["item" + i.ToString ()] = 1;
					WWW www = new WWW (url);
					while (!www.isDone) 
					{
					}
					if (www.error != null) 
					{
						listBeenColor ["item" + i.ToString ()] = 0;
					} 
					else 
					{
						www.LoadImageIntoTexture (pathLine.Find("draw").GetComponent<SpriteRenderer> ().sprite.texture);
					}
				}
				else
				{
					listBeenColor ["item" + i.ToString ()] = 0;
				}
			}
		}
		// Passing true sends "allColor" to the parent for a complete canvas instead of playing the
		// win.
		checkAll (true);
	}

	/// <summary>
	/// 所有轮廓线的显示与隐藏
	/// </summary>
	private void onNormalAll()
	{
		// Toggling moves the outline sorting orders up or down by 2, so paired calls restore them.
		if (isNormalAll == true) 
		{
			isNormalAll = false;
			for (int i = 0; i <= normal.Count - 1; i++) 
			{
				normal [i].GetComponent<MeshRenderer> ().enabled = false;
				normal [i].SortingOrder -= 2;
			}
		} 
		else 
		{
			isNormalAll = true;
			for (int i = 0; i <= normal.Count - 1; i++) 
			{
				normal [i].GetComponent<MeshRenderer> ().enabled = true;
				normal [i].SortingOrder += 2;
			}
		}
	}
}
