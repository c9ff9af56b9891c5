using UnityEngine;

public class GameMenu : MonoBehaviour
{
	public static GameMenu Instance;
	public Page state;

	void Awake ()
	{
		Instance = this;
	}

	/// <summary>
	/// Opens the end page, where GameController has set the end score and highscore texts.
	/// </summary>
	public void OnEnd(bool flag)
	{
		state = Page.End;
	}
}
