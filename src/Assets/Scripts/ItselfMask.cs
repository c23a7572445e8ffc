/*
 * Keeps its object alive across scene loads and otherwise does nothing.
 */
using UnityEngine;

public class ItselfMask : MonoBehaviour {

	void Start () {
		DontDestroyOnLoad (this);
	}
	
	void Update () {
	}
}
