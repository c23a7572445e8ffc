/*
 * Survives scene loads and forwards Escape or A presses to keyMonitor as Escape, unless the screen
 * is locked.
 */
using UnityEngine;

public class ItselfKeyMonitor : MonoBehaviour {
	
	void Start () {
		DontDestroyOnLoad (this);
	}
	
	void Update () {
		if(!LockScreen.getInstance().isLocking()){
			if( Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.A) ){
				keyMonitor.getInstance().receiverKeyCode(KeyCode.Escape);
			}
		}
	}
}
