/*
 * Singleton that finds the object tagged locker on first use of the class. It blocks input by
 * enabling that object's BoxCollider, and isLocking reads the collider's state.
 */
using UnityEngine;

public class LockScreen {
	private static LockScreen ls = new LockScreen();
	private GameObject locker;
	private LockScreen(){
		locker = GameObject.FindGameObjectWithTag ("locker");
	}
	public static LockScreen getInstance(){
		return LockScreen.ls;
	}
	public void lockAll(){
		if(locker != null){
			locker.GetComponent<BoxCollider>().enabled = true;
		}
	}
	public void unlockAll(){
		if(locker != null){
			locker.GetComponent<BoxCollider>().enabled = false;
		}
	}
	public bool isLocking(){
		if(locker.GetComponent<BoxCollider>().enabled){
			return true;
		}
		return false;
	}
}
