/*
 * Drives one coloring scene. On start it repositions some objects for the screen shape, copies any
 * saved drawings from persistent storage into each item's textures, and records per item whether
 * it is colored. checkAll then starts or resumes the action tweens tied to colored items. Once
 * every item is colored, it starts the ultra objects and reports completion to the parent through
 * SendMessage. pauseAll freezes those effects while one item is edited, haveColor and noHaveColor
 * rerun checkAll afterwards, and Dispose reports a score and unlocks the next canvas when the
 * scene was finished.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
public class CanvasActions4 : MonoBehaviour{
    /// <summary>
    /// The normal sprite of every line under every item, filled by loadData in item-then-line
    /// order, toggled together by onNormalAll and emptied by Dispose.
    /// </summary>
    private List<tk2dSprite> normal;
	
	
    /// <summary>
    /// Slot 0 needs a tk2dSpriteAnimator, slots 1–4 are spun by tweens and carry tk2dButtons, and
    /// slot 5 needs a ParticleSystem, so at least six entries are required.
    /// </summary>
    public GameObject[] ultra;
    /// <summary>
    /// Index k holds item k+1. Each entry's children must be named line1..lineN, and each of those
    /// needs normal and draw children.
    /// </summary>
    public GameObject[] itemGO;
    public GameObject[] action;
    public GameObject[] actionAdd;
    /// <summary>
    /// Keyed item1..itemN, with 1 for colored and 0 otherwise; the scene is complete only when
    /// every value is 1.
    /// </summary>
    private Dictionary<string,int> listBeenColor=new Dictionary<string,int>();
    /// <summary>
    /// Maps an item key to indexes into action whose tweens run while that item is colored.
    /// </summary>
    private Dictionary<string,int[]> listAction = new Dictionary<string,int[]>();
    /// <summary>
    /// Maps an item key to indexes into actionAdd; those objects are shown and animated from frame
    /// 1 while the item is colored.
    /// </summary>
    private Dictionary<string,int[]> listActionAdd = new Dictionary<string,int[]>();
    /// <summary>
    /// Set the first time every item is colored. It chooses resumeUltra over playUltra, gates
    /// onButtonSnow and enables the unlock in Dispose.
    /// </summary>
    private bool isAllDone=false;
    void Start(){
        UIAlignment();
		
        // A new int[1] holds a single 0, so item2 drives action[0]. The entry must exist before
        // loadData runs, because its checkAll(true) reads this map.
        listAction.Add("item2",new int[1]);

        itemGO[5].transform.Find("line1").transform.Find("lineScale").GetComponent<MeshCollider>().enabled=false;
        ultra[5].GetComponent<ParticleSystemRenderer>().sortingOrder=30;  
        loadData();
    }
    private void UIAlignment(){
		float multiple = 1 - (1 - UIadaptation.getOnly()) / 2;
		// When width is at least height, each listed object's x is divided by getOnly() and y is
		// kept; for example, with getOnly() at 0.8 an x of 4 becomes 5.
		if(UIadaptation.getXY().x >= UIadaptation.getXY().y)
		{
            ultra[0].transform.localPosition = new Vector3((ultra[0].transform.localPosition.x / UIadaptation.getOnly()), ultra[0].transform.localPosition.y, 0);
		    itemGO[0].transform.localPosition = new Vector3((itemGO[0].transform.localPosition.x / UIadaptation.getOnly()), itemGO[0].transform.localPosition.y, 0);
		    itemGO[5].transform.localPosition = new Vector3((itemGO[5].transform.localPosition.x / UIadaptation.getOnly()), itemGO[5].transform.localPosition.y, 0);
            itemGO[2].transform.localPosition = new Vector3((itemGO[2].transform.localPosition.x / UIadaptation.getOnly()), itemGO[2].transform.localPosition.y, 0);
            itemGO[3].transform.localPosition = new Vector3((itemGO[3].transform.localPosition.x / UIadaptation.getOnly()), itemGO[3].transform.localPosition.y, 0);
		}
        else
        {
        }
    }
    void Update()
    {
        
    }
    /// <summary>
    /// Leaves listBeenColor untouched and only reruns checkAll, which resumes effects that pauseAll
    /// froze.
    /// </summary>
    public void noHaveColor(string itemName){
        checkAll();
    }
    public void haveColor(string itemName){
        // Setting through the indexer adds the key if it is absent, so itemName should be an
        // existing key such as item3.
        listBeenColor[itemName]=1;
        checkAll();
    }
    /// <summary>
    /// Counts the items flagged 1 and starts or resumes the effects of each one. When the count
    /// equals the number of items, it runs the completion step.
    /// </summary>
    public void checkAll(bool isLoad=false){
        int num = 0;
        foreach (KeyValuePair<string, int> item in listBeenColor){
            if(item.Value == 1){
                num++;
                if(listAction.ContainsKey(item.Key)){
                    int[] arrList = listAction[item.Key];
                    for(int i = 0; i <= arrList.Length-1; i++){
                        // Tweens frozen by pauseAll still exist on the transform, so they are
                        // resumed with DOPlay rather than a second tween being stacked.
                        if(DOTween.IsTweening(action[arrList[i]].transform)){
                            action[arrList[i]].transform.DOPlay();
                        }
                        else
                        {
                            if(item.Key.Equals("item2")){
                                // Rocks to -5 degrees and back forever, each swing taking a random
                                // 0.5–1.3 s.
                                action[arrList[i]].transform.DORotate(new Vector3(0, 0, -5), Random.Range(0.5f,1.3f),RotateMode.Fast).SetLoops(-1, LoopType.Yoyo); 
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
        // The first full completion calls playUltra; any later one finds isAllDone set and resumes
        // the paused ultra objects instead.
        if(num == listBeenColor.Count){
            if(isAllDone){
                resumeUltra();
            }
            else{
                playUltra();   
                // A completion reached live plays the win; a completion found while loading saved
                // drawings sends allColor to the parent instead.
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
	private bool isNormalAll=false;
    public void pauseAll(string itemName){
        // Hides the normal overlay first if it is showing.
        if(isNormalAll){
            onNormalAll();
        }
        int num = 0;
        // itemName must be "item" followed by digits; a shorter or non-numeric name makes
        // Substring or Int32.Parse throw.
        int i = System.Int32.Parse(itemName.Substring(4,itemName.Length-4));
        foreach (KeyValuePair<string, int> item in listBeenColor){
            if(item.Value == 1){
                num++;
                if(listAction.ContainsKey(item.Key)){
                    int[] arrList = listAction[item.Key];
                    for(int j = 0; j <= arrList.Length-1; j++){
                        // The edited item's tweens are killed, and item2 is eased back to zero
                        // rotation over 0.9 s. Other colored items are only paused so that
                        // checkAll can resume them.
                        if(itemName.Equals(item.Key)){
                            action[arrList[j]].transform.DOKill(false);
                            if(item.Key.Equals("item2")){
                                action[arrList[j]].transform.DORotate(Vector3.zero, 0.9f); 
                            }
                        }
                        else{
                            action[arrList[j]].transform.DOPause();   
                        }
                    }   
                }
                if(listActionAdd.ContainsKey(item.Key)){
                    int[] arrList = listActionAdd[item.Key];
                    // The edited item's extra objects are hidden, while other items' animators are
                    // merely stopped.
                    if(item.Key.Equals(itemName)){
                        for(int j = 0; j <= arrList.Length-1; j++){
                            actionAdd[arrList[j]].SetActive(false);
                        }      
                    }
                    else
                    {
                        for(int j = 0; j <= arrList.Length-1; j++){
                            actionAdd[arrList[j]].GetComponent<tk2dSpriteAnimator>().Stop();
                        }    
                    }
                }
            }  
        }
        // The ultra objects pause only when every item is colored, which matches when checkAll
        // started them.
        if(num == listBeenColor.Count){
            pauseUltra();
        }
    }
    public void pauseUltra(){
        ultra[0].GetComponent<tk2dSpriteAnimator>().Pause();
        for(int i = 1; i <= 4; i++){
            ultra[i].transform.DOPause();
        }
        ultra[5].GetComponent<ParticleSystem>().Pause();
    }
    public void playUltra(){
        ultra[0].SetActive(true);
        ultra[0].GetComponent<tk2dSpriteAnimator>().Play();
        // Objects 1–4 turn full circles in alternating directions, each with its own random 7–10 s
        // period, looping forever.
        ultra[1].transform.DORotate(new Vector3(0, 0, 360), Random.Range(7f,10f),RotateMode.FastBeyond360).SetLoops(-1); 
        ultra[2].transform.DORotate(new Vector3(0, 0, -360), Random.Range(7f,10f),RotateMode.FastBeyond360).SetLoops(-1);
        ultra[3].transform.DORotate(new Vector3(0, 0, 360), Random.Range(7f,10f),RotateMode.FastBeyond360).SetLoops(-1);
        ultra[4].transform.DORotate(new Vector3(0, 0, -360), Random.Range(7f,10f),RotateMode.FastBeyond360).SetLoops(-1);
        ultra[5].GetComponent<ParticleSystem>().Play();
    }
    public void resumeUltra(){
        // Counterpart of pauseUltra; it relies on playUltra having already created the tweens and
        // started the animator.
        ultra[0].GetComponent<tk2dSpriteAnimator>().Resume();
        for(int i = 1; i <= 4; i++){
            ultra[i].transform.DOPlay();
        }
        ultra[5].GetComponent<ParticleSystem>().Play();
    }
    public void playWin(){
        // The parent object must have a playWin method to receive this message.
        transform.parent.SendMessage("playWin");
    }
    /// <summary>
    /// Nulls the arrays and dictionaries that the other methods use, so it must be the last call on
    /// this component.
    /// </summary>
    public void Dispose(){
        int num = 0;
        for(int i = 1; i <= itemGO.Length; i++){
            // Averages a per-item value saved under ck_<canvas>_item<i>, with 60 used when none is
            // stored; for example, 60, 60 and 61 average 60.33, reported as 60.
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
            // CanvasName must be "Canvas" plus digits. For example, Canvas3 gives 3, and if 3 is
            // at most maxCanvasMap-1, the key <MapName>Canvas4 is set to 1.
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
    /// For every item and every child line, looks for
    /// &lt;persistentDataPath&gt;/map1/&lt;CanvasName&gt;/item&lt;i&gt;/&lt;j&gt;.png and copies it
    /// into that line's draw texture.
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
                Transform itemTran = wenziGO.transform.Find("line"+j);
                // Every line's normal sprite is collected, whether or not a drawing exists for it.
                normal.Add(itemTran.Find("normal").GetComponent<tk2dSprite>());
                // Each line overwrites its item's flag, so after the inner loop the flag follows
                // the last line: 1 if its file exists and loads, otherwise 0.
                if(File.Exists(Application.persistentDataPath+"/map1/"+Exchange.CanvasName+"/item"+i+"/"+j+".png")){
                    listBeenColor["item"+i]=1;
                    WWW www = new WWW(fullPath);
                    // Spins until the request completes, so the whole load runs synchronously
                    // inside Start.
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
        // With isLoad true, a scene that is already complete sends allColor instead of replaying
        // the win.
        checkAll(true);
    }
    public void onButtonSnow(tk2dButton source){
        // Button presses do nothing until every item is colored.
        if(!isAllDone){
            return;
        }
        // The fifth character of the pressed button's name picks which direction flag flips; a
        // name whose fifth character is 2 flips snowInt2.
        int num = int.Parse(source.gameObject.name.Substring(4,1));
        float rotNum = 360;
        if(num == 1){
            // snowInt1 starts at 1, so the first press gives -1 and a -360 turn, and the next
            // press gives +360.
            snowInt1 = -snowInt1;
            rotNum = snowInt1 * rotNum;
        }
        else if(num == 2){
            snowInt2 = -snowInt2;
            rotNum = snowInt2 * rotNum;
        }
        else if(num == 3){
            snowInt3 = -snowInt3;
            rotNum = snowInt3 * rotNum;
        }
        else if(num == 4){
            snowInt4 = -snowInt4;
            rotNum = snowInt4 * rotNum;
        }
        source.transform.DOKill(false);
        // Killing first replaces the playUltra spin. The new loop then turns a further rotNum
        // degrees from the current angle every random 7–10 s.
        source.transform.DORotate(new Vector3(0,0,rotNum), Random.Range(7f,10f), RotateMode.FastBeyond360).SetLoops(-1).SetRelative(true);
    }
    /// <summary>
    /// Direction signs for buttons 1–4, starting as 1, -1, 1, -1.
    /// </summary>
    private int snowInt1 =1;
    private int snowInt2 =-1;
    private int snowInt3 =1;
    private int snowInt4 =-1;
    void OnEnable() {
        for(int i = 1; i <= 4; i++){
            // Removing before adding keeps exactly one handler per button even when the component
            // is enabled more than once.
            ultra[i].GetComponent<tk2dButton>().ButtonPressedEvent-= new tk2dButton.ButtonHandlerDelegate(onButtonSnow);
            ultra[i].GetComponent<tk2dButton>().ButtonPressedEvent+= new tk2dButton.ButtonHandlerDelegate(onButtonSnow);
        }
    }
    void OnDisable() {
    }
   
    /// <summary>
    /// Toggles all collected normal sprites. Turning them on plays common effect 4, shows their
    /// MeshRenderer and raises SortingOrder by 2; turning them off reverses both, so the order
    /// changes stay balanced.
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
            AudioManagerScript.getInstance().playEffectCommonInGaming(4);
            isNormalAll=true;
            for(int i=0;i<=normal.Count-1;i++){
                normal[i].GetComponent<MeshRenderer>().enabled=true;
                normal[i].SortingOrder += 2;
            }
        }
    }
}
