/*
 * Runs the load, check, pause and dispose cycle for a coloring canvas. item7 snaps between two
 * fixed poses and item3 bobs on a looping tween. Once every item is colored, playUltra shows
 * ultra[0] to ultra[4] and starts playTaoWa, an endless chain that slides them out one at a time
 * and back in reverse order. pauseUltra and resumeUltra freeze and continue that chain. loadData
 * also registers the outline sprites of those five pieces, so onNormalAll toggles them along with
 * the item outlines.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DG.Tweening;

using UnityEngine;

public class CanvasActions7 : MonoBehaviour
{
 private List<tk2dSprite> normal;public GameObject[] ultra;
 public GameObject[] itemGO;public GameObject[] action;public GameObject[] actionAdd;
 private Dictionary<string,int> listBeenColor = new Dictionary<string, int>();
 private Dictionary<string,int[]> listAction = new Dictionary<string, int[]>();
 private Dictionary<string,int[]> listActionAdd = new Dictionary<string, int[]>();
 private bool isAllDone,isNormalAll;
 public GameObject bg,cao;

 void Start ()
 {
  listAction.Add("item7",new int[]{0});
  listAction.Add("item3",new int[]{1});
  listActionAdd.Add("item7",new int[]{0});
  UIAlignment();
  loadData();
 }
 private void UIAlignment()
 {
  float only = 1-(1-UIadaptation.getOnly())*2f;
  // only1 halves how far the adaptation factor is from 1, so 0.8 gives 0.9. Landscape divides the
  // x of itemGO[0], [5] and [6] by it, and portrait multiplies, so an x of 0.9 becomes 1.0 or
  // 0.81.
  float only1 = 1-(1-UIadaptation.getOnly())*0.5f;
  if(UIadaptation.getXY().x>=UIadaptation.getXY().y)
  {
   itemGO[0].transform.localPosition = new Vector3(itemGO[0].transform.localPosition.x/only1,itemGO[0].transform.localPosition.y,0);
   itemGO[5].transform.localPosition = new Vector3(itemGO[5].transform.localPosition.x/only1,itemGO[5].transform.localPosition.y,0);
   itemGO[6].transform.localPosition = new Vector3(itemGO[6].transform.localPosition.x/only1,itemGO[6].transform.localPosition.y,0);
  }
  else
  {
   itemGO[0].transform.localPosition = new Vector3(itemGO[0].transform.localPosition.x*only1,itemGO[0].transform.localPosition.y,0);
   itemGO[5].transform.localPosition = new Vector3(itemGO[5].transform.localPosition.x*only1,itemGO[5].transform.localPosition.y,0);
   itemGO[6].transform.localPosition = new Vector3(itemGO[6].transform.localPosition.x*only1,itemGO[6].transform.localPosition.y,0);
  }
 }
 void Update () { }

 public void noHaveColor(string itemName)
 {
  checkAll();
 }
 public void haveColor(string itemName)
 {
  listBeenColor[itemName] = 1;
  checkAll();
 }
 public void checkAll(bool isLoad = false)
 {
  int num = 0;
  foreach (KeyValuePair<string,int> pair in listBeenColor)
  {
   if(pair.Value==1)
   {
    num++;
    if(listAction.ContainsKey(pair.Key))
    {
     int[] arr = listAction[pair.Key];
     for(int i=0; i<=arr.Length-1; i++)
     {
      if(DOTween.IsTweening(action[arr[i]].transform))
       action[arr[i]].transform.DOPlay();
      else
      {
       if(pair.Key.Equals("item7"))
       {
        // No tween is ever created for item7, so every check reaches this branch and snaps it
        // straight to the flipped pose. pauseAll snaps it back upright.
        action[arr[i]].transform.localEulerAngles = new Vector3(0,0,-180f);
        action[arr[i]].transform.localPosition = new Vector3(-0.807f,0.557f,1);
       }
       else if(pair.Key.Equals("item3"))
        action[arr[i]].transform.DOLocalMoveY(-0.4f,1f).SetEase(Ease.InQuad).SetLoops(-1,LoopType.Yoyo);
      }
     }
    }

    if(listActionAdd.ContainsKey(pair.Key))
    {
     int[] arr = listActionAdd[pair.Key];
     for(int i=0; i<=arr.Length-1; i++)
     {
      actionAdd[arr[i]].SetActive(true);
      actionAdd[arr[i]].GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
     }
    }
   }
  }
  // The first all-colored check runs playUltra and sends either the win or, during loading,
  // "allColor" to the parent. isAllDone makes later checks only resume the chain.
  if(num==listBeenColor.Count)
  {
   if(isAllDone)
    resumeUltra();
   else
   {
    playUltra();
    if(!isLoad)
     playWin();
    else
     transform.parent.SendMessage("allColor");
   }
   isAllDone = true;
  }
 }
 public void pauseAll(string itemName)
 {
  if(isNormalAll) onNormalAll();

  int num = 0;
  int itemNum = int.Parse(itemName.Substring(4,itemName.Length-4));
  foreach (KeyValuePair<string,int> pair in listBeenColor)
  {
   if(pair.Value==1)
   {
    num++;
    if(listAction.ContainsKey(pair.Key))
    {
     int[] arr = listAction[pair.Key];
     for(int i=0; i<=arr.Length-1; i++)
     {
      if(itemName.Equals(pair.Key))
      {
       // The selected item7 returns to its upright pose at once. item3's loop is killed in place
       // and eased back to local Y 0 over one second.
       if(pair.Key.Equals("item7"))
       {
        action[arr[i]].transform.localEulerAngles = new Vector3(0,0,0);
        action[arr[i]].transform.localPosition = new Vector3(0.019f,0.331f,1);
       }
       else if(pair.Key.Equals("item3"))
       {
        action[arr[i]].transform.DOKill(false);
        action[arr[i]].transform.DOLocalMoveY(0,1f);
       }
      }
      else
       action[arr[i]].transform.DOPause();
     }
    }

    if(listActionAdd.ContainsKey(pair.Key))
    {
     int[] arr = listActionAdd[pair.Key];
     if(pair.Key.Equals(itemName))
     {
      for(int i=0; i<=arr.Length-1; i++)
      {
       actionAdd[arr[i]].SetActive(false);
      }
     }
     else
     {
      for(int i=0; i<=arr.Length-1; i++)
      {
       actionAdd[arr[i]].transform.GetComponent<tk2dSpriteAnimator>().Stop();
      }
     }
    }
   }
  }
  if(num==listBeenColor.Count)
    pauseUltra();
 }
 public void pauseUltra()
 {
  // Pausing these five transforms is enough to freeze playTaoWa. Each step creates the next tween
  // only when it completes, so at most one piece is moving at any time. ultra[5]'s slide is not
  // touched here.
  for(int i=0; i<=4; i++)
  {
   ultra[i].transform.DOPause();
  }
 }
 /// <summary>
 /// ultra must hold at least six objects. Indices 0 to 4 are the chained pieces, and ultra[5]
 /// slides once to local X -1.01 over one second.
 /// </summary>
 public void playUltra()
 {
  for(int i=0; i<=4; i++)
  {
   ultra[i].SetActive(true);
  }
  playTaoWa("l");
  ultra[5].transform.DOLocalMoveX(-1.01f,1f);
 }
 public void resumeUltra()
 {
  for(int i=0; i<=4; i++)
  {
   ultra[i].transform.DOPlay();
  }
 }
 public void playWin()
 {
  transform.parent.SendMessage("playWin");
 }

 private void playTaoWa(string str)
 {
  if(str.Equals("l"))
  {
   // Each step waits 0.5 s and then moves for 0.5 s, so one pass over five pieces takes 5 s and a
   // full out-and-back cycle takes 10 s. This pass moves ultra[0] to ultra[4] to negative x one
   // after another, and its last callback starts the return pass.
   ultra[0].transform.DOLocalMoveX(-0.15599996f,0.5f).SetDelay(0.5f).OnComplete(()=>{
    ultra[1].transform.DOLocalMoveX(-1.08f,0.5f).SetDelay(0.5f).OnComplete(()=>{
     ultra[2].transform.DOLocalMoveX(-1.15f,0.5f).SetDelay(0.5f).OnComplete(()=>{
      ultra[3].transform.DOLocalMoveX(-1.22f,0.5f).SetDelay(0.5f).OnComplete(()=>{
       ultra[4].transform.DOLocalMoveX(-1.23f,0.5f).SetDelay(0.5f).OnComplete(()=>{
        playTaoWa("r");
       });
      });
     });
    });
   });
  }
  else
  {
   // The return runs from ultra[4] down to ultra[0], putting ultra[1] to ultra[4] back at x 0 and
   // ultra[0] at 0.957. It then starts the outward pass again, so the chain never ends by itself.
   ultra[4].transform.DOLocalMoveX(0f,0.5f).SetDelay(0.5f).OnComplete(()=>{
    ultra[3].transform.DOLocalMoveX(0f,0.5f).SetDelay(0.5f).OnComplete(()=>{
     ultra[2].transform.DOLocalMoveX(0f,0.5f).SetDelay(0.5f).OnComplete(()=>{
      ultra[1].transform.DOLocalMoveX(0f,0.5f).SetDelay(0.5f).OnComplete(()=>{
       ultra[0].transform.DOLocalMoveX(0.957f,0.5f).SetDelay(0.5f).OnComplete(()=>{
        playTaoWa("l");
       });
      });
     });
    });
   });
  }
 }
 public void Dispose()
 {
  int num = 0;
  for(int i=1; i<=itemGO.Length; i++)
  {
   num += PlayerPrefs.GetInt("ck_"+Exchange.CanvasName+"_item"+i.ToString(),60);
  }
  float average = ((float)num/(float)itemGO.Length);
  int score = Mathf.RoundToInt(average);
  UnityControl.StatisticsTime("score_scene",Exchange.CanvasName,score);
  action = null;itemGO = null;
  ultra = null;
  normal.Clear();normal = null;
  if(listAction != null)
   listAction.Clear();listAction = null;
  listBeenColor.Clear();listBeenColor=null;
  if(isAllDone)
  {
   int level = int.Parse(Exchange.CanvasName.Replace("Canvas",string.Empty));
   UnityControl.Statistics("finish_scene","scene"+level);
   if(level<=Exchange.maxCanvasMap-1)
    PlayerPrefs.SetInt(Exchange.MapName+"Canvas"+(level+1).ToString(),1);
  }
 }

 public void loadData()
 {
  string path = string.Empty;
  GameObject goTemp = null;
  normal = new List<tk2dSprite>();
  for(int i=1; i<=itemGO.Length; i++)
  {
   goTemp = itemGO[i-1];
   int itemLength = goTemp.transform.childCount;
   listBeenColor.Add("item"+i.ToString(),0);
   for(int j=1; j<=itemLength; j++)
   {
    if(Application.platform == RuntimePlatform.Android)
     path = "file://"+Application.persistentDataPath+"/map1/"+Exchange.CanvasName+"/item"+i+"/"+j+".png";
    else
     path = "file:///"+Application.persistentDataPath+"/map1/"+Exchange.CanvasName+"/item"+i+"/"+j+".png";
    Transform childTemp = goTemp.transform.Find("line"+j);
    normal.Add(childTemp.Find("normal").GetComponent<tk2dSprite>());
    if(File.Exists(Application.persistentDataPath+"/map1/"+Exchange.CanvasName+"/item"+i+"/"+j+".png"))
    {
     listBeenColor["item"+i.ToString()] = 1;
     WWW image = new WWW(path);
     while(!(image.isDone)) {}
     if(image.error == null)
      image.LoadImageIntoTexture(childTemp.Find("draw").GetComponent<SpriteRenderer>().sprite.texture);
     else
      listBeenColor["item"+i.ToString()] = 0;
    }
    else
    {
     listBeenColor["item"+i.ToString()] = 0;
    }
   }
  }
  // The outlines of the five chained pieces go into normal after the item outlines, so onNormalAll
  // also shows and hides them.
  for(int i=0; i<=4; i++)
  {
   normal.Add(ultra[i].transform.Find("normal").GetComponent<tk2dSprite>());
  }
  // ultra[0] starts hidden. If loading finds every item colored, checkAll(true) calls playUltra,
  // which shows it again.
  ultra[0].SetActive(false);
  checkAll(true);
 }

 private void onNormalAll()
 {
  if(isNormalAll)
  {
   isNormalAll = false;
   for(int i=0; i<=normal.Count-1; i++)
   {
    normal[i].GetComponent<MeshRenderer>().enabled = false;
    normal[i].SortingOrder -= 2;
   }
  }
  else
  {
   isNormalAll = true;
   for(int i=0; i<=normal.Count-1; i++)
   {
    normal[i].GetComponent<MeshRenderer>().enabled = true;
    normal[i].SortingOrder += 2;
   }
  }
 }
}
