/*
 * Implements a collectible coin that, on contact with the player, plays a sound, adds one point,
 * spawns particles and removes itself.
 */
using UnityEngine;

public class Coin : MonoBehaviour 
{
	private Transform tform;
	public Vector3 rotVector;
	public GameObject particles;
	public AudioClip pickSound;

	void Awake()
	{
		tform = transform;
	}
	void Start ()
	{
	
	}

	void FixedUpdate ()
	{
	}

	/// <summary>
	/// Coins that leave every camera's view are destroyed, so ones the player passed do not pile
	/// up.
	/// </summary>
	void OnBecameInvisible ()
	{
		Destroy(gameObject);
	}

	void OnTriggerEnter (Collider col)
	{
		if(col.CompareTag("Player"))
		{
			SoundPlayer.Instance.Play(pickSound);
			GameController.Instance.AddScore(1);
			GameObject part = (GameObject)Instantiate(particles, tform.position, Quaternion.identity);
			// The particle effect object is removed after 2 seconds.
			Destroy(part, 2);
			Destroy(gameObject);
		}
	}
}
