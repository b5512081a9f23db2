using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// The game's UI: score, high score, the game-over text and the rotate button, set in the scene.
public class UIManager : MonoBehaviour
{
	private static UIManager _instance;

	public Text ScoreText;
	public Text HighscoreText;
	public Text GameOverText;
	public GameObject RotateButton;

	public static UIManager Instance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	public void Initialize()
	{
		ScoreText.text = "0";
		GameOverText.text = "";
	}

	public void SetHighscore(long score)
	{
		HighscoreText.text = score.ToString();
	}

	// The score of the game in play; the game-over text goes as a game runs.
	public void UpdateIngameScore(long score, bool animate = false)
	{
		ScoreText.text = score.ToString();
		GameOverText.text = "";
		if (animate)
		{
			ScoreText.transform.DOPunchPosition(Vector3.one * 0.1f, 0.2f, 0, 0f);
		}
	}

	public void GameOver(long score, string reason)
	{
		ScoreText.text = score.ToString();
		GameOverText.text = reason;
	}
}
