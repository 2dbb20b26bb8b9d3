using UnityEngine;

public class CBackBlack : MonoBehaviour {

	public Texture2D textureBlack;

	void OnDestroy(){
		
	}

	// Use this for initialization
	void Awake () {
		
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	void OnGUI() {
		// Drawn every OnGUI pass over the whole current screen size, so the backdrop follows
		// resolution changes.
		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),textureBlack);
	}
}
