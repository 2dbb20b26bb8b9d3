/*
 * Runs once after the map loads. It finds the object named "BackGround" and replaces each child
 * material's shader with one loaded by the same shader name. It then hands the renderers to the
 * map manager and removes itself. Until that object exists, it retries every frame.
 */
using System.Security;
using UnityEngine;

public class CSetBackGroundShader : MonoBehaviour {

    // Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	public void Update () {
        // Update stays active only until SetBackGroundShader finds the background and destroys
        // this component.
        SetBackGroundShader();
    }

    // 맵이 생성될 때 셰이더를 변경한다.
    void SetBackGroundShader() {
        GameObject pObject = GameObject.Find( "BackGround");
        if( pObject == null) {
            return;
        }
        // The true argument includes inactive children, so hidden background parts are refreshed
        // too.
        Renderer[] pRenderers = pObject.GetComponentsInChildren<Renderer>( true);
        foreach( Renderer ren in pRenderers) {
            foreach( Material m in ren.materials) {
                string name = m.shader.name;
                // Each material's shader is looked up by its current name; a failed load keeps the
                // old shader and logs a warning.
                Shader suc = (Shader) ResourceSwitcher.Load( name, typeof( Shader));

                if( suc != null) {
                    m.shader = suc;
                } else {
                    Debug.LogWarning( "unable to refresh shader: " + name + " in material " + m.name);
                }
            }
        }

        if( CSingletonMono< CGamePlay>.Instance != null) {
            CMapManager pMapManager = (CMapManager) CSingletonMono< CGamePlay>.Instance.Manager( CManager.EManagerID.MI_MAP_MANAGER);
            if( pMapManager != null) {
                pMapManager.FindBackGround( pRenderers);
            }
        }
        // This removes only this component, not the game object.
        Destroy( this);
    }
}
