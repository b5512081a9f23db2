using UnityEngine;

public class Tile
{
	// ZERO is an empty cell, ONE to EIGHT the playable types, TEN to TWELVE the empty cell's background variants.
	public enum TileType
	{
		ZERO,
		ONE,
		TWO,
		THREE,
		FOUR,
		FIVE,
		SIX,
		SEVEN,
		EIGHT,
		NINE,
		TEN,
		ELEVEN,
		TWELVE
	}

	public struct TilePosition
	{
		public int Row;
		public int Cell;

		public TilePosition(int row, int cell)
		{
			Row = row;
			Cell = cell;
		}

		public static TilePosition operator +(TilePosition a, TilePosition b)
		{
			return new TilePosition(a.Row + b.Row, a.Cell + b.Cell);
		}

		// The nearest cell to a local point; inverted, rows go downward (y = -row) as the board lays them.
		public static TilePosition FromVector2(Vector2 point, bool inverted)
		{
			return new TilePosition(Mathf.RoundToInt(inverted ? -point.y : point.y), Mathf.RoundToInt(point.x));
		}

		public Vector2 ToVector2(bool inverted)
		{
			return new Vector2(Cell, inverted ? -Row : Row);
		}

		public override string ToString()
		{
			return Row + "," + Cell;
		}
	}

	public TileType Type;
	public TilePosition Position;

	public Tile(TilePosition position, TileType type)
	{
		Position = position;
		Type = type;
	}

	// Two tiles are equal when they stand on the same cell.
	public override bool Equals(object other)
	{
		Tile tile = other as Tile;
		return tile != null && tile.Position.Equals(Position);
	}

	public override int GetHashCode()
	{
		return Position.GetHashCode();
	}
}
