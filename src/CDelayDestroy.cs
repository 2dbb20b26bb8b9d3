using UnityEngine;

public class CDelayDestroy : MonoBehaviour {

	float fTime;
	
	// Use this for initialization
	void Start () {
		fTime = Time.time;
	}
	
	// Update is called once per frame
	public void Update () {
		// Destroys the object once more than three seconds have passed since Start.
		if(Time.time-fTime>3)
		{
			Destroy(transform.gameObject);
		}
	}	
}
