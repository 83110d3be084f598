using UnityEngine;

/// <summary>
/// isSnapView is set while the game is shown in snap view; the countdown stands still meanwhile.
/// </summary>
public class SnapView : MonoBehaviour
{
    public static bool isSnapView = false;
}
