using UnityEngine;

public class TileManager : MonoBehaviour
{
	public static TileManager Instance;
	public GameObject[] prefabs;

	void Awake ()
	{
		Instance = this;
	}

	/// <summary>
	/// Places a random tile prefab at pos, with the prefab's rotation.
	/// </summary>
	public void Generate(Vector3 pos)
	{
		GameObject prefab = prefabs[Random.Range(0, prefabs.Length)];
		Instantiate(prefab, pos, prefab.transform.rotation);
	}
}
