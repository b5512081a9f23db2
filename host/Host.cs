// The console host: it does the Unity player's part and no more. It builds the game scene (or, with `sdk`,
// the SDK's example scene), runs the frames, turns each typed command into the player's input and prints
// what the screen shows. `collector PORT` runs the analytics collector stand-in instead.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	private const int MAX_FRAMES = 5000;

	public static void Main(string[] args)
	{
		if (args.Length == 2 && args[0] == "collector")
		{
			Collector.Start(int.Parse(args[1]), Console.Out);
			Thread.Sleep(Timeout.Infinite);
		}
		int at = Array.IndexOf(args, "--data");
		Application.persistentDataPath = at >= 0 ? args[at + 1] : "playerdata";
		Directory.CreateDirectory(Application.persistentDataPath);
		at = Array.IndexOf(args, "--seed");
		if (at >= 0)
		{
			UnityEngine.Random.InitState(int.Parse(args[at + 1]));
		}
		bool sdk = args.Contains("sdk");
		if (sdk)
		{
			new GameObject("BrasaBexExample").AddComponent<BrasaBexExample>();
		}
		else
		{
			BuildGameScene();
		}
		RunFrames();
		string line;
		while ((line = Console.ReadLine()) != null && Command(line))
		{
			if (!sdk)
			{
				Console.Write(Render());
			}
		}
	}

	// Camera, UI and the game with blank placeholder prefabs for the tile types 0 to 12 and the explosion.
	public static Game BuildGameScene()
	{
		new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
		UIManager ui = new GameObject("UI").AddComponent<UIManager>();
		ui.ScoreText = new GameObject("Score").AddComponent<Text>();
		ui.HighscoreText = new GameObject("Highscore").AddComponent<Text>();
		ui.GameOverText = new GameObject("GameOver").AddComponent<Text>();
		ui.RotateButton = new GameObject("Rotate");
		Game game = new GameObject("Game").AddComponent<Game>();
		game.TilePrefabs = Enumerable.Range(0, 13).Select(type => Placeholder("Tile" + type)).ToArray();
		game.ExplosionAnimation = Placeholder("Explosion");
		return game;
	}

	private static GameObject Placeholder(string name)
	{
		GameObject prefab = new GameObject(name);
		prefab.AddComponent<SpriteRenderer>();
		return prefab;
	}

	// Runs frames until the tweens and coroutines have ended.
	public static void RunFrames()
	{
		for (int frame = 0; frame < MAX_FRAMES; frame++)
		{
			Engine.Step();
			if (DOTween.TotalPlayingTweens() == 0 && !Engine.HasCoroutines)
			{
				return;
			}
			Thread.Sleep(1);
		}
	}

	private static bool IsGameOverScreen()
	{
		return UIManager.Instance().GameOverText.text != "";
	}

	public static bool Command(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		Game game = Game.Instance();
		switch (words.FirstOrDefault())
		{
			case "start": game.StartGame(); break;
			case "drop": Drop(int.Parse(words[1]), int.Parse(words[2])); break;
			case "rotate": game.RotatePiece(); break;
			case "restart":
				if (IsGameOverScreen())
				{
					game.EndGame(true, false, true);
					game.StartGame();
				}
				else
				{
					game.UIRestartGame();
				}
				break;
			case "home":
				if (IsGameOverScreen())
				{
					game.Home(true);
				}
				else
				{
					game.EndGame(true, true);
					game.Home();
				}
				break;
			case "pause":
			case "resume":
				if (game != null)
				{
					game.Paused(words[0] == "pause");
				}
				Engine.Pause(words[0] == "pause");
				break;
			case "quit": Engine.Quit(); return false;
			case "init": GUI.clicked = "Init"; break;
			case "event": GUI.clicked = "Track Event"; break;
			case "revenue": GUI.clicked = "Track Revenue"; break;
			default: Console.WriteLine("commands: start, drop ROW CELL, rotate, restart, home, pause, resume, quit; sdk: init, event, revenue"); break;
		}
		RunFrames();
		return true;
	}

	// Presses on the piece in the tray, drags it so its first tile lies on the cell, holds a frame and releases.
	public static void Drop(int row, int cell)
	{
		TileGroupComponent group = UnityEngine.Object.FindObjectsOfType<TileGroupComponent>().FirstOrDefault();
		if (group == null)
		{
			return;
		}
		Transform piece = group.transform;
		Transform grid = UnityEngine.Object.FindObjectsOfType<Transform>().First(t => t.gameObject.name == "Grid");
		Camera camera = Camera.main;
		Input.mousePosition = camera.WorldToScreenPoint(piece.position);
		Input.mouseDown = true;
		Engine.Step();
		Input.mousePosition = Input.mousePosition + camera.WorldToScreenPoint(grid.TransformPoint(new Vector3(cell, -row))) - camera.WorldToScreenPoint(piece.position);
		Engine.Step();
		Engine.Step();
		Input.mouseUp = true;
		Engine.Step();
	}

	// The board (each cell's tile type, or a dot), the piece in the tray, the scores and the game-over text.
	public static string Render()
	{
		Game game = Game.Instance();
		char[][] board = Enumerable.Range(0, game.GridHeight).Select(row => new string('.', game.GridWidth).ToCharArray()).ToArray();
		foreach (TileComponent tile in UnityEngine.Object.FindObjectsOfType<TileComponent>().Where(t => t.transform.parent != null && t.transform.parent.gameObject.name == "Grid"))
		{
			board[tile.Tile.Position.Row][tile.Tile.Position.Cell] = (char)('0' + (int)tile.Tile.Type);
		}
		StringBuilder screen = new StringBuilder();
		foreach (char[] row in board)
		{
			screen.AppendLine(string.Join(" ", row));
		}
		foreach (TileGroupComponent piece in UnityEngine.Object.FindObjectsOfType<TileGroupComponent>())
		{
			screen.Append("piece:");
			foreach (Transform tile in piece.transform)
			{
				Tile.TilePosition at = Tile.TilePosition.FromVector2(tile.localPosition, true);
				screen.Append(" " + (int)tile.GetComponent<TileComponent>().Tile.Type + "@" + at);
			}
			screen.AppendLine(UIManager.Instance().RotateButton.activeSelf ? "  [rotate]" : "");
		}
		UIManager ui = UIManager.Instance();
		screen.AppendLine("score: " + ui.ScoreText.text + "  high score: " + ui.HighscoreText.text);
		if (IsGameOverScreen())
		{
			screen.AppendLine("GAME OVER: " + ui.GameOverText.text);
		}
		return screen.ToString();
	}
}
