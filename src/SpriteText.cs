using UnityEngine;

/// <summary>
/// A text on the screen. position is in screen pixels; customScale stays 1 unless GameGUI halves it
/// on a small screen. Drawing it is the renderer's part.
/// </summary>
public class SpriteText : MonoBehaviour
{
    public string text = string.Empty;
    public Vector3 position;
    public float customScale = 1f;
}
