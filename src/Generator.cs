/*
 * Spawns obstacle prefabs on a random subset of lanes, at a fixed distance ahead of the player. A
 * spawn happens each time the player has travelled `distanceDelta` since the last one. Travel is
 * tracked by summing the player's movement each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class Generator : MonoBehaviour {
    public Transform[] tracks;
    public GameObject[] prefabs;
    private Transform player;

    public float spawnDistance;
    public float distanceDelta; //Tile spawn dalay
    private float passedDistance;
    private Vector3 lastPlayerPosition;

	void Start ()
	{
	    player = GameObject.FindWithTag("Player").transform;
        lastPlayerPosition = player.transform.position;
	}
	
	void Update () {
        passedDistance += Vector3.Magnitude(player.transform.position - lastPlayerPosition);
        lastPlayerPosition = player.transform.position;

        if(passedDistance >= distanceDelta)
        {
            Generate();
            passedDistance = 0;
        }
    }

    void Generate()
    {
        // `count` runs from 0 to one less than the number of lanes, so at least one lane is always
        // left free, and 0 spawns nothing.
        int count = Random.Range(0, tracks.Length);
        List<Transform> remainingTracks = new List<Transform>();
        remainingTracks.AddRange(tracks);

        // Removing `tracks.Length - count` random lanes leaves exactly `count` lanes. For example,
        // 3 lanes with a count of 2 removes one lane and spawns on two.
        for(int i = 0; i < tracks.Length - count; i++)
            remainingTracks.Remove(remainingTracks[Random.Range(0, remainingTracks.Count)]);

        foreach (Transform track in remainingTracks)
        {
            // Each chosen lane gets an independently drawn prefab, placed at ground height with
            // the prefab's own rotation.
            GameObject prefab = prefabs[Random.Range(0, prefabs.Length)];
            Vector3 pos = track.transform.position;
            pos.y = 0;
            pos.z = player.transform.position.z + spawnDistance;
            Instantiate(prefab, pos, prefab.transform.rotation);
        }
    }
}
