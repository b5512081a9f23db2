using System.Linq;
using UnityEngine;

// The piece: its tiles are the children, the first at the local origin, laid out as the board lays cells.
public class TileGroupComponent : MonoBehaviour
{
	// The middle of its tiles, in local space.
	public Vector3 Center
	{
		get
		{
			Transform[] tiles = transform.Cast<Transform>().ToArray();
			return new Vector3(tiles.Average(t => t.localPosition.x), tiles.Average(t => t.localPosition.y), 0);
		}
	}

	// The tray place: the piece centred two rows under the board's bottom row.
	public Vector3 CalculatePosition()
	{
		int height = Game.Instance().GridHeight;
		float bottom = height / 2 - (height - 1);
		Vector3 center = Center;
		return new Vector3(-center.x, bottom - 2 - center.y, 0);
	}

	public Vector3 GetTrayPosition()
	{
		return CalculatePosition();
	}

	// While dragged the piece sits left of the finger by half its width and above it by half its height.
	public float GetOffsetX()
	{
		return Center.x;
	}

	public float GetOffsetY()
	{
		return -Center.y;
	}

	// A quarter turn clockwise of a piece of more than one tile (turnable): the tiles keep the top-left cell at the origin, the piece stays in the tray.
	public void RotateGroup(bool turnable)
	{
		if (!turnable)
		{
			return;
		}
		Transform[] tiles = transform.Cast<Transform>().ToArray();
		foreach (Transform tile in tiles)
		{
			tile.localPosition = new Vector3(tile.localPosition.y, -tile.localPosition.x, tile.localPosition.z);
		}
		float left = tiles.Min(t => t.localPosition.x), top = tiles.Max(t => t.localPosition.y);
		foreach (Transform tile in tiles)
		{
			tile.localPosition = tile.localPosition - new Vector3(left, top, 0);
		}
		transform.position = CalculatePosition();
	}
}
