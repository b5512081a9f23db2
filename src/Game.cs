using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Advertising;
using Assets.Scripts.Framework.Services.AudioService;
using Assets.Scripts.Framework.Services.Analytics;
using Assets.Scripts.Framework.Services.Analytics.Implementations.BrasaBex;
using Assets.Scripts.Framework.Services.UserService;
using Assets.Scripts.Framework.Services.HiScore;
using Assets.Scripts.Framework.Util;

using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public enum GameState
{
	IDLE,
	READY,
	MOVING,
	ANIMATING,
	PAUSED,
	END
}

public class Game : MonoBehaviour
{
	public const int APPLICATION_VERSION = 1;
	#region variables

	private static Game _instance;
	public int GridHeight = 5;
	public int GridWidth = 5;
	public int StartingLevel = 2;
	
	public GameObject[] TilePrefabs;
	public GameObject ExplosionAnimation;

	// Tile pieces to be used
	private Tile.TilePosition[][] TilePatterns = new Tile.TilePosition[][] {
		new Tile.TilePosition[] { new Tile.TilePosition(0, 0) },
		new Tile.TilePosition[] { new Tile.TilePosition(0, 0), new Tile.TilePosition(0, 1) }
	};

	private GameState _state;

	// Need to pause when state is ready (user might accidentally pause the game during animation).
	bool PauseWhenGameStateReady = false;
	private Grid Grid;
	private GameObject GridContainer;
	// holds the board tile as visual representation
	private GameObject BoardContainer;
	// holds the board tile as visual representation
	private Dictionary<string, GameObject> Board;
	// holds the current game pieces
	private Dictionary<string, GameObject> Tiles;
	private GameObject ClickTarget;
	
	public long Score = 0;
	private long Highscore = 0;
	private long GameStartTime = 0;
	private int BlocksUsed = 0;
	private int BlocksRemoved = 0;
    private int Moves = 0;
    private int MaxTileCount = 0;
    private int BlocksRemovedByExplosion = 0;
    
    private bool isRotatable = false;

	// Defines current tile level
	// When pieces contain a tile that can be boosted the current level defines the boost
	private int TileLevel = 2;
	// Sets the minimum level for the random tile generation
	private int MinLevel = 2;
	// Sets the maximum level for the random tile generation
	private int MaxLevel = 2;
    // Anti explode positions
    Vector2[] neighbourPositions;
    private Tile.TileType MaxTileType;

    // Used to play piece animations in sequence
    int foundDelay = 0;

	Vector3 pieceAnimationPosition;
	
	public bool isRestartedByUser;

	#endregion

	public static Game Instance()
	{
		return _instance;
	}

