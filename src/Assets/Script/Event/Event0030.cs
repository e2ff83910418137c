using UnityEngine;
using System.Collections;

public class Event0030 : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine (_EventStart ());
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Waits one second and ends, with no actors, tap handling or scene change.
	/// </summary>
	private IEnumerator _EventStart()
	{
		yield return new WaitForSeconds (1f);
	}

}
