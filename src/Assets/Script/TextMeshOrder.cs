/*
 * Copies the inspector-set sorting order and sorting layer name onto this object's renderer at
 * Start; onDraw can reapply them.
 */
using UnityEngine;

public class TextMeshOrder : MonoBehaviour
{
	public int sortOrder;
	public string sortOrderName;

	// Use this for initialization
	void Start ()
	{
		onDraw();
	}


	public void onDraw()
	{
		GetComponent<Renderer>().sortingOrder = sortOrder;				
		GetComponent<Renderer>().sortingLayerName=sortOrderName;
	}
	
}