	public GameState State
	{
		get { return _state; }
		set
		{
			_state = value;

			// Pausing is deferred until the state becomes READY so that a pause requested during a
			// move or animation does not interrupt the tile callbacks.
			if( _state == GameState.READY ) // Pause when game state is set to ready instead of game state paused (to avoid possible problems where pausing could be set while tile animation is going on)
			{
				if( PauseWhenGameStateReady )
				{
					PauseWhenGameStateReady = false;
					Paused( true );
				}
			}
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// During pausing flush the file system.
		ServiceLocator.GetDB().Flush();
	}

	void OnApplicationQuit()
	{
		// Destroy and flush all service provider classes. Also, will stop operation of any Mono MB sub-classes
		ServiceLocator.Destroy();
	}

	private void Awake()
	{
		_instance = this;
	
		Application.targetFrameRate = 60;
		
		ServiceLocator.Boot( new Dictionary<Service, Provider>
		                    {
			{ Service.DB, new FilePersistence() },
			{ Service.Settings, new SettingsProvider() },
			{ Service.Audio, new AudioProvider() },
			{ Service.Notification, new NotificationProvider() },
			{ Service.Advertising, new AdmobAdapter() },
			{ Service.User, new UserProvider() },
			{ Service.HighScore, new HSProvider() },
			{ Service.Analytics, new AnalyticsProxy(new List<Analytics>{
					new com.brataren.analytics.AdjustAndroidAdapter(),
					new BrasaBexAdapter()
				})
			}
		});
	}
	// Use this for initialization
	private void Start()
	{
		MaxTileType = Tile.TileType.EIGHT;
		// check
		if (TilePatterns == null || TilePatterns.Length == 0)
		{
			Debug.LogError("TilePatterns must set!");
			return;
		}
		
		if (TilePrefabs == null || TilePrefabs.Length == 0)
		{
			Debug.LogError("TilePrefabs must set!");
			return;
		}
		
		Highscore = ServiceLocator.GetHighScore().GetHighScore();
		
		UIManager.Instance().Initialize();
		UIManager.Instance().SetHighscore(Highscore);
		
		neighbourPositions = new Vector2[] {
			new Vector2(-1, -1),
			new Vector2(0, -1),
			new Vector2(1, -1),
			new Vector2(-1, 0),
			new Vector2(1, 0),
			new Vector2(-1, 1),
			new Vector2(0, 1),
			new Vector2(1, 1)
		};
	}
	

	private void Destroy()
	{
	}

	/// <summary>
	/// check board and playboard container 
	/// </summary>
	private void CheckContainers(bool position = false)
	{
		if (BoardContainer == null)
		{
			BoardContainer = new GameObject("Board");
		}
		
		if (position)
			BoardContainer.transform.position = Vector3.zero;
		
		if (GridContainer == null)
		{
			GridContainer = new GameObject("Grid");
		}
		
		if (position)
			GridContainer.transform.position = new Vector3(0, 0, -1);
	}

	/// <summary>
	/// restart game
	/// </summary>
	public void RestartGame()
	{
		// A grid with a side of 2 or less is replaced with 5 on that side.
		if (GridWidth <= 2) GridWidth = 5;
		if (GridHeight <= 2) GridHeight = 5;
		
		State = GameState.IDLE;
		
		// reset location of bg
		CheckContainers(true);
		

		// clear old background tile
		if (Board != null)
		{
			foreach (KeyValuePair<string, GameObject> item in Board)
			{
				if (item.Value != null)
				{
					Object.DestroyImmediate(item.Value);
				}
			}
		}
		Board = new Dictionary<string, GameObject>();
		
		// clear Tiles
		if (Tiles != null)
		{
			foreach (KeyValuePair<string, GameObject> item in Tiles)
			{
				if (item.Value != null)
				{
					Object.DestroyImmediate(item.Value);
				}
			}
		}
		Tiles = new Dictionary<string, GameObject>();
		
		// delete all pieces
		TileGroupComponent[] blocks = FindObjectsOfType<TileGroupComponent>();
		for (int i = 0; i < blocks.Length; i++)
		{
			if (blocks[i].gameObject != null)
			{
				Object.DestroyImmediate(blocks[i].gameObject);
			}
		}
		
		// Update tile level
		UpdateLevel(StartingLevel);
		
		// Setup camera
		int maxCount = Mathf.Max(GridWidth, GridHeight);
		// The camera size grows with the larger grid side and the screen aspect ratio, so the
		// board fits the width on portrait screens.
		Camera.main.orthographicSize = maxCount * (float)Screen.height / Screen.width * 0.7f;
		
		// Board offset
		BoardContainer.transform.position = new Vector3((GridWidth - 1) * 0.5f * -1,
		                                                (GridHeight / 2));
		GridContainer.transform.position = new Vector3(BoardContainer.transform.position.x,
		                                               BoardContainer.transform.position.y,
		                                               GridContainer.transform.position.z);
		
		// Current Grid
		Grid = new Grid(GridHeight, GridWidth);
		
		// Create logic Grid
		for (int row = 0; row < Grid.Height; row++)
		{
			for (int cell = 0; cell < Grid.Width; cell++)
			{
				Tile.TilePosition pos = new Tile.TilePosition(row, cell);
				
				// (visual part) Create the tile in scene
				GameObject obj = VisualizeTile(Grid.GetTile(pos), BoardContainer);

				// Store the reference in dictionary to access later
				Board.Add(pos.ToString(), obj);
			}
		}
		
		// Create first piece
		CreateMoveableTile();
		
		Score = 0;
		BlocksUsed = 0;
		BlocksRemoved = 0;
		Moves = 0;
		MaxTileCount = 0;
		BlocksRemovedByExplosion = 0;
		
		// The first call with 10 comes before the real score is set to 0. Its exact effect depends
		// on UIManager.
		UIManager.Instance().UpdateIngameScore(10);
		UIManager.Instance().UpdateIngameScore(Score, true);
		ServiceLocator.GetAdvertising().HideBanner();
		ServiceLocator.GetAdvertising().ShowBanner();
		ServiceLocator.GetAnalytics().TrackEvent("ad_install", new Dictionary<string,string> { {"show","banner"}});
		GameStartTime = Util.GetTime();
		State = GameState.READY;
	}

	/// <summary>
	/// create tile in scene
	/// </summary>
	private GameObject VisualizeTile(Tile tile, GameObject container)
	{
		// This returns null only when the prefab slot exists and is empty. An index past the array
		// end still throws on the next line.
		if (TilePrefabs.Length > (int)tile.Type &&
		    TilePrefabs[(int)tile.Type] == null)
		{
			return null;
		}

		GameObject prefab = TilePrefabs[(int)tile.Type];

		// Empty board cells pick one of four prefabs at random, so the background varies from cell
		// to cell.
		if (tile.Type == Tile.TileType.ZERO)
		{
			int pick = Random.Range(0, 4);
			switch (pick)
			{
				case 0:
					prefab = TilePrefabs[(int)Tile.TileType.ZERO];
					break;
				case 1:
					prefab = TilePrefabs[(int)Tile.TileType.TEN];
					break;
				case 2:
					prefab = TilePrefabs[(int)Tile.TileType.ELEVEN];
					break;
				case 3:
					prefab = TilePrefabs[(int)Tile.TileType.TWELVE];
					break;
			}
		}

		GameObject obj = Instantiate(prefab, Vector3.zero, Quaternion.identity);
		obj.transform.SetParent(container.transform);

		if (obj.GetComponent<TileComponent>() == null)
		{
			obj.AddComponent<TileComponent>();
		}

		obj.GetComponent<TileComponent>().Tile = tile; 
		PositionTile(obj, tile.Position);

		return obj;
	}
	
	/// <summary>
	/// update level
	/// </summary>
	private void UpdateLevel(int level)
	{
		// TileLevel is capped at MaxTileType. MinLevel is always reset to 1, so new pieces contain
		// types 1 to TileLevel + 1, e.g. 1 to 3 at level 2.
		TileLevel = Mathf.Min(level, (int)MaxTileType);
		MinLevel = 1;
		MaxLevel = Mathf.Min(TileLevel + 1, (int)MaxTileType);
	}
	
	/// <summary>
	/// position tile in scene
	/// </summary>
	private void PositionTile(GameObject tile, Tile.TilePosition position)
	{
		CheckContainers();
		
		// Rows go downward in local space, so row r sits at y = -r.
		tile.transform.localPosition = new Vector3(position.Cell, position.Row * -1, 0);
		tile.name = position.Cell + "x" + position.Row;
	}

	/// <summary>
	/// create moveable tile
	/// </summary>
	private Tile.TilePosition[] CreateMoveableTile()
	{
		int pick = Random.Range(0, TilePatterns.Length);
		Tile.TilePosition[] pattern = TilePatterns[pick];

		// Tile type allowed in current use
		List<Tile.TileType> pool = new List<Tile.TileType>();
		// The pool lists every type from MinLevel to MaxLevel once. Types are removed after each
		// pick, so a two-tile piece never gets two tiles of the same type while the pool lasts.
		for (int i = MinLevel; i <= MaxLevel; i++)
		{
			pool.Add((Tile.TileType)i);
		}

		// Create tiles
		Tile[] tiles = new Tile[pattern.Length];
		for (int i = 0; i < tiles.Length; i++)
		{
			Tile.TileType pickType;
			if (pool.Count == 0)
			{
				pickType = (Tile.TileType)Random.Range(MinLevel, MaxLevel);
			} else
			{
				pickType = pool[Random.Range(0, pool.Count)];
				pool.Remove(pickType);
            }
			
            tiles[i] = new Tile(pattern[i], pickType);
        }

        if (tiles.Length > 1)
        {
            isRotatable = true;
            UIManager.Instance().RotateButton.gameObject.SetActive(true);
            UIManager.Instance().RotateButton.transform.DOScale(1, 0.2f).SetEase(Ease.InBack);
        }
        else
        {
            isRotatable = false;
            UIManager.Instance().RotateButton.transform.DOScale(0, 0.2f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                UIManager.Instance().RotateButton.gameObject.SetActive(false);
            });
        }
        
		// Create Tile Group
		GameObject parent = new GameObject("Group");
		foreach (Tile tile in tiles)
		{
			GameObject obj = VisualizeTile(tile, parent);
			// The collider is larger than a tile, which makes the piece easier to grab by touch.
			obj.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 1.6f);
		}
		parent.AddComponent<TileGroupComponent>();
		Vector3 pos = (Vector2)parent.GetComponent<TileGroupComponent>().CalculatePosition();
		parent.transform.position = pos;
		
