/*
 * Asks `TileManager` for the next tile once, when the player comes within `distance`. After that,
 * the tile destroys itself once the player is more than twice that distance away.
 */
using UnityEngine;

public class Tile : MonoBehaviour 
{
	public float distance;
	public Vector3 offset;
	private bool isActive;
	private Transform player;

	private float _distance;

	void Start ()
	{
		isActive = true;
		player = GameObject.FindGameObjectWithTag("Player").transform;
    }
	
	void Update () {
		_distance = Vector3.Distance(transform.position, player.position);
		if(isActive)
		{
			if(_distance < distance)
			{
				Vector3 pos = transform.position + offset;
				// The next tile goes at this tile's position plus `offset`.
				TileManager.Instance.Generate(pos);
				isActive = false;
			}
		}
		else
		{
			// With `distance` 50, the next tile is generated inside 50 units and this tile is
			// removed beyond 100.
			if(_distance > distance * 2)
				Destroy(gameObject);
		}
	}
}
