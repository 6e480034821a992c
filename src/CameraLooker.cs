using UnityEngine;
using MiteZa.GameModules;

/// <summary>
/// Turns this object to face away from the camera around the vertical axis only, so it never tilts.
/// </summary>
public class CameraLooker : MonoBehaviour
{
    CameraModule _cameraModule;

    // Start is called before the first frame update
    void Start()
    {
        _cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
    }

    // Update is called once per frame
    void Update()
    {
        var cameraHorizontalVector = transform.position - _cameraModule.Camera.transform.position;
        // Dropping the height keeps the facing level. If the camera is directly above, the vector
        // is zero and the normalized forward is zero too.
        cameraHorizontalVector.y = 0;
        transform.forward = cameraHorizontalVector.normalized;
    }
}
