/*
 * Applies the inspector sortOrder to this particle system's renderer at start.
 */
using UnityEngine;

public class SortOrder : MonoBehaviour {

	public int sortOrder;

	void Start () {
		GetComponent<ParticleSystemRenderer> ().sortingOrder = sortOrder;
	}
	
	void Update () {
	
	}
}
