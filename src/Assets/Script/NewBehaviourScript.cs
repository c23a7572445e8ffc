using UnityEngine;

public class NewBehaviourScript : MonoBehaviour
{
	
	// Use this for initialization
	void Start ()
	{
		// Keeps this object alive across scene loads, so it is never destroyed by a scene change.
		DontDestroyOnLoad (this);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
