/*
 * Rescales the height vector at start using UIadaptation: halfway toward getOnly when isHalf,
 * otherwise only height.x by getXY().y.
 */
using UnityEngine;
using DG.Tweening;

public class ItemMove : MonoBehaviour {

	public bool isCanMove;

	public Vector2 width;
	public Vector2 height;
	public bool isHalf;

	void Start () {
		if(isHalf){
			float dw = 1 - (1 - UIadaptation.getOnly())*0.5f;
			height.x *= dw;
			height.y *= dw;
		}else{
			height.x *= UIadaptation.getXY().y;
		}
	}
}
