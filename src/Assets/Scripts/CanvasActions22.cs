/*
 * Controls a coloring canvas with two background objects. Start aligns the first two items and the
 * background, then loadData reads each item's line images from persistent storage and fills
 * listBeenColor. Coloring events call checkAll, which replays animations of colored items and,
 * when all are colored, plays the win or sends allColor to the parent. pauseAll holds every
 * animation while one item is edited. Dispose sends the rounded average score and unlocks the
 * following canvas once the picture is complete.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System;
using System.IO;

public class CanvasActions22 : MonoBehaviour 
{	
	/// <summary>
	/// Filled in loadData with one outline per line child, in item order, and then shown or hidden
	/// together by onNormalAll.
	/// </summary>
	private List<tk2dSprite> normal;
public	GameObject[] ultra;
public	GameObject[] itemGO;
public	GameObject[] action;
public	GameObject[] actionAdd;
	private bool isAllDone;
	private bool isNormalAll;
	private Dictionary<string,int> listBeenColor = new Dictionary<string, int>();
	private Dictionary<string,int[]> listAction = new Dictionary<string, int[]>();
	private Dictionary<string,int[]> listActionAdd = new Dictionary<string, int[]>();

	public GameObject bg;
	public GameObject bg2;

	void Start () 
	{
		UIAlignment();
		loadData();
	}
	void UIAlignment(){
		// For getOnly of 0.6, height is 1 - 0.4/2 = 0.8.
		float height = (1-(1-UIadaptation.getOnly())/2);
		if(UIadaptation.getXY().x >= UIadaptation.getXY().y){
			// In landscape, items 0 and 1 are spread by dividing x by getOnly itself, not height:
			// x = 60 with getOnly 0.6 becomes 100.
			itemGO[0].transform.localPosition = new Vector3(itemGO[0].transform.localPosition.x/UIadaptation.getOnly() ,itemGO[0].transform.localPosition.y,0);
			itemGO[1].transform.localPosition = new Vector3(itemGO[1].transform.localPosition.x/UIadaptation.getOnly() ,itemGO[1].transform.localPosition.y,0); 

			bg.transform.localScale = new Vector3(1,bg.transform.localScale.y*height,1);
		}else{
			bg.transform.localScale = new Vector3(1,bg.transform.localScale.y*height,1);
		}

	}
	void Update () 
	{
		
	}
	public void noHaveColor(string itemName){
		checkAll(false);
	}
	public void haveColor(string itemName){
		listBeenColor[itemName] = 1;
		checkAll(false);
	}
	/// <summary>
	/// Colored items get their tweens replayed and their extra objects reactivated from frame 1.
	/// The all-colored branch is keyed on isAllDone, so the win or allColor signal happens once and
	/// later calls only resume.
	/// </summary>
	public void checkAll(bool isLoad = false){
		int count = 0;
		foreach(KeyValuePair<string,int> entry in listBeenColor)
		{
		    if(entry.Value == 1 ){
				count ++;
				if(listAction.ContainsKey(entry.Key)){
					int[] idArray = listAction[entry.Key];
					for(int a = 0;a<= idArray.Length-1 ;a++){
						if(DOTween.IsTweening(action[idArray[a]].transform)){
							action[idArray[a]].transform.DOPlay();
						}
					}
				}
				if(listActionAdd.ContainsKey(entry.Key)){
					int[] idArray = listActionAdd[entry.Key];
					for(int a = 0;a<= idArray.Length-1 ;a++){
						actionAdd[idArray[a]].SetActive(true);
						actionAdd[idArray[a]].GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
					}
				}
		    }
		}
		if(count == listBeenColor.Count){
			if(isAllDone){
				resumeUltra();
			}else{
				playUltra();  
				if(!isLoad){
					playWin();
				}else{
					transform.parent.SendMessage("allColor");
				}
			}
			isAllDone = true;
		}
	}
	/// <summary>
	/// Before pausing, any visible outlines are hidden. Only the item being edited has its tweens
	/// killed and rotated back to zero, with its extra objects deactivated; the rest are paused, so
	/// later coloring can continue them.
	/// </summary>
	public void pauseAll(string itemName){
		if(isNormalAll){
			onNormalAll();
		}
		int count = 0;
		int itemNum = int.Parse(itemName.Substring(4, itemName.Length-4));
		foreach(KeyValuePair<string,int> entry in listBeenColor)
		{
		    if(entry.Value == 1 ){
		    	count ++;
				if(listAction.ContainsKey(entry.Key)){	
					int[] idArray = listAction[entry.Key];
					for(int a = 0;a<= idArray.Length-1 ;a++){
						if(itemName.Equals(entry.Key)){
							action[idArray[a]].transform.DOKill(false);
							action[idArray[a]].transform.DORotate(Vector3.zero,0.9f,RotateMode.Fast);
						}else{
							action[idArray[a]].transform.DOPause();
						}
					}
				}
				if(listActionAdd.ContainsKey(entry.Key)){
					int[] idArray = listActionAdd[entry.Key];
					if(entry.Key.Equals(itemName)){
						for(int a = 0;a<= idArray.Length-1 ;a++){
							actionAdd[idArray[a]].SetActive(false);
						}
					}else{
						for(int a = 0;a<= idArray.Length-1 ;a++){
							actionAdd[idArray[a]].transform.GetComponent<tk2dSpriteAnimator>().Stop();
						}
					}
				}
		    }
		}	
		if(count == listBeenColor.Count ){
			pauseUltra();
		}	
	}
	public void pauseUltra(){
	}
	public void playUltra(){
	}
	public void resumeUltra(){
	}
	public void playWin(){
		transform.parent.SendMessage("playWin");
	}
	/// <summary>
	/// Averages the per-item scores stored under ck_ keys, defaulting to 60, before itemGO is
	/// cleared; for instance 90 and 60 average 75.
	/// </summary>
	public void Dispose()
	{		
		int corCount=0;
		for(int i = 1;i<= itemGO.Length ;i++){
			corCount += PlayerPrefs.GetInt("ck_"+Exchange.CanvasName+"_item"+i.ToString(),60);
		}
		float average = (float)corCount/(float)itemGO.Length;
		int correctRateInt = Mathf.RoundToInt(average);
		UnityControl.StatisticsTime("score_scene",Exchange.CanvasName,correctRateInt);
		action = null;
		itemGO = null;
		ultra = null;

		normal.Clear();
		normal = null;
		if(listAction != null){
			listAction.Clear();
		}
		listAction = null;
		listBeenColor.Clear();
		listBeenColor = null;

		if(isAllDone){
			// The canvas number comes from stripping "Canvas" from its name and must parse as an
			// int; the next canvas on the map is unlocked only below maxCanvasMap.
			int num = int.Parse(Exchange.CanvasName.Replace("Canvas",string.Empty));
			UnityControl.Statistics("finish_scene","scene"+num);
			if(num <= Exchange.maxCanvasMap-1){
				PlayerPrefs.SetInt(Exchange.MapName+"Canvas"+(num+1),1);
			}
		}
	}
	/// <summary>
	/// For item i and line n, the path is map1/CanvasName/item i/n.png under persistentDataPath. A
	/// missing file or a load error sets the item to 0, and the last line processed decides the
	/// final status.
	/// </summary>
	public void loadData(){
		string url = string.Empty;
		GameObject nowFind = null;
		normal = new List<tk2dSprite>();
		for (int i = 1; i <= itemGO.Length; i++) 
		{	
			nowFind = itemGO[i-1];
			int itemLength = nowFind.transform.childCount;
			listBeenColor.Add("item"+i.ToString(),0);
			for(int index =1; index <= itemLength ; index ++){
				if (Application.platform == RuntimePlatform.Android){	
					url = "file://"+Application.persistentDataPath+"/map1/"+Exchange.CanvasName+"/item"+i.ToString()+"/"+index.ToString()+".png";
				}
				else{ 	
					url = "file:///"+Application.persistentDataPath+"/map1/"+Exchange.CanvasName+"/item"+i.ToString()+"/"+index.ToString()+".png";
				}
				Transform nowInto = nowFind.transform.Find("line"+index.ToString());
				normal.Add(nowInto.Find("normal").GetComponent<tk2dSprite>());
				if(File.Exists(Application.persistentDataPath+"/map1/"+Exchange.CanvasName+"/item"+i.ToString()+"/"+index.ToString()+".png"))
				{
					listBeenColor["item"+i.ToString()] = 1;
					// Waits in place until the load finishes, then copies the pixels into the draw
					// sprite's texture.
					WWW www = new WWW (url);while (!www.isDone) {}
					if (www.error != null) {
						listBeenColor["item"+i.ToString()] = 0;
					} else { 
						www.LoadImageIntoTexture(nowInto.Find("draw").GetComponent<SpriteRenderer> ().sprite.texture);
					}
				}else{
					listBeenColor["item"+i.ToString()] = 0;
				}
			}
		}

		checkAll(true);
	}
	/// <summary>
	/// Each call flips isNormalAll and shifts sorting order by 2 in matching directions, so the
	/// order stays balanced across pairs of calls.
	/// </summary>
	private void onNormalAll(){
		if(isNormalAll){
			isNormalAll = false;
			for(int i = 0;i <= normal.Count-1;i++ ){
				normal[i].GetComponent<MeshRenderer>().enabled = false;
				normal[i].SortingOrder -= 2;
			}
		}else{
			isNormalAll = true;
			for(int i = 0;i <= normal.Count-1;i++ ){
				normal[i].GetComponent<MeshRenderer>().enabled = true;
				normal[i].SortingOrder += 2;
			}
		}
	}
}
