/*
 * Forces every color assigned in the inspector fully opaque at start and exposes the array.
 */
using UnityEngine;
using DG.Tweening;

public class ItemColor : MonoBehaviour {

	public Color[] colors;
	void Start () {
		if(colors.Length > 0){
			for(int i=1;i <= colors.Length;i++){
				colors[i-1].a = 1;
			}
		}
	}
	public Color[] getColor(){
		return colors;
	}
}
