/*
 * Compares the directory name above the app's persistent data folder with the two sprite names on
 * this object's tk2dButton. If neither matches, on Android it moves the camera and sets its
 * background black. It also chains fish sprite animations and records role y positions.
 */
using UnityEngine;
using DG.Tweening;
public class PanelSelectHard : MonoBehaviour {

    public GameObject qiPaoInstantiate;

    public GameObject panel_selectColor;

    public GameObject wave;

    public GameObject buttonSim;
    public GameObject buttonTrad;

    public GameObject role1;
    public GameObject role2;

    public GameObject woniu;

    public GameObject fish;
    public GameObject fishContain;

    public GameObject rock1;
    public GameObject rock2;

    public GameObject timer;
    public GameObject timer2;

    public GameObject ca;

    private int button = 0;

    private bool isDone = false;


    /// <summary>
    /// Defaults kept until colorGameCheck finds a role at its exact x position.
    /// </summary>
    private float saveRole1PosY = -0.25f;
    private float saveRole2PosY = -0.62f;

    // Use this for initialization
    void Start () {
        UIAlignment();
        init();
	}

    private void init()
    {
        string path = Application.persistentDataPath;
        // Takes the second-last path segment: for "/root/abc/files", num1 is the last slash, num2
        // the one before, and name is "abc".
        int num1 = path.LastIndexOf('/');
        int num2 = path.LastIndexOf('/',num1-1,num1);
        string name = path.Substring(num2+1,num1-num2-1);

        string tradName = GetComponent<tk2dButton>().buttonDownSprite;
        string simName = GetComponent<tk2dButton>().buttonUpSprite;
        if (!name.Equals(tradName) && !name.Equals(simName))
        {
            overSim();
        }
    }

    private void overSim()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            ca.transform.position = new Vector3(0, 10, -10);
            ca.GetComponent<tk2dCamera>().GetComponent<Camera>().backgroundColor = Color.black;
        }
    }

    private void overTrad()
    {
        Destroy(ca);
    }
	
	// Update is called once per frame
	void Update () {
	}

    private  void setCurrentGO()
    {
        keyMonitor.getInstance ().CurrentReceiver = this.gameObject;
    }

    private void onKeyCode(KeyCode kc)
    {
        if (kc == KeyCode.Escape)
        {
        }
    }
  
    private void UIAlignment()
    {

        float screenAspect = UIadaptation.getXY().x   ;

        if (screenAspect < UIadaptation.getXY().y)
        {
        }
        else
        {
           
        }
    }

    /// <summary>
    /// When "an1" ends, a 0.5-second tween then plays "an2" and re-registers this handler; when
    /// "an2" ends, "an3" plays, the fish button is enabled and fishContain's tweens play.
    /// </summary>
    private void fishComplete(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
    {
        if (c.name.Equals("an2"))
        {
            fish.GetComponent<tk2dSpriteAnimator>().Play("an3");
            fish.GetComponent<tk2dButton>().enabled = true;
            fishContain.transform.DOPlay();

        }
        else if (c.name.Equals("an1"))
        {
           

            fish.transform.DOScaleZ(1, 0.5f).OnComplete(delegate ()
            {
                fish.GetComponent<tk2dSpriteAnimator>().Play("an2");
                fish.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = fishComplete;
            });
          
           
        }
    }

    private void colorGameCheck()
    {
            // Exact float comparison: y is saved only when x equals -3.18 exactly (3.17 for
            // role2).
            if (role1.transform.localPosition.x.Equals(-3.18f))
            {
                saveRole1PosY = role1.transform.localPosition.y;
            }
            else
            {
            }

            if (role2.transform.localPosition.x.Equals(3.17f))
            {
                saveRole2PosY = role2.transform.localPosition.y;
            }
            else
            {
            }
    }
}