		parent.transform.localScale = new Vector2(0.85f, 0.85f);
		
		return pattern;
	}

	/// <summary>
	/// floodfill algorithm to check current group
	/// </summary>
	private List<Tile> FloodFill(Tile from, Tile to = null, List<Tile> founds = null)
	{
		// initial for the recursion
		if (founds == null)
		{
			founds = new List<Tile>();
		}

		// Stops when the tile was already collected or differs in type from the seed, so each cell
		// is added at most once and the recursion ends. The seed call passes the same tile as from
		// and to, so it always collects itself first. Only the four orthogonal neighbours are
		// followed; diagonals never join a group.
		if (!founds.Exists(x => x.Equals(to)) && to.Type == from.Type) // Founds already does not conatin current block and both blocks are equal level (type)
		{
			// Store found item
			founds.Add(to);
			
			// Check connecting items
			// Tile new (row, cell - 1)
			if (to.Position.Cell > 0)
			{
				founds = FloodFill(to, Grid.GetTile(new Tile.TilePosition(to.Position.Row, to.Position.Cell - 1)), founds);
			}
			
			// Tile new (row, cell + 1)
			if (to.Position.Cell < Grid.Width - 1)
			{
				founds = FloodFill(to, Grid.GetTile(new Tile.TilePosition(to.Position.Row, to.Position.Cell + 1)), founds);
			}
			
			// Tile new (row - 1, cell)
			if (to.Position.Row > 0)
			{
				founds = FloodFill(to, Grid.GetTile(new Tile.TilePosition(to.Position.Row - 1, to.Position.Cell)), founds);
			}

			// Tile new (row + 1, cell)
			if (to.Position.Row < Grid.Height - 1)
			{
				founds = FloodFill(to, Grid.GetTile(new Tile.TilePosition(to.Position.Row + 1, to.Position.Cell)), founds);
			}
		}
		
		return founds;
	}
	
	/// <summary>
	/// check matches
	/// </summary>
	/// <returns>The matches.</returns>
	/// <param name="tile">Tile.</param>
	private int CheckMatches(List<Tile> checkList, int iterations = 0)
	{
		List<Tile> founds = new List<Tile>();
		List<Tile> checkedTiles = new List<Tile>();
		
		foreach (Tile tile in checkList)
		{
			if (checkedTiles.Exists(x => x.Equals(tile)))
			{
				// start point already processed
				continue;
			}
			
			// Add current starting point to found list to exclude
			checkedTiles.Add(tile);
			
			// Check one by one
			List<Tile> matches = FloodFill(tile, tile);
			// A group needs three or more equal tiles. The merged tile is the next type up, e.g.
			// three tiles of type 3 become one type 4 tile at the position of the starting tile.
			if (matches.Count >= 3)
			{
				// Calculate score
				long subtotal = 0;
				
				// Check max value
				int value = (int)tile.Type + 1;
				
				// A group already at MaxTileType cannot merge further, so it is skipped and left
				// on the board.
				if (value > (int)MaxTileType) continue;
				
				// Upgrade level and grid
				int targetLevel = Mathf.Max(value, TileLevel);
				if (targetLevel > TileLevel)
				{
					// this call set Minimum, maximum values
					UpdateLevel(targetLevel);
				}
				
				// Upgrade tile
				Tile target = new Tile(tile.Position, (Tile.TileType)value);
				GameObject obj = VisualizeTile(target, GridContainer);
				obj.transform.localScale = Vector3.zero;
				obj.transform.DOScale(1, 0.3f);
				
				// Merge animation
				pieceAnimationPosition = obj.transform.localPosition;
				
				// Remove all items
				foreach (Tile item in matches)
				{
					checkedTiles.Add(item);
                    
					string key = item.Position.ToString();

					// When two items merging, one of them should already removed from scene
					if (!Tiles.ContainsKey(key))
					{
						continue;
					}
					
					GameObject foundTile = Tiles[key];
					Tiles.Remove(key);
					Grid.PutTile(new Tile(item.Position, Tile.TileType.ZERO));
					
					Vector3 foundTilePosition = foundTile.transform.localPosition;
					foundTilePosition.z = -1f;
					foundTile.transform.localPosition = foundTilePosition;
					
					foundTile.transform.DOKill(true);
					foundTile.transform.DOLocalMove(pieceAnimationPosition, 0.2f)
					.SetDelay(foundDelay * 0.3f).OnComplete(()=>{
						Object.DestroyImmediate(foundTile);
					});
					
					// Score adds the type value of each removed tile, e.g. three type 3 tiles add
					// 9.
					subtotal += (int)item.Type;
					
					BlocksRemoved++;
				}
				
				foundDelay++;
				
				AddScore(subtotal);

				// Maximum level reached
				if(value == (int)MaxTileType)
				{
                    DOVirtual.DelayedCall(0.3f, () =>
                    {
                        GameObject anim = Instantiate(ExplosionAnimation, Vector3.zero, Quaternion.identity);
                        anim.GetComponent<SpriteRenderer>().sortingLayerName = "Explosion";
                        anim.name = "EXPLOSION";
                        anim.transform.SetParent(GridContainer.transform);
                        anim.transform.localPosition = new Vector3(obj.transform.localPosition.x,
                        obj.transform.localPosition.y, -1f);
                        anim.transform.DORotate(Vector3.forward * 250, 0.3f);
                        anim.transform.DOScale(0, 0.3f).OnComplete(() => 
                        {
                            anim.transform.DOKill();
                            Object.DestroyImmediate(anim);
                        });
						Explode(target.Position.Cell, target.Position.Row); 
                    }).OnComplete(() => {
                    
                    	obj.GetComponent<SpriteRenderer>().sortingLayerName = "Effects";
                        obj.transform.localPosition =
                            new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y,
                                0.5f);
    			
    					obj.transform.DOLocalMove(new Vector3(2.16f, 1.36f, -2f), 0.4f)
    					.SetEase(Ease.InOutBack).SetDelay(0.4f)
    					.OnComplete(()=> {
                            obj.transform.DOScale(0.2f, 0.2f).OnComplete(() => {
                                Object.DestroyImmediate(obj);
                            });
    					});
    					
    					MaxTileCount++;
                    });
				} else
				{
					Grid.PutTile(target);
					Tiles.Add(target.Position.ToString(), obj);
					// Only newly placed merged tiles are fed into the next round, so a merge can
					// chain into further merges.
					founds.Add(target);
				}
				
				iterations++;
			}
		}

		if (founds.Count > 0)
		{
			// Recursive call (chain it)
			iterations = CheckMatches(founds, iterations);
		}

		return iterations;
	}
	
	
	/// <summary>
	/// Explode the specified posX and posY.
	/// </summary>
	/// <param name="posX">Position x.</param>
	/// <param name="posY">Position y.</param>
	private void Explode(int posX, int posY)
	{
		for (int row = 0; row < Grid.Height; row++)
		{
			for (int cell = 0; cell < Grid.Width; cell++)
			{
				Tile tile = Grid.GetTile(new Tile.TilePosition(row, cell));
				
				if (tile.Type != Tile.TileType.ZERO)
				{
					// The offset runs from the tile to the explosion centre. It matches one of the
					// eight neighbourPositions only for tiles in the 3x3 square around the centre,
					// excluding the centre itself.
					Vector2 checkVector = new Vector2(posX - tile.Position.Cell, posY - tile.Position.Row);
					
					foreach (Vector2 item in neighbourPositions)
					{
						if (checkVector.x == item.x && checkVector.y == item.y)
						{
							string key = tile.Position.ToString();
							
							if (Tiles.ContainsKey(key))
							{
								GameObject foundTile = Tiles[key];
								Tiles.Remove(key);
								Grid.PutTile(new Tile(tile.Position, Tile.TileType.ZERO));
								BlocksRemovedByExplosion++;
								
								foundTile.transform.localPosition = new Vector3(foundTile.transform.localPosition.x,
								                                                foundTile.transform.localPosition.y,
								                                                0.5f); 
								foundTile.transform.DOScale(1.5f, 0.2f).OnComplete(()=>{
									foundTile.transform.DOScale(0.2f, 0.1f);
								});
								foundTile.transform.DOLocalMove(pieceAnimationPosition, 0.3f)
								.SetEase(Ease.InBack)
								.OnComplete(() => {
									Object.DestroyImmediate(foundTile);
								});
							}
						}
					}
				}
			}
		}
	}
	
	private void AddScore(long score)
	{
		Score += score;
		
		UIManager.Instance().UpdateIngameScore(Score, true);
	}
	
	private bool IsPlayable(Tile.TilePosition[] pattern)
	{
		for (int row = 0; row < Grid.Height; row++)
		{
			for (int cell = 0; cell < Grid.Width; cell++)
			{
				Tile tile = Grid.GetTile(new Tile.TilePosition(row, cell));
				if (tile.Type == Tile.TileType.ZERO)
				{
					bool available = true;
					// A two-tile piece can be rotated, so it counts as playable if either the
					// vertical or the given orientation fits at this empty cell.
					if (pattern.Length == 2) // piece can be spinned certain block partern
					{
						Tile.TilePosition[] verticalPattern = {new Tile.TilePosition(0, 0), new Tile.TilePosition(1, 0)};
						
						available = CheckPattern(tile, verticalPattern);
						
						if (!available)
						{
							available = CheckPattern(tile, pattern);
						}
					} else
					{
						CheckPattern(tile, pattern);
					}

					if (available)
					{
						return available;
					}
				}
			}
		}
		return false;
	}
	
	private bool CheckPattern(Tile tile, Tile.TilePosition[] pattern)
	{
		foreach (Tile.TilePosition item in pattern)
		{
			// The pattern offsets are relative to the candidate cell. The piece fits only if every
			// covered cell is inside the grid and empty.
			Tile.TilePosition checkPos =  tile.Position + item;
			
			if (checkPos.Cell < 0 || checkPos.Cell >= Grid.Width ||
			    checkPos.Row < 0 || checkPos.Row >= Grid.Height ||
			    Grid.GetTile(checkPos).Type != Tile.TileType.ZERO)
			{
				return false;
			}
		}
		
		return true;
	}
	
	private void Update()
	{
		if (State == GameState.END || State == GameState.PAUSED)
		{
			return;
		}

		// Pick
		if (ClickTarget == null && State == GameState.READY && Input.GetMouseButtonDown(0))
		{
			RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			if (hit.collider != null && hit.collider.transform.parent != null && hit.collider.transform.parent.GetComponent<TileGroupComponent>() != null)
			{
				State = GameState.MOVING;
				ClickTarget = hit.collider.transform.parent.gameObject;
				ClickTarget.transform.DOScale(0.85f, 0.2f);
			}
		}
		
		if (ClickTarget != null)
		{
			Vector3 startPos = ClickTarget.transform.position;
			
			Vector3 newPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// Compensate for the centering so the block is always the same distance away from our fingers
			newPos -= ClickTarget.GetComponent<TileGroupComponent>().Center;
			// Shifting the block to the left so it will always be on the left of our finger
			newPos.x -= ClickTarget.GetComponent<TileGroupComponent>().GetOffsetX();
			// Shifting the block to the top so it will always be on the top of our finger
			newPos.y += 0.8f + ClickTarget.GetComponent<TileGroupComponent>().GetOffsetY();
			
			newPos.z = -3f;
			
			ClickTarget.transform.position = newPos;

			// Drop
			if (Input.GetMouseButtonUp(0))
			{
				State = GameState.ANIMATING;
				
				// Calculate slot positions
				Vector2 dropPosition = GridContainer.transform.InverseTransformPoint(startPos);
				Tile.TilePosition dropTile = Tile.TilePosition.FromVector2(dropPosition, true);
				Vector2 distance = dropPosition - dropTile.ToVector2(true);
				
				// Validate
				bool returnToStart = Mathf.Abs(distance.x) > 0.3f ||
					Mathf.Abs(distance.y) > 0.3f ||
					dropTile.Cell < 0 || dropTile.Cell >= Grid.Width ||
					dropTile.Row < 0 || dropTile.Row >= Grid.Height;
				
				if (!returnToStart)
				{
					// Calculate new position
					newPos = GridContainer.transform.TransformPoint(dropTile.ToVector2(true));
					newPos.z = -1f;
					GameObject piece = ClickTarget;

					// Every tile in the piece must land on an empty in-grid cell, otherwise the
					// whole piece returns to the tray.
					foreach (Transform item in piece.transform)
					{
						dropTile = Tile.TilePosition.FromVector2(GridContainer.transform.InverseTransformPoint(item.position), true);
						
						if (dropTile.Cell < 0 || dropTile.Cell >= Grid.Width ||
						    dropTile.Row < 0 || dropTile.Row >= Grid.Height)
						{
							returnToStart = true;
							break;
						}
						
						Tile.TileType type = Grid.GetTile(dropTile).Type;
						
						if (type != Tile.TileType.ZERO)
						{
							returnToStart = true;
							break;
						}
					}
					if (!returnToStart)
					{	// Check destination to drop, and put up in grid system
						BlocksUsed += piece.transform.childCount;
						Moves++;
						isRotatable = false;
						
						// When droped directly transform previous position, sometimes it will be fast if have long way
						// So, we need to control duration with distance between drop point and target
						// NOTE: 0.03 multiply value for duration (is enough :/
						piece.transform.DOMove(newPos, Vector2.Distance(startPos, newPos) * 0.03f).OnComplete(() =>
						{
							piece.transform.DOScale(1f, 0.2f).OnComplete(()=>{
								List<Tile> founds = new List<Tile>();
								// Tiles are taken from the last child because reparenting removes
								// each child from the group, which shifts the indices.
								while (piece.transform.childCount > 0)
								{
									Transform child = piece.transform.GetChild(piece.transform.childCount - 1);
								
									BoxCollider2D collider = child.GetComponent<BoxCollider2D>();
									if (collider != null)
									{
										Object.DestroyImmediate(collider);
									}
								
									TileComponent block = child.GetComponent<TileComponent>();
								
									child.SetParent(GridContainer.transform);
								
									Vector3 temp = child.localPosition;
									temp.z = 0;
									child.localPosition = temp;
									
									block.Tile.Position = Tile.TilePosition.FromVector2(child.localPosition, true);
									Grid.PutTile(block.Tile);
									Tiles.Add(block.Tile.Position.ToString(), block.gameObject);
								
									founds.Add(block.Tile);
								}
								
								// bazı durumlar öyle bir yerden yaylıp geliyoki animasyon stili sinir bozucu oluyor.
								founds = founds.OrderBy(o => o.Type).ToList();
								
								Object.DestroyImmediate(piece);
								// foundDelay is reset for each drop so the merge animations start
								// without delay.
								foundDelay = 0;
								int iterations = CheckMatches(founds);
								// Waits for the staggered merge animations, 0.3 seconds per
								// counted iteration, before spawning the next piece. The final
								// true makes the delay ignore Time.timeScale.
								DOVirtual.DelayedCall((0.3f * (iterations - 1)), delegate()
								{
									State = GameState.READY;
									Tile.TilePosition[] pattern = CreateMoveableTile();
									// The game ends when the new piece cannot fit anywhere on the
									// board.
									if (!IsPlayable(pattern))
									{
										EndGame();
									}
								}, true);
							});
						});
					}
				}
				
				// Start point is current position
				if (returnToStart)
				{
					newPos = ClickTarget.GetComponent<TileGroupComponent>().GetTrayPosition();
					GameObject piece = ClickTarget;
					
					piece.transform.DOMove(newPos, Vector2.Distance(startPos, newPos) * 0.03f).OnComplete(()=>{
						piece.transform.DOScale(1, 0.2f).OnComplete(()=>{
							State = GameState.READY;
						});
					});
				}
				
				ClickTarget = null;
			}
		}
	}
	
	public void RotatePiece()
	{
        UIManager.Instance().RotateButton.transform.DOPunchPosition(new Vector3(UIManager.Instance().RotateButton.transform.position.x, UIManager.Instance().RotateButton.transform.position.y + 0.1f, UIManager.Instance().RotateButton.transform.position.z), 0.1f, 0, 0f);
        
		if (!isRotatable)
		{
			return;
		}
		
		TileGroupComponent[] blocks = FindObjectsOfType<TileGroupComponent>();
		bool isVertical = false;
		// This assumes the first TileGroupComponent found is the current piece. A piece with more
		// than one tile is passed as vertical.
		if (blocks[0].gameObject.transform.childCount > 1) {
			isVertical = true;
		}
		blocks[0].RotateGroup(isVertical); 
	}

	/// <summary>
	/// check if the score is highscore
	/// </summary>
	private bool CheckHighscore(long score)
	{
		if (score > Highscore)
		{
			Highscore = score;
			ServiceLocator.GetHighScore().NewScore(Highscore);
			UIManager.Instance().SetHighscore(Highscore);
			return true;
		}
		
		return false;
	}
	
	public void EndGame()
	{
		EndGame(false);
	}

	/// <summary>
	/// should end game,
	/// it's means other pieces cannot fit to the game board
	/// </summary>
	public void EndGame(bool restart, bool isFromHomeButton = false, bool isFromGameOver = false)
	{
		// The high score is saved before the state changes, on every exit path: game over, restart
		// and home.
		CheckHighscore(Score);
		State = GameState.END;
		
		Dictionary<string, string> parameters = new Dictionary<string, string>
		{
			{"score", Score.ToString()},
			{"duration", (Util.GetTime() - GameStartTime).ToString()},
			{"blocks_placed", BlocksUsed.ToString()},
			{"blocks_removed", BlocksRemoved.ToString()},
			{"moves_count", Moves.ToString()},
			{"max_tile_count", MaxTileCount.ToString()},
			{"tiles_removed_by_explosion", BlocksRemovedByExplosion.ToString()}
		};
		
		if (!restart)
		{
			// Game over
			
			isRestartedByUser = false;
			
			ServiceLocator.GetAdvertising().HideBanner();
			ServiceLocator.GetAdvertising().ShowInterstitial();
			
			ServiceLocator.GetAnalytics().TrackEvent("ad_install",new Dictionary<string, string> { {"show", "interstitial" }});
			
            UIManager.Instance().GameOver(Score, "No More Moves");
			
			parameters.Add("type", "gameover");
			ServiceLocator.GetAnalytics().TrackEvent("game", parameters);
		}
		else
		{
			if(isFromHomeButton){
				// Restart button from main page
				
				parameters.Add("type", "back_to_home");
				ServiceLocator.GetAnalytics().TrackEvent("game", parameters);
			} else {
				// Restart button on game
				
				isRestartedByUser = true;
				
				parameters.Add("type", "restart");
				ServiceLocator.GetAnalytics().TrackEvent("game", parameters);
				
				// A restart from the game-over screen skips the interstitial, so only one ad is
				// shown for that path.
				if (!isFromGameOver)
				{
					ServiceLocator.GetAdvertising().HideBanner();
					ServiceLocator.GetAdvertising().ShowInterstitial();

					ServiceLocator.GetAnalytics().TrackEvent("ad_install",new Dictionary<string, string> { {"show", "interstitial" }});
				}
				
			}
		}
	}
	
	public void UIRestartGame()
	{
		// The current game is reported first, then the board is reset.
		EndGame(true);
		RestartGame();
	}

	public void StartGame()
	{
		// The start event is sent only when the game was not restarted by the user, so restarts
		// are not reported twice.
		if (!isRestartedByUser)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("start", "");
			ServiceLocator.GetAnalytics().TrackEvent("game", parameters);
		}
		
		RestartGame();
	}
	
	public void Paused(bool paused)
	{
		if (paused)
		{
			// When the game is not READY, only the flag is set. The State setter applies the pause
			// the next time the game enters READY.
			if( State != GameState.READY )
			{
				PauseWhenGameStateReady = true;
			} else
			{
				State = GameState.PAUSED;
			}
				
		} else
		{
			if (State == GameState.PAUSED)
			{
				State = GameState.READY;
			}
		}
	}
	
	public void Home(bool fromGameOver = false)
	{
		ServiceLocator.GetAdvertising().HideBanner();
		
		if (!fromGameOver)
		{
			ServiceLocator.GetAdvertising().ShowInterstitial();
			
			ServiceLocator.GetAnalytics().TrackEvent("ad_install", new Dictionary<string, string> { {"show","interstitial"}});
		}
	}

}
