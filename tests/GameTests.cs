/*
 * Drives the game only through Level's Build, Press, Swipe and Frame, as the host does, and checks
 * the results through the scene's components. Engine state, Input and the PlayerPrefs path are all
 * static, so tests cannot run in parallel, and each constructor rebuilds everything. Press, Put,
 * Glide and EndRun wrap the common steps of a test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from the scene that example/ builds, with a fresh PlayerPrefs file and the
/// random obstacles and coins off unless it turns them on.
/// </summary>
public class GameTests
{
	/// <summary>
	/// These fields are looked up after Build, so each test holds its own fresh scene's objects.
	/// </summary>
	readonly Player player;
	readonly CharacterController chara;
	readonly AIPlayer chaser;
	readonly Generator generator;
	readonly CoinsGenerator coins;

	public GameTests()
	{
		// Clearing first removes the previous test's objects, coroutines, pending destroys and
		// time scale before Build adds the new scene.
		Engine.Clear();
		// GetTempFileName creates an empty file, so Load finds no keys and Highscore starts
		// absent.
		PlayerPrefs.path = Path.GetTempFileName();
		Level.Build();
		player = Object.FindObjectOfType<Player>();
		chara = player.GetComponent<CharacterController>();
		chaser = Object.FindObjectOfType<AIPlayer>();
		generator = Object.FindObjectOfType<Generator>();
		coins = Object.FindObjectOfType<CoinsGenerator>();
		generator.enabled = coins.enabled = false;
	}

	Vector3 Pos { get { return player.transform.position; } }

	static void Frames(int count)
	{
		for(int i = 0; i < count; i++)
			Level.Frame();
	}

	/// <summary>
	/// Plays each key through its frame, and a swipe through the two after.
	/// </summary>
	static void Press(string keys)
	{
		foreach(char key in keys)
		{
			Level.Press(key);
			// A swipe needs three frames for all its touches to reach Input. Only lower-case i, j,
			// k and l count as swipes here, so an upper-case swipe key would get just one frame.
			Frames("ijkl".Contains(key) ? 3 : 1);
		}
	}

	/// <summary>
	/// Returns the distance the runner moved in one frame, that is its speed times 0.02 s.
	/// </summary>
	float Step()
	{
		float z = Pos.z;
		Level.Frame();
		return Pos.z - z;
	}

	GameObject Put(string name, int lane, float ahead)
	{
		// The coin prefab is appended so the name can be Barrier, Bar, Wall or Coin. First throws
		// for any other name.
		GameObject prefab = generator.prefabs.Append(coins.coinPrefab).First(p => p.name == name);
		return (GameObject)Object.Instantiate(prefab, new Vector3(player.tracks[lane].position.x, 0, Pos.z + ahead), Quaternion.identity);
	}

	void EndRun()
	{
		// A Wall 2 units ahead in the middle lane. It stops the runner only if the runner is still
		// in lane 1 at x 0.
		Put("Wall", 1, 2);
		Frames(10);
	}

	/// <summary>
	/// Moves the runner one unit a frame by hand, so that nothing stops it.
	/// </summary>
	void Glide(int frames, Action each)
	{
		// Disabling Player stops its own movement, so each frame moves the runner exactly 1 unit
		// in z, or 50 units a second.
		player.enabled = false;
		for(int i = 0; i < frames; i++)
		{
			player.transform.position += Vector3.forward;
			Level.Frame();
			each();
		}
	}

	[Fact]
	public void RunnerSpeedsUpOnTheGround()
	{
		Frames(5);
		float early = Step();
		Frames(500);
		// After 500 frames, the runner must move more than 10% farther per frame than early in the
		// run.
		Assert.True(Step() > early * 1.1f);
		Assert.Equal(1f, Pos.y, 3);
	}

	[Fact]
	public void KeysChangeLaneJumpAndSlideAndSetTheAnimator()
	{
		Animator anim = player.GetComponent<Animator>();
		Press("d");
		Assert.True(anim.GetBool("slideR") && anim.GetBool("grounded"));
		Frames(15);
		// Lane 2 is at x = 3 × 2 − 3 = 3.
		Assert.Equal(2, player.TrackID);
		Assert.Equal(3f, Pos.x, 3);
		Press("a");
		Assert.True(anim.GetBool("slideL"));
		Press("w");
		Assert.True(anim.GetBool("jump"));
		Frames(5);
		Assert.True(Pos.y > 1.5f && !anim.GetBool("grounded"));
		Frames(40);
		Assert.Equal(1f, Pos.y, 3);
		Press("s");
		Assert.True(anim.GetBool("slide"));
		Assert.Equal(1f, chara.height);
		Frames(10);
		Assert.Equal(1f, Pos.y, 3);
		Frames(50);
		// Press("s") plus 60 frames is 61 frames, about 1.22 s, which is past slidingTime 0.8, so
		// the controller's height is back to 2.
		Assert.Equal(2f, chara.height);
		Assert.True(chaser.GetComponent<Animator>().GetBool("grounded"));
	}

	[Fact]
	public void SwipesChangeLaneJumpAndSlide()
	{
		Press("j");
		Assert.Equal(0, player.TrackID);
		Press("ll");
		Assert.Equal(2, player.TrackID);
		Press("i");
		Frames(2);
		Assert.True(Pos.y > 1.5f);
		Frames(40);
		Press("k");
		Frames(1);
		Assert.Equal(1f, chara.height);
	}

	[Fact]
	public void ObstacleRowsComeAheadAndLeaveALaneFree()
	{
		generator.enabled = true;
		Dictionary<float, HashSet<float>> rows = new Dictionary<float, HashSet<float>>();
		Glide(2500, () =>
		{
			foreach(Border border in Object.FindObjectsOfType<Border>())
			{
				Vector3 at = border.transform.position;
				// A row's z, seen for the first time, must be spawnDistance (60) ahead of the
				// runner, to whole units.
				if(!rows.ContainsKey(at.z))
				{
					Assert.Equal(Pos.z + generator.spawnDistance, at.z, 0);
					rows[at.z] = new HashSet<float>();
				}
				rows[at.z].Add(at.x);
			}
		});
		Assert.True(rows.Count > 40);
		// Across more than 40 rows, the fullest row blocks exactly two of the three lanes.
		Assert.Equal(2, rows.Values.Max(lanes => lanes.Count));
	}

	[Fact]
	public void BarrierIsKnockedAwayAndWallEndsTheRun()
	{
		Frames(5);
		float before = Step();
		GameObject barrier = Put("Barrier", 1, 3);
		Frames(20);
		Assert.True(Step() < before);
		Assert.False(barrier.GetComponent<Collider>().enabled);
		Assert.True(barrier.GetComponent<Rigidbody>().velocity.z > 0 && barrier.transform.position.y > 0.5f);
		Assert.False(GameController.Instance.end);
		EndRun();
		Assert.True(GameController.Instance.end);
	}

	[Fact]
	public void ChaserTakesTheLaneSprintsAndHugs()
	{
		Press("d");
		Frames(20);
		Assert.Equal(3f, chaser.transform.position.x, 3);
		chaser.transform.position = Pos - new Vector3(0, 0, 20);
		float z = chaser.transform.position.z;
		Level.Frame();
		// 20 units behind, the chaser moves 2 × 19 × 0.02 = 0.76 units in one frame.
		Assert.Equal(2 * chaser.maxSpeed * Time.deltaTime, chaser.transform.position.z - z, 3);
		chaser.transform.position = Pos - new Vector3(0, 0, 1);
		Level.Frame();
		Assert.True(chaser.GetComponent<Animator>().GetBool("hug"));
		Assert.True(GameController.Instance.end);
		// A coin taken while the chaser still holds on leaves the end score as it was.
		Put("Coin", 2, 2);
		Frames(200);
		Assert.Equal("1", GameController.Instance.scoreText.text);
		Assert.Equal("0", GameController.Instance.endScoreText.text);
	}

	[Fact]
	public void ChaserDodgesToAFreeLaneAndIsPutBackWhenFar()
	{
		Frames(30);
		// Walls 2 units behind the runner block lanes 0 and 1, in the chaser's path, and leave
		// lane 2 open.
		Put("Wall", 0, -2);
		Put("Wall", 1, -2);
		// Once clear of the wall in lane 1, it turns back to the runner's lane.
		float right = 0;
		for(int i = 0; i < 10; i++)
		{
			Level.Frame();
			right = Math.Max(right, chaser.transform.position.x);
		}
		Assert.True(right > 1);
		// A jump of 100 units puts the chaser far behind, and the next frame must put it back 5 to
		// 6.5 units behind the runner.
		player.transform.position += new Vector3(0, 0, 100);
		Level.Frame();
		Assert.InRange(Pos.z - chaser.transform.position.z, 5f, 6.5f);
	}

	[Fact]
	public void CoinsComeInRunsOnOneLaneAndNeverOnAnObstacle()
	{
		// Barriers at z 60 to 98, every 2 units, in all three lanes leave no room for coins there,
		// so the first coin must lie beyond 100.
		for(float ahead = 60; ahead < 100; ahead += 2)
			for(int lane = 0; lane < 3; lane++)
				Put("Barrier", lane, ahead);
		coins.enabled = true;
		List<Vector3> placed = new List<Vector3>();
		Glide(300, () =>
		{
			foreach(Coin coin in Object.FindObjectsOfType<Coin>())
				if(placed.Count == 0 || coin.transform.position.z > placed.Last().z)
					placed.Add(coin.transform.position);
		});
		Assert.True(placed.Count > 30 && placed[0].z > 100);
		// Each run of coins before a lane change must be at least minCoins (3) long. The last run
		// is not checked.
		for(int i = 1, start = 0; i < placed.Count; i++)
			if(placed[i].x != placed[i - 1].x)
			{
				Assert.True(i - start >= coins.minCoins);
				start = i;
			}
	}

	[Fact]
	public void CoinPickupPlaysScoresAndSparklesForTwoSeconds()
	{
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		GameObject coin = Put("Coin", 1, 2);
		Frames(15);
		Assert.False(coin);
		Assert.Equal("1", GameController.Instance.scoreText.text);
		Assert.Contains("Sound: coin", output.ToString());
		GameObject sparkle = GameObject.Find("Sparkle(Clone)");
		// A lifetime of 2 s is 100 frames at 0.02 s, so the sparkle is alive after 90 of them and
		// gone after 100 more.
		Frames(90);
		Assert.True(sparkle);
		Frames(10);
		Assert.False(sparkle);
	}

	[Fact]
	public void PassedObstaclesAndCoinsAreDestroyed()
	{
		GameObject barrier = Put("Barrier", 0, 5), coin = Put("Coin", 2, 5);
		Frames(50);
		Assert.True(barrier && coin);
		Frames(150);
		Assert.False(barrier || coin);
	}

	[Fact]
	public void TilesComeAheadAndGoBehind()
	{
		Frames(1000);
		float[] tiles = Object.FindObjectsOfType<Tile>().Select(t => t.transform.position.z).ToArray();
		// Tiles are placed on multiples of 50, the tile offset.
		Assert.All(tiles, z => Assert.Equal(0, z % 50));
		// No tile may lag more than 2 × 60 = 120 units behind the runner.
		Assert.True(tiles.Max() > Pos.z + 10 && tiles.Min() > Pos.z - 2 * 60);
	}

	[Fact]
	public void EndOfRunSavesTheBestAndOpensTheEndPage()
	{
		CWTurn turn = Object.FindObjectOfType<CWTurn>();
		turn.values = new float[] { 2 };
		turn.delay = 0;
		Put("Coin", 1, 2);
		Frames(15);
		EndRun();
		GameController game = GameController.Instance;
		// At time scale 0.1, each frame is 0.002 s of game time.
		Assert.Equal(0.1f, Time.timeScale);
		Assert.Equal("1", game.endScoreText.text);
		Assert.Equal("1", game.highscoreText.text);
		Assert.Equal(1, PlayerPrefs.GetInt("Highscore", 0));
		Frames(140);
		Assert.Equal(Page.None, GameMenu.Instance.state);
		Frames(20);
		Assert.Equal(Page.End, GameMenu.Instance.state);
		float bend = turn.controller._V_CW_Y_Bend_Size_GLOBAL;
		Frames(10);
		// The bend must stay unchanged once the end page is open.
		Assert.Equal(bend, turn.controller._V_CW_Y_Bend_Size_GLOBAL);
	}

	[Fact]
	public void CameraFollowsBehindAndDampsHeight()
	{
		Transform view = Object.FindObjectOfType<PlayerCamera>().transform;
		Frames(100);
		Assert.Equal(Pos.z - 15, view.position.z, 3);
		Press("w");
		Frames(5);
		Assert.InRange(view.position.y, 6.01f, Pos.y + 4.5f);
		Frames(100);
		Assert.Equal(6f, view.position.y, 1);
		// The runner is turned to face +x, and the camera must end 15 units behind it along x.
		player.transform.rotation = Quaternion.Euler(0, 90, 0);
		Glide(150, () => { });
		Assert.Equal(Pos.x - 15, view.position.x, 1);
	}

	[Fact]
	public void BendEasesTowardANewTargetAfterEachDelay()
	{
		CWTurn turn = Object.FindObjectOfType<CWTurn>();
		turn.values = new float[] { 2 };
		// 140 frames is 2.8 s, short of the 3 s delay. By 160 frames (3.2 s), the bend has started
		// easing toward 2.
		Frames(140);
		Assert.Equal(0f, turn.controller._V_CW_Y_Bend_Size_GLOBAL);
		Frames(20);
		Assert.InRange(turn.controller._V_CW_Y_Bend_Size_GLOBAL, 0.01f, 0.5f);
		Frames(300);
		Assert.InRange(turn.controller._V_CW_Y_Bend_Size_GLOBAL, 1.5f, 2f);
	}

	[Fact]
	public void UnsteeredRunEndsOnTheEndPage()
	{
		generator.enabled = coins.enabled = true;
		// The loop is capped at 30000 frames, which is 600 s of game time.
		for(int i = 0; i < 30000 && GameMenu.Instance.state == Page.None; i++)
			Level.Frame();
		Assert.Equal(Page.End, GameMenu.Instance.state);
		// On a fresh PlayerPrefs file, the first run's score becomes the best.
		Assert.Equal(GameController.Instance.highscoreText.text, GameController.Instance.endScoreText.text);
	}

	[Fact]
	public void LanesStayWithinTheTrack()
	{
		// From lane 1, the first a reaches lane 0, and the second a and the j leave the runner
		// there.
		Press("aaj");
		Assert.Equal(0, player.TrackID);
		Press("dddl");
		Assert.Equal(2, player.TrackID);
	}

	[Fact]
	public void NoJumpWhileSliding()
	{
		Press("s");
		Frames(10);
		Press("w");
		Frames(5);
		Assert.Equal(1f, Pos.y, 3);
		Press("i");
		Frames(5);
		Assert.Equal(1f, Pos.y, 3);
	}

	[Fact]
	public void KeysAndSwipesDoNothingAfterTheEnd()
	{
		EndRun();
		Press("dl");
		Assert.Equal(1, player.TrackID);
	}

	[Fact]
	public void LargerAxisWinsAndEqualOffsetsCountAsVertical()
	{
		// |−50| is larger than 20, so this swipe changes lane to the left and does not jump. The
		// four frames cover the swipe's three plus one.
		Level.Swipe(-50, 20);
		Frames(4);
		Assert.Equal(0, player.TrackID);
		Assert.Equal(1f, Pos.y, 3);
		// Equal offsets count as vertical, so this swipe jumps instead of changing lane.
		Level.Swipe(40, 40);
		Frames(6);
		Assert.Equal(0, player.TrackID);
		Assert.True(Pos.y > 1.5f);
	}

	[Fact]
	public void LowerScoreNeverLowersTheBest()
	{
		// A stored best of 5 must survive a run that scores 1.
		PlayerPrefs.SetInt("Highscore", 5);
		Put("Coin", 1, 2);
		Frames(15);
		EndRun();
		Assert.Equal("5", GameController.Instance.highscoreText.text);
		Assert.Equal(5, PlayerPrefs.GetInt("Highscore", 0));
	}
}
