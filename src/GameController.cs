/*
 * Holds the score, the persisted high score and the end-of-run sequence, and is reached by other
 * scripts through the static `Instance` set in `Awake`.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameController : MonoBehaviour {
	public int score;
	public PlayerCamera _camera;
	public GameObject endCamera;
	public bool end;
	
	public Text scoreText;
	public Text endScoreText;
	public Text highscoreText;

	
	public static GameController Instance;
	/// <summary>
	/// The high score is read from and written straight to `PlayerPrefs`, defaulting to 0.
	/// </summary>
	private static int highscore {set{PlayerPrefs.SetInt("Highscore", value);} get{return PlayerPrefs.GetInt("Highscore", 0);}}

	void Awake ()
	{
		Instance = this;
	}
	
	void Start ()
	{
		score = 0;
	}
	
	public void AddScore(int score)
	{
		this.score += score;
		scoreText.text = this.score.ToString();
	}

	public void ApplyScore()
	{
		if(score > highscore)
			highscore = score;
		endScoreText.text = score.ToString();
		highscoreText.text = highscore.ToString();
	}

	public void End()
	{
		// Only the first call applies the score and starts the end sequence. Later calls return
		// here.
		if(end)
			return;
		ApplyScore();
		end = true;
		StartCoroutine ("OnEnd");
	}
	IEnumerator OnEnd()
	{
		Time.timeScale = 0.1f;
		// `WaitForSeconds` counts scaled time, so at a time scale of 0.1 this pause lasts about 3
		// real seconds.
		yield return new WaitForSeconds(0.3f);
		GameMenu.Instance.OnEnd(false);
	}

}
