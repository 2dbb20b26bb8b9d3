/*
 * Holds the scene cameras and one cached body object per E_BODY value. LoadBody caches a body on
 * its first request and returns clones of that cache afterwards. Awake must fill the cache with
 * empty slots before LoadBody is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class CHierarchy : MonoBehaviour {

    public enum E_BODY {
        Unit01,
        Max,
    }

	// 유니티 기본 카메라
	public Camera			camMain;
    // Sub camera
    public Camera           camSub;
	// UI camera
	public Camera			camUI;

    // AudioListener
    public GameObject obSoundRoot;

    /// <summary>
    /// One slot per body value, which is one here.
    /// </summary>
    public GameObject[]     obUnit = new GameObject[(int)E_BODY.Max];

    List<GameObject>        m_lstGameUnit;
    
    void OnDestroy() {
        for(byte i = 0; i < obUnit.Length; ++i) {
            if(obUnit[i] != null) {
                Destroy(obUnit[i]);
                obUnit[i] = null;
            }
        }
        obUnit = null;

        Destroy(obSoundRoot);
    }

    void Awake() {
        // Reset Geometry Info.
        m_lstGameUnit = new List<GameObject>();
        
        // Adds one null slot per body so LoadBody can index by body value.
        for(byte i = 0; i < (byte)E_BODY.Max; ++i ) {
            GameObject     v        = null;

            m_lstGameUnit.Add(v);
        }
    }

	void Start() {
	}

    void Update() {

    }

    public void NoneUnitDestroy() {
        for(byte i = 0; i < obUnit.Length; ++i) {
            // Destroys only the bodies never requested through LoadBody.
            if(m_lstGameUnit[(int)i] == null) {
                Destroy(obUnit[(int)i]);
                obUnit[(int)i] = null;
            }
        }
    }

    public GameObject LoadBody(E_BODY eBody, bool bCreateUnit) {

		// 씬에 없을 경우.
        if(m_lstGameUnit[(int)eBody] == null) {
			// A scene-assigned object is used as is. Otherwise the prefab named after the body
			// value is loaded and instantiated.
			GameObject pGameUnit = obUnit[(int)eBody];

			if (pGameUnit == null) {
				string strPrefName = "Prefabs/Player/" + eBody.ToString();

				var pPref = ResourceSwitcher.Load (strPrefName, typeof(GameObject));
				pGameUnit = (GameObject)Instantiate (pPref);
			}

			GameObject v = pGameUnit;
			m_lstGameUnit [(int)eBody] = v;

            return v;
        }
        // Later requests return a new copy of the cached object, not the cached object itself.
        return (GameObject)Instantiate(m_lstGameUnit[(int)eBody]);
    }
}
