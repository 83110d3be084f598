using UnityEngine;

/// <summary>
/// The versions of the game. The standard one is the default.
/// </summary>
public enum OtherVersion
{
    standard,
    kidzplace
}

public class GamePlay : MonoBehaviour
{
    public static OtherVersion otherversion = OtherVersion.standard;
}
