using UnityEngine;

/// <summary>
/// Carried by every tile. The 2D loader sets the grid place (row, column, depth) and the tile type,
/// and the shuffles swap the place together with the tile's position.
/// </summary>
public class TilesScript : MonoBehaviour
{
    public int row;
    public int column;
    public int depth;
    public int tile;
}
