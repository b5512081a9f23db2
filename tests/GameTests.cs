/*
 * Plays the game end to end through HostTest's helpers. Each test launches with a fixed Random
 * seed, so the piece types come out the same on every run. It then feeds text commands through
 * Host.Command and checks three things: the text Host.Render returns, log lines counted with
 * Count, and the JSON events the collector received. Expected boards, scores and move counts hold
 * only for that seed and that exact drop sequence.
 */
using System.IO;
using System.Linq;
using Assets.Scripts.Framework.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class GameTests : HostTest
{
	// Seed 1 plays to game over in these drops; its first four end in a merge.
	private static readonly string[] GameOverDrops = { "drop 0 0", "drop 0 1", "drop 0 2", "drop 1 0", "drop 0 0", "drop 1 2", "drop 2 0", "drop 0 4", "drop 2 2", "drop 1 4", "drop 2 4", "drop 3 0", "drop 3 2", "drop 3 4", "drop 4 0", "drop 4 1", "drop 3 1", "drop 3 2", "drop 4 2", "drop 4 0", "drop 4 4" };

	/// <summary>
	/// Five rows of five dots: what Board() returns for a 5x5 grid with no tiles on it.
	/// </summary>
	private static string EmptyBoard = string.Join("\n", Enumerable.Repeat(". . . . .", 5));

	/// <summary>
	/// Reseeds with 1 after launching, so the pieces match GameOverDrops whatever the launch
	/// consumed from Random. The final assert guarantees callers really reach the game-over screen.
	/// </summary>
	private static void PlayToGameOver()
	{
		UnityEngine.Random.InitState(1);
		Play("start");
		Play(GameOverDrops);
		Assert.Contains("GAME OVER: No More Moves", Host.Render());
	}

	[Fact]
	public void BootStartsEveryServiceAndSendsTheGamesInstallAndLogin()
	{
		Launch(1);

		string userId = ServiceLocator.GetUser().GetUserId();
		Assert.False(string.IsNullOrEmpty(userId));
		Assert.Contains("score: 0  high score: 0", Host.Render());
		// Exactly two events, in this order, both stamped with the app id, the User service's id
		// and app version "1".
		Assert.Equal(new[] { "i", "l" }, Events().Select(e => (string)e["e"]));
		Assert.All(Events(), e => Assert.Equal(("blockmerge", userId, "1"), ((string)e["a"], (string)e["u"], (string)e["d"]["app_version"])));
	}

	[Fact]
	public void StartGameLaysTheBoardAndTrayAndReportsToBothAnalytics()
	{
		Launch(1);
		Play("start");

		// A single piece of the pool's last type (3 at the starting level): the rotate button is hidden.
		Assert.Equal(EmptyBoard + "\npiece: 3@0,0\nscore: 0  high score: 0\n", Host.Render());
		// Starting a game shows the banner once and sends one game event, with an empty start
		// parameter, and one ad_install event.
		Assert.Equal(1, Count("[Admob] Banner shown."));
		Assert.Equal(1, Count("[Adjust] game start="));
		Assert.Equal(1, Count("[Adjust] ad_install show=banner"));
		Assert.Equal("", (string)GameEvents("game").Single()["p"]["start"]);
		Assert.Equal("banner", (string)GameEvents("ad_install").Single()["p"]["show"]);
	}

	[Fact]
	public void DroppedPieceIsPlacedOnTheBoardOrGoesBackToTheTray()
	{
		Launch(1);
		Play("start", "drop 0 0");
		string placed = Host.Render();
		Assert.StartsWith("3 . . . .\n", placed);

		// Over a taken cell and off the board the piece goes back to the tray.
		Play("drop 0 0", "drop 6 0");
		// An unchanged render shows that neither drop placed the piece.
		Assert.Equal(placed, Host.Render());

		Play("drop 0 1");
		Assert.StartsWith("3 3 . . .\n", Host.Render());
		// After two placements the tray holds a two-cell piece, so the rotate button appears.
		Assert.Contains("piece: 2@0,0 3@0,1  [rotate]", Host.Render());
	}

	[Fact]
	public void EqualTilesMergeAtTheDroppedCellAndChain()
	{
		Launch(5);
		Play("start", "drop 0 0", "drop 0 2", "drop 1 0", "drop 0 4", "drop 1 2", "drop 1 3", "drop 1 4", "drop 2 0", "drop 2 2", "drop 2 3", "drop 3 0", "drop 3 2");
		Assert.Equal("1 3 1 2 3\n1 2 3 3 1\n3 2 . . 3\n3 . . 3 .\n. . . . .", Board());
		// Twelve drops with seed 5 build this board with 9 points; nothing has merged into the
		// row-2 gap at column 2 yet.
		Assert.Contains("piece: 2@0,0\nscore: 9", Host.Render());

		// Three 2s become a 3 at the dropped cell, which merges with two 3s into a 4: 6 + 9 points.
		Play("drop 2 2");
		Assert.Equal("1 3 1 2 3\n1 . . . 1\n3 . 4 . 3\n3 . . 3 .\n. . . . .", Board());
		// A 4 on the board lets new pieces hold types up to 5.
		Assert.Contains("piece: 4@0,0\nscore: 24", Host.Render());
	}

	[Fact]
	public void MergeIntoEightExplodesItsNeighboursAndCountsThemAtOnce()
	{
		Game game = Launch(3);
		// Set after launch but before start, so the first pieces already hold high types such as
		// 7.
		game.StartingLevel = 7;
		Play("start", "drop 0 0", "drop 0 1", "drop 0 3", "drop 1 0", "drop 1 2", "drop 2 0", "drop 2 2", "drop 0 4", "drop 1 4", "drop 2 4");
		Assert.Equal("5 4 5 2 4\n1 6 5 3 .\n6 7 7 . 6\n. . . . .\n. . . . .", Board());

		// The piece's 7 lands beside two 7s: the 8 at (3, 1) explodes (2, 0) and (3, 0), not (2, 4).
		Host.Drop(3, 0);
		// Steps frames until a sprite named EXPLOSION exists, meaning the explosion has begun. The
		// 300-frame cap keeps the loop from running forever.
		for (int frame = 0; frame < 300 && !Object.FindObjectsOfType<SpriteRenderer>().Any(r => r.gameObject.name == "EXPLOSION"); frame++)
		{
			Engine.Step();
		}
		// The game is left while the exploded tiles still fly: they are counted all the same.
		Play("restart");
		JObject restart = GameEvents("game").Last();
		// One 8 was made, and the two exploded neighbours are counted even though they never
		// finished flying.
		Assert.Equal(("restart", "1", "2"), ((string)restart["p"]["type"], (string)restart["p"]["max_tile_count"], (string)restart["p"]["tiles_removed_by_explosion"]));
		Assert.Equal(EmptyBoard, Board());
	}

	[Fact]
	public void RotatedPieceDropsInItsNewShape()
	{
		Launch(1);
		Play("start", "drop 0 0", "drop 0 1", "rotate");
		// Before rotating, the same piece read 2@0,0 3@0,1; the second cell's offset is now 1,0.
		Assert.Contains("piece: 2@0,0 3@1,0  [rotate]", Host.Render());

		Play("drop 3 3");
		Assert.Equal("3 3 . . .\n. . . . .\n. . . . .\n. . . 2 .\n. . . 3 .", Board());
	}

	[Fact]
	public void GameOverSavesTheHighScoreAndARestartFromItShowsNoSecondAd()
	{
		Launch(1);
		PlayToGameOver();

		// Seed 1 and the 21 drops give 13 points, which the high score takes at once.
		Assert.Contains("score: 13  high score: 13\nGAME OVER: No More Moves", Host.Render());
		Assert.Equal(13, ServiceLocator.GetHighScore().GetHighScore());
		Assert.Equal(1, Count("[Admob] Interstitial shown."));
		Assert.Equal("interstitial", (string)GameEvents("ad_install").Last()["p"]["show"]);
		JObject over = GameEvents("game").Last();
		// moves_count 21 equals GameOverDrops.Length, so every drop counts as a move.
		Assert.Equal(("gameover", "13", "21"), ((string)over["p"]["type"], (string)over["p"]["score"], (string)over["p"]["moves_count"]));

		Play("restart");
		Assert.Equal("restart", (string)GameEvents("game").Last()["p"]["type"]);
		// The count stays at the one shown at game over: restarting from there adds no
		// interstitial.
		Assert.Equal(1, Count("[Admob] Interstitial shown."));
		Assert.Equal(EmptyBoard, Board());
	}

	[Fact]
	public void RestartAndHomeReportTheGameAndShowTheirAds()
	{
		Launch(1);
		Play("start", "drop 0 0", "restart");
		Assert.Equal("restart", (string)GameEvents("game").Last()["p"]["type"]);
		Assert.Equal(1, Count("[Admob] Interstitial shown."));
		Assert.Equal(EmptyBoard, Board());

		Play("home");
		Assert.Equal("back_to_home", (string)GameEvents("game").Last()["p"]["type"]);
		// Restart and home from a running game each add one interstitial.
		Assert.Equal(2, Count("[Admob] Interstitial shown."));

		// Home from the game-over screen hides the banner and shows no interstitial.
		PlayToGameOver();
		Play("home");
		// The third is the one shown at game over; home from there adds none.
		Assert.Equal(3, Count("[Admob] Interstitial shown."));
		Assert.Equal(GameState.END, Game.Instance().State);
	}

	[Fact]
	public void PauseDuringAnAnimationWaitsForReadyAndBlocksInput()
	{
		Game game = Launch(1);
		Play("start");
		// Host.Drop runs no frames, so the piece is still flying and the state stays ANIMATING.
		Host.Drop(0, 0);
		Assert.Equal(GameState.ANIMATING, game.State);
		// A press on the piece while it flies to the board picks nothing.
		Host.Drop(2, 2);

		Play("pause");
		Assert.Equal(GameState.PAUSED, game.State);
		string paused = Host.Render();
		Play("drop 1 1");
		// While paused a drop changes nothing on screen.
		Assert.Equal(paused, Host.Render());

		Play("resume", "drop 1 1");
		Assert.Equal(GameState.READY, game.State);
		// Both the first drop and the one after resume landed; the press made mid-flight placed
		// nothing.
		Assert.StartsWith("3 . . . .\n. 3 . . .\n", Host.Render());
	}

	[Fact]
	public void AppPauseFlushesTheDbAndQuitPersistsTheSdkQueue()
	{
		Launch(1);
		Play("pause");
		// Pausing the app writes db.json to the data folder, and it contains the user id.
		string db = File.ReadAllText(Application.persistentDataPath + "/db.json");
		Assert.Contains(ServiceLocator.GetUser().GetUserId(), db);

		string buffer = Application.persistentDataPath + "/ga_buffer";
		Assert.True(File.Exists(buffer));

		// Deleting the buffer proves the file seen after quit was written by quit itself.
		File.Delete(buffer);
		Play("quit");
		Assert.True(File.Exists(buffer));
	}

	[Fact]
	public void HighScoreSurvivesARestartOfTheProgram()
	{
		Launch(1);
		// The first four drops end in a merge worth 9 points; home and quit let it be saved.
		Play("start", "drop 0 0", "drop 0 1", "drop 0 2", "drop 1 0", "home", "quit");
		string userId = ServiceLocator.GetUser().GetUserId();

		// Clears the scene and GA's static state but keeps the data folder, so the next launch
		// reads the saved score and reuses the user id.
		Relaunch();
		Launch(1);
		Assert.Contains("high score: 9", Host.Render());
		Assert.Equal(userId, ServiceLocator.GetUser().GetUserId());
	}
}
