using UnityEngine;

/// <summary>
/// The joystick that turns the camera. A 3D level file sets cameraFOV and cameraPivotRot through
/// GameGUI, which then has them applied.
/// </summary>
public class JoystickCircle : MonoBehaviour
{
    public float cameraFOV = 73f;
    public Vector3 cameraPivotRot = new Vector3(0, 0, 0);

    //time since the last tap, for telling a double click
    public float doubleClickTimer = 0;

    public void ResetFieldOfView()
    {
        Camera gameCamera = GameObject.Find("GameCamera").GetComponent<Camera>();
        gameCamera.fieldOfView = cameraFOV;
    }

    /// <summary>
    /// Turns the camera pivot, GameGUI's centroCamera, to cameraPivotRot as Euler angles.
    /// </summary>
    public void ResetCamera()
    {
        GameGUI.gameGui.centroCamera.transform.rotation = Quaternion.Euler(cameraPivotRot.x, cameraPivotRot.y, cameraPivotRot.z);
    }

    public void resetDoubleClickTimer()
    {
        doubleClickTimer = 0;
    }
}
