using UnityEngine;

// The tile that its GameObject shows.
public class TileComponent : MonoBehaviour
{
	public Tile Tile;
}
