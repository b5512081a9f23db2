/// <summary>
/// A Height by Width array of tiles indexed [row, cell]. PutTile stores a tile at its own Position,
/// replacing the one there. Out-of-range positions throw IndexOutOfRangeException.
/// </summary>
public class Grid
{
	public int Height;
	public int Width;

	private Tile[,] _tiles;

	// A new grid holds an empty (ZERO) tile in every cell.
	public Grid(int height, int width)
	{
		Height = height;
		Width = width;
		_tiles = new Tile[height, width];
		for (int row = 0; row < height; row++)
		{
			for (int cell = 0; cell < width; cell++)
			{
				_tiles[row, cell] = new Tile(new Tile.TilePosition(row, cell), Tile.TileType.ZERO);
			}
		}
	}

	public Tile GetTile(Tile.TilePosition position)
	{
		return _tiles[position.Row, position.Cell];
	}

	public void PutTile(Tile tile)
	{
		_tiles[tile.Position.Row, tile.Position.Cell] = tile;
	}
}
