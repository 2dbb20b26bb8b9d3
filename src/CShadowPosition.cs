/*
 * Each frame, keeps this object at its parent's x and z, with its height on the navmesh under the
 * parent and no rotation.
 */
using System.Security;
using UnityEngine;

public class CShadowPosition : MonoBehaviour {

    private Vector3     v3Temp;

    private Transform   t_parent;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	public void Update () {
        if( t_parent == null) {
            t_parent = transform.parent;
            // The parent is cached on the first Update; y starts at the parent's height.
            v3Temp = t_parent.position;
        }

        if( UnityEngine.AI.NavMesh.SamplePosition( t_parent.position, out CDefine.pNavMeshHit, 100.0f, -1)) {
            // If no navmesh point is found within 100 units, the previous frame's height is kept.
            v3Temp.y = CDefine.pNavMeshHit.position.y;
        }

        v3Temp.x = t_parent.position.x;
        v3Temp.z = t_parent.position.z;

        transform.position = v3Temp;
        // Both rotations are reset so the object stays unrotated whatever the parent's rotation.
        transform.rotation = Quaternion.identity;
        transform.localRotation = Quaternion.identity;
    }
}
