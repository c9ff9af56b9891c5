/*
 * Plays one-shot clips through its own object's AudioSource, reached by others through the
 * Instance set in Awake.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
	public static SoundPlayer Instance;
	private AudioSource source;

	void Awake ()
	{
		Instance = this;
		source = GetComponent<AudioSource> ();
	}

	public void Play(AudioClip clip)
	{
		source.PlayOneShot(clip);
	}
}
