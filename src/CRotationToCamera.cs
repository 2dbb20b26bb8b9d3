using UnityEngine;

/// <summary>
/// Copies the camera's rotation each frame so this object always faces the same way the camera
/// does.
/// </summary>
public class CRotationToCamera : MonoBehaviour
{
    public Camera lookingCamera;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    public void Update()
    {
        // Does nothing until a camera is assigned.
        if (null == lookingCamera)
        {
            return;
        }

        transform.rotation = lookingCamera.transform.rotation;
    }
}
