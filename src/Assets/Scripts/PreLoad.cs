using UnityEngine;

public class PreLoad : MonoBehaviour {

	public string onlineJson;

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad (this);
		// Missing prefs default to 1 (on). OnlineJson must be set before the menu calls GetJson.
		Exchange.bgSound = PlayerPrefs.GetInt ("bgSound", 1);
		Exchange.effectSound = PlayerPrefs.GetInt ("effectSound", 1);
		MainJson.getInstance ().OnlineJson = onlineJson;
		Application.LoadLevel ("menu");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
