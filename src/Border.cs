/*
 * Removes a border object once no camera renders it any longer.
 */
using UnityEngine;

public class Border : MonoBehaviour 
{
	private Transform tform;

	void Awake ()
	{
		tform = transform;
	}
	void Start () {
	
	}

	void OnBecameInvisible ()
	{
		Destroy(gameObject);
	}

}
