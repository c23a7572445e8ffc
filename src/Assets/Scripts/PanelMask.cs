/*
 * Singleton that finds the masker-tagged object on first use and toggles its MeshRenderer to show
 * or hide it; calls do nothing if no object was found.
 */
using UnityEngine;

public class PanelMask {
	private static PanelMask pm = new PanelMask();
	private GameObject masker;
	private PanelMask(){
		masker = GameObject.FindGameObjectWithTag ("masker");
	}
	public static PanelMask getInstance(){
		return PanelMask.pm;
	}
	public void maskAll(){
		if(masker != null){
			masker.GetComponent<MeshRenderer>().enabled = true;
		}
	}
	public void unMaskAll(){
		if(masker != null){
			masker.GetComponent<MeshRenderer>().enabled = false;
		}
	}
}
