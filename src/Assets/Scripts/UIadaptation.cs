/*
 * getXY pairs the screen's aspect (x) with the 1152x768 design aspect of 1.5 (y).
 */
using UnityEngine;

//============
//屏幕适配: 设计尺寸 1152x768 (11.52 x 7.68)
//============
public class UIadaptation {

	private const float designWidth = 1152f;
	private const float designHeight = 768f;

	public static Vector2 getXY(){
		float x = (float)Screen.width / (float)Screen.height;
		float y = designWidth / designHeight;
		return new Vector2(x,y);
	}

	/// <summary>
	/// Example: 1024x768 gives 1.333/1.5 = 0.889, and 1920x1080 gives 1.778/1.5, capped to 1.
	/// </summary>
	public static float getOnly(){
		Vector2 xy = getXY();
		return Mathf.Min(1f,xy.x / xy.y);
	}
}
