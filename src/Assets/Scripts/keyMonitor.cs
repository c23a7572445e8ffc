/*
 * Singleton that holds the current Escape receiver and forwards Escape to it as an onKeyCode
 * message; other keys and a null or destroyed receiver are ignored.
 */
using UnityEngine;

public class keyMonitor {

	private static keyMonitor km = new keyMonitor();
	private GameObject currentReceiver;

	private keyMonitor(){
	}
	public static keyMonitor getInstance(){
		return keyMonitor.km;
	}
	public void receiverKeyCode(KeyCode kc){
		if(kc == KeyCode.Escape){
			if(currentReceiver){
				currentReceiver.SendMessage("onKeyCode",kc);
			}
		}
	}
	public GameObject CurrentReceiver{
		get{
			return this.currentReceiver;
		}
		set{
			this.currentReceiver = value;
		}
	}
}
