/*
 * Runs one coloring scene. At start, saved drawings are copied from persistent storage into each
 * item's textures and each item's colored state is recorded. Colored items set their mapped action
 * objects spinning or rocking. When every item is colored, the ultra objects animate and the
 * parent is told through SendMessage. pauseAll freezes all of this while one item is edited and
 * checkAll resumes it; Dispose reports an average score and unlocks the next canvas once the scene
 * is finished.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
public class CanvasActions5 : MonoBehaviour{
    private List<tk2dSprite> normal;
	
	
    /// <summary>
    /// Slots 0 and 1 need tk2dSpriteAnimators and slot 2 is moved by a tween.
    /// </summary>
    public GameObject[] ultra;
    /// <summary>
    /// Index k holds item k+1. Indexes 1, 2 and 4 are repositioned, so at least five entries are
    /// needed, each with children line1..lineN.
    /// </summary>
    public GameObject[] itemGO;
    /// <summary>
    /// Indexes 0–6 are referenced by listAction, so at least seven entries are needed.
    /// </summary>
    public GameObject[] action;
    public GameObject[] actionAdd;
    private Dictionary<string,int> listBeenColor=new Dictionary<string,int>();
    private Dictionary<string,int[]> listAction = new Dictionary<string,int[]>();
    private Dictionary<string,int[]> listActionAdd = new Dictionary<string,int[]>();
    private bool isAllDone=false;
    void Start(){
        // item2 drives action 0 and 1, item3 drives 2 and 3, and item4 drives 4 to 6. These
        // entries must be added before loadData, whose checkAll reads them.
        listAction.Add("item2",new int[]{0,1});
        listAction.Add("item3",new int[]{2,3});
        listAction.Add("item4",new int[]{4,5,6});

        UIAlignment();
        loadData();
    }
    /// <summary>
    /// Stretched vertically by UIAlignment in landscape.
    /// </summary>
    public GameObject bg;
    public GameObject cao;
    private void UIAlignment(){
        // Halves the shortfall of getOnly() from 1; for example, 0.8 gives 0.9, which becomes bg's
        // y scale.
        float multiple = 1 - (1 - UIadaptation.getOnly()) * 0.5f;
        // Landscape divides the listed objects' x by getOnly(); portrait divides their y instead.
        if(UIadaptation.getXY().x >= UIadaptation.getXY().y)
		{
            itemGO[1].transform.localPosition = new Vector3((itemGO[1].transform.localPosition.x / UIadaptation.getOnly()), itemGO[1].transform.localPosition.y, 0);
		    itemGO[2].transform.localPosition = new Vector3((itemGO[2].transform.localPosition.x / UIadaptation.getOnly()), itemGO[2].transform.localPosition.y, 0);
		    itemGO[4].transform.localPosition = new Vector3((itemGO[4].transform.localPosition.x / UIadaptation.getOnly()), itemGO[4].transform.localPosition.y, 0);
            bg.transform.localScale = new Vector3(1, multiple, 1);
		}
        else
        {
            itemGO[1].transform.localPosition = new Vector3(itemGO[1].transform.localPosition.x, (itemGO[1].transform.localPosition.y / UIadaptation.getOnly()), 0);
		    itemGO[2].transform.localPosition = new Vector3(itemGO[2].transform.localPosition.x, (itemGO[2].transform.localPosition.y / UIadaptation.getOnly()), 0);
		    itemGO[4].transform.localPosition = new Vector3(itemGO[4].transform.localPosition.x, (itemGO[4].transform.localPosition.y / UIadaptation.getOnly()), 0);
        }
    }
    void Update()
    {
        
    }
    public void noHaveColor(string itemName){
        checkAll();
    }
    public void haveColor(string itemName){
        // Marks the item colored before rechecking; an unknown name would be added as a new key.
        listBeenColor[itemName]=1;
        checkAll();
    }
    /// <summary>
    /// Counts the items flagged 1, animates each one's mapped actions, and runs the completion step
    /// when the count equals the item count.
    /// </summary>
    public void checkAll(bool isLoad=false){
        int num = 0;
        foreach (KeyValuePair<string, int> item in listBeenColor){
            if(item.Value == 1){
                num++;
                if(listAction.ContainsKey(item.Key)){
                    int[] arrList = listAction[item.Key];
                    for(int i = 0; i <= arrList.Length-1; i++){
                        // Paused tweens still exist, so they are resumed instead of new ones being
                        // created.
                        if(DOTween.IsTweening(action[arrList[i]].transform)){
                            action[arrList[i]].transform.DOPlay();
                        }
                        else
                        {
                            // i is the position in the item's list, not the action index. For
                            // item4, i of 0, 1 and 2 are actions 4, 5 and 6, rocking to +5, -5 and
                            // +5 degrees with eased 1.5–3 s swings.
                            if(item.Key.Equals("item4")){
                                if(i == 0){
                                    action[arrList[i]].transform.DORotate(new Vector3(0, 0, 5), Random.Range(1.5f,3.0f)).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad); 
                                }
                                else if (i == 1){
                                    action[arrList[i]].transform.DORotate(new Vector3(0, 0, -5), Random.Range(1.5f,3.0f)).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad); 
                                }
                                else if (i == 2){
                                    action[arrList[i]].transform.DORotate(new Vector3(0, 0, 5), Random.Range(1.5f,3.0f)).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad); 
                                }
                            }
                            else if(item.Key.Equals("item2")){
                                if(i == 0){
                                    // item2's two actions spin in opposite directions, making full
                                    // turns every 5 s and every 4 s.
                                    action[arrList[i]].transform.DOLocalRotate(new Vector3(0,0,-360), 5,RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart); 
                                }
                                else{
                                    action[arrList[i]].transform.DOLocalRotate(new Vector3(0,0,360), 4, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart); 
                                }
                            }
                            else if(item.Key.Equals("item3")){
                                if(i == 0){
                                    // item3's pair also spins in opposite directions, every 5 s
                                    // and every 6 s.
                                    action[arrList[i]].transform.DOLocalRotate(new Vector3(0,0,-360), 5,RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart); 
                                }
                                else{
                                    action[arrList[i]].transform.DOLocalRotate(new Vector3(0,0,360), 6, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart); 
                                }
                            }
                        }
				    }
                }
                if(listActionAdd.ContainsKey(item.Key)){
                    int[] arrList = listActionAdd[item.Key];
                    for(int i = 0; i <= arrList.Length-1; i++){
                        actionAdd[arrList[i]].SetActive(true);
                        actionAdd[arrList[i]].GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
                    }
                }
            }
        }
        // The first full completion starts the ultra objects; later ones resume them after
        // pauseAll.
        if(num == listBeenColor.Count){
            if(isAllDone){
                resumeUltra();
            }
            else{
                playUltra();   
                // A live completion plays the win, while completion during loading sends allColor
                // to the parent.
                if(!isLoad){
                    playWin();
                }
                else{
                    transform.parent.SendMessage("allColor");
                }
            }
            isAllDone=true;
        }
    }
    public void pauseAll(string itemName){
        if(isNormalAll){
            onNormalAll();
        }
        int num = 0;
        // Requires itemName to be "item" followed by digits, or Substring or Int32.Parse throws.
        int i = System.Int32.Parse(itemName.Substring(4,itemName.Length-4));
        foreach (KeyValuePair<string, int> item in listBeenColor){
            if(item.Value == 1){
                num++;
                if(listAction.ContainsKey(item.Key)){
                    int[] arrList = listAction[item.Key];
                    for(int j = 0; j <= arrList.Length-1; j++){
                        // Every action of the edited item is killed and eased back to zero
                        // rotation over 0.9 s; other colored items are only paused.
                        if(itemName.Equals(item.Key)){
                            action[arrList[j]].transform.DOKill(false);
                            action[arrList[j]].transform.DORotate(Vector3.zero, 0.9f); 
                        }
                        else{
                            action[arrList[j]].transform.DOPause();   
                        }
                    }   
                }
                if(listActionAdd.ContainsKey(item.Key)){
                    int[] arrList = listActionAdd[item.Key];
                    // The edited item's extra objects are hidden, and others are stopped.
                    if(item.Key.Equals(itemName)){
                        for(int j = 0; j <= arrList.Length-1; j++){
                            actionAdd[arrList[j]].SetActive(false);
                        }      
                    }
                    else
                    {
                        for(int j = 0; j <= arrList.Length-1; j++){
                            actionAdd[arrList[j]].transform.GetComponent<tk2dSpriteAnimator>().Stop();
                        }    
                    }
                }
            }  
        }
        // Ultra pauses only when every item is colored, matching when it was started.
        if(num == listBeenColor.Count){
            pauseUltra();
        }
    }
    /// <summary>
    /// Pairs with resumeUltra, which assumes playUltra created the tween on slot 2.
    /// </summary>
    public void pauseUltra(){
        ultra[0].transform.GetComponent<tk2dSpriteAnimator>().Pause();
        ultra[1].transform.GetComponent<tk2dSpriteAnimator>().Pause();
        ultra[2].transform.DOPause();
    }
    public void playUltra(){
        ultra[0].transform.GetComponent<tk2dSpriteAnimator>().Play();
        ultra[1].transform.GetComponent<tk2dSpriteAnimator>().Play();
        // Slides 0.8 units left of its current local x over 4 s and back, forever; SetRelative
        // measures the offset from where the object stands when the tween starts.
        ultra[2].transform.DOLocalMoveX(-0.8f,4f).SetRelative().SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo); 
    }
    public void resumeUltra(){
        ultra[0].transform.GetComponent<tk2dSpriteAnimator>().Resume();
        ultra[1].transform.GetComponent<tk2dSpriteAnimator>().Resume();
        ultra[2].transform.DOPlay();
    }
    public void playWin(){
        transform.parent.SendMessage("playWin");
    }
    /// <summary>
    /// Nulls the shared arrays and dictionaries, so no other method may run after it.
    /// </summary>
    public void Dispose(){
        int num = 0;
        for(int i = 1; i <= itemGO.Length; i++){
            // Missing per-item values count as 60 before averaging; for example, 60 and 70 give
            // 65.
            num += PlayerPrefs.GetInt("ck_"+Exchange.CanvasName+"_item"+i,60);
        }
        float score = (float)num/(float)itemGO.Length;
        int final_score = Mathf.RoundToInt(score);
        UnityControl.StatisticsTime("score_scene",Exchange.CanvasName,final_score);
        
        action=null;
        itemGO=null;
        ultra=null;
        normal.Clear();
        normal=null;
        if(listAction!=null){
            listAction.Clear();
        }
        listAction=null;
        listBeenColor.Clear();
        listBeenColor=null;
        for(int i=1;i<=4;i++){
        }
        if(isAllDone){
            // Canvas5 yields 5 and, when 5 is at most maxCanvasMap-1, sets <MapName>Canvas6 to 1.
            int num_result = int.Parse(Exchange.CanvasName.Replace("Canvas", string.Empty));
            UnityControl.Statistics("finish_scene","scene"+num_result);
            if(num_result <= Exchange.maxCanvasMap-1){
                PlayerPrefs.SetInt(Exchange.MapName+"Canvas"+(num_result+1),1);
            }
        }
        else{
            
        }
    }
    /// <summary>
    /// Copies each saved
    /// &lt;persistentDataPath&gt;/map1/&lt;CanvasName&gt;/item&lt;i&gt;/&lt;j&gt;.png into that
    /// line's draw texture and records the item's colored flag.
    /// </summary>
    public void loadData(){
        string fullPath = string.Empty;
        GameObject wenziGO = null;

        normal=new List<tk2dSprite>();
        for(int i = 1; i <= itemGO.Length; i++){
            wenziGO = itemGO[i-1];
            int num = wenziGO.transform.childCount;
            listBeenColor.Add("item"+i,0);
            for(int j = 1; j <= num; j++){
                if(Application.platform == RuntimePlatform.Android){
                    fullPath = "file://"+ Application.persistentDataPath+"/map1/"+Exchange.CanvasName+"/item"+i+"/"+j+".png";
                }
                else{
                    fullPath = "file:///"+ Application.persistentDataPath+"/map1/"+Exchange.CanvasName+"/item"+i+"/"+j+".png";
                }
                // Lines are found by name, so the children must be named line1 up to the child
                // count.
                Transform itemTran = wenziGO.transform.Find("line"+j);
                normal.Add(itemTran.Find("normal").GetComponent<tk2dSprite>());
                if(File.Exists(Application.persistentDataPath+"/map1/"+Exchange.CanvasName+"/item"+i+"/"+j+".png")){
                    // Each line overwrites the item's flag, so the final value follows the last
                    // line checked.
                    listBeenColor["item"+i]=1;
                    WWW www = new WWW(fullPath);
                    // Blocks until the file read finishes, keeping loading synchronous inside
                    // Start.
                    while (!www.isDone) {}
                    if (www.error != null){ 
                        listBeenColor["item"+i]=0;
                    }
                    else{
                        www.LoadImageIntoTexture(itemTran.Find("draw").GetComponent<SpriteRenderer>().sprite.texture);
                    }
                }
                else{
                    listBeenColor["item"+i]=0;
                }
            }
        }
        // Loading passes isLoad true, so a scene that is already complete sends allColor rather
        // than playing the win.
        checkAll(true);
    }
    /// <summary>
    /// True while the normal overlay is shown; pauseAll hides it before pausing.
    /// </summary>
    private bool isNormalAll=false;
    /// <summary>
    /// Showing the overlay enables the MeshRenderers and raises SortingOrder by 2; hiding it
    /// reverses both, keeping the order balanced.
    /// </summary>
    private void onNormalAll(){
        if(isNormalAll){
            isNormalAll=false;
            for(int i=0;i<=normal.Count-1;i++){
                normal[i].GetComponent<MeshRenderer>().enabled=false;
                normal[i].SortingOrder -= 2;
            }
        }
        else{
            isNormalAll=true;
            for(int i=0;i<=normal.Count-1;i++){
                normal[i].GetComponent<MeshRenderer>().enabled=true;
                normal[i].SortingOrder += 2;
            }
        }
    }
}
