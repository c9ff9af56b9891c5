/*
 * Spawns coins ahead of the player in runs along one lane. It tracks the distance the player
 * travels each frame, and each time `distanceDelta` is covered it places one coin `spawnDistance`
 * ahead. A run has a random length, and a new lane and length are drawn once it is used up. Spots
 * that overlap anything on `mask` are skipped, and the lane is changed.
 */
using UnityEngine;

public class CoinsGenerator : MonoBehaviour {
    public Transform[] tracks;
    public GameObject coinPrefab;
    public int minCoins;
    public int maxCoins;
    private int spawnCount;
    private int spawnedCoins;

    private Transform player;

    public float spawnDistance;
    public float distanceDelta; //Tile spawn dalay
    private float passedDistance;
    private Vector3 lastPlayerPosition;

    private int trackID;

    public LayerMask mask;

    void Start () {
        player = GameObject.FindWithTag("Player").transform;
        lastPlayerPosition = player.transform.position;

        trackID = Random.Range(0, tracks.Length);
        // With integer arguments the count is drawn from `minCoins` up to `maxCoins - 1`.
        spawnCount = Random.Range(minCoins, maxCoins);
    }

    void Update () {
        // The step length is summed in all directions, not only forward.
        passedDistance += Vector3.Magnitude(player.transform.position - lastPlayerPosition);
        lastPlayerPosition = player.transform.position;

        if(passedDistance >= distanceDelta)
        {
            Generate();
            // Any distance beyond `distanceDelta` is dropped, so with `distanceDelta` 2 coins
            // appear roughly every 2 units travelled.
            passedDistance = 0;
        }
    }

    void Generate()
    {
        if(spawnedCoins >= spawnCount)
        {
            trackID = Random.Range(0, tracks.Length);
            spawnCount = Random.Range(minCoins, maxCoins);
            spawnedCoins = 0;
        }
        Vector3 pos = tracks[trackID].transform.position;
        // Coins sit at ground height on the lane's x, ahead of the player's current z.
        pos.y = 0;
        pos.z = player.transform.position.z + spawnDistance;
        // If the spot is blocked, no coin is placed and the run does not advance. The next attempt
        // uses a newly drawn lane.
        if(Physics.OverlapSphere(pos, 1, mask).Length > 0)
        {
            trackID = Random.Range(0, tracks.Length);
            return;
        }
        Instantiate(coinPrefab, pos, coinPrefab.transform.rotation);
        spawnedCoins++;
    }
}
