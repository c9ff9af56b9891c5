// The engine's part of starting the game, in place of Unity: builds the scene in code as the
// engine would load it, feeds in the keys and touches, and runs the frames in real time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using VacuumShaders.CurvedWorld;
using Object = UnityEngine.Object;

public static class Level
{
	/// <summary>
	/// Obstacles go on this layer, and the chaser's obstacleMask and the coins' mask are both built
	/// from it (1 &lt;&lt; 8 = 256), so those masks match obstacle colliders only.
	/// </summary>
	const int obstacleLayer = 8;
	/// <summary>
	/// Swipe touches waiting to reach Input. Frame moves at most one of them across per frame, so a
	/// three-touch swipe is spread over three frames.
	/// </summary>
	static readonly Queue<Touch> touches = new Queue<Touch>();

	public static void Build()
	{
		// Without this, touches queued before a rebuild, as between tests, would be fed into the
		// new scene.
		touches.Clear();
		Transform[] tracks = new Transform[3];
		for(int i = 0; i < tracks.Length; i++)
		{
			tracks[i] = new GameObject("Lane " + i).transform;
			// The three lanes sit at x = -3, 0 and 3 for i = 0, 1 and 2.
			tracks[i].position = new Vector3(3 * i - 3, 0, 0);
		}

		// The runner starts in the middle lane at z 0, and the chaser starts six units behind it
		// at z -6.
		GameObject runner = Runner("Runner", 0);
		runner.tag = "Player";
		Player player = runner.AddComponent<Player>();
		player.tracks = tracks;
		player.startSpeed = 10; player.maxSpeed = 20; player.speedDelta = 0.2f; player.turnSpeed = 15;
		player.jumpForce = 14; player.slidingHeight = 1; player.slidingTime = 0.8f;

		AIPlayer chaser = Runner("Chaser", -6).AddComponent<AIPlayer>();
		chaser.tracks = tracks;
		chaser.startSpeed = 9.5f; chaser.maxSpeed = 19; chaser.speedDelta = 0.19f; chaser.turnSpeed = 15;
		chaser.AIDeltaTime = 0.5f; chaser.AIFwdRaycastDistance = 10; chaser.obstacleMask = 1 << obstacleLayer;
		chaser.minDistanceToPlayer = 6; chaser.distanceToTake = 1.5f; chaser.distanceToRespawn = 30;

		GameObject view = new GameObject("Camera");
		view.transform.position = new Vector3(0, 6, -15);
		view.AddComponent<Camera>();
		view.AddComponent<PlayerCamera>().target = runner.transform;

		// The true argument keeps the tile as a prefab outside the scene. Only the Instantiate
		// call at the end of Build puts a road tile in.
		GameObject tile = new GameObject("Tile", true);
		Tile road = tile.AddComponent<Tile>();
		road.distance = 60; road.offset = new Vector3(0, 0, 50);
		GameObject coin = new GameObject("Coin", true);
		Collider pickup = coin.AddComponent<Collider>();
		pickup.isTrigger = true; pickup.center = new Vector3(0, 0.5f, 0);
		Coin coinScript = coin.AddComponent<Coin>();
		coinScript.particles = new GameObject("Sparkle", true);
		coinScript.pickSound = new AudioClip { name = "coin" };

		GameObject game = new GameObject("Game");
		GameController controller = game.AddComponent<GameController>();
		// The three Text components are separate instances on one object, so each of the
		// controller's texts holds its own string.
		controller.scoreText = game.AddComponent<Text>();
		controller.endScoreText = game.AddComponent<Text>();
		controller.highscoreText = game.AddComponent<Text>();
		controller.scoreText.text = "0";
		game.AddComponent<GameMenu>();
		game.AddComponent<AudioSource>();
		game.AddComponent<SoundPlayer>();
		game.AddComponent<Gesture>();
		CWTurn turn = game.AddComponent<CWTurn>();
		turn.values = new float[] { -2, 0, 2 }; turn.speed = 0.5f; turn.delay = 3;
		turn.controller = game.AddComponent<CurvedWorld_GlobalController>();
		game.AddComponent<TileManager>().prefabs = new[] { tile };
		Generator generator = game.AddComponent<Generator>();
		generator.tracks = tracks;
		// The boxes span y 0 to 1 for Barrier, 1.25 to 2.25 for Bar and 0 to 3 for Wall. Each box
		// is 2 wide, inside the 3-unit lane spacing.
		generator.prefabs = new[] { Obstacle("Barrier", "Border", 0.5f, 1), Obstacle("Bar", "Border", 1.75f, 1), Obstacle("Wall", "HardBorder", 1.5f, 3) };
		generator.spawnDistance = 60; generator.distanceDelta = 25;
		CoinsGenerator coins = game.AddComponent<CoinsGenerator>();
		coins.tracks = tracks; coins.coinPrefab = coin; coins.minCoins = 3; coins.maxCoins = 6;
		coins.spawnDistance = 60; coins.distanceDelta = 5; coins.mask = 1 << obstacleLayer;

		// Instantiate copies the prefab's Tile with its public distance and offset fields into the
		// scene at the origin.
		Object.Instantiate(tile, Vector3.zero, Quaternion.identity);
	}

	static GameObject Runner(string name, float z)
	{
		GameObject runner = new GameObject(name);
		// At y 1, a controller of the stub's default height 2 has its bottom on the ground plane y
		// = 0.
		runner.transform.position = new Vector3(0, 1, z);
		runner.AddComponent<CharacterController>();
		runner.AddComponent<Animator>();
		return runner;
	}

	// The low Barrier is jumped, the high Bar slid under, and the Wall ends the run.
	static GameObject Obstacle(string name, string tag, float y, float height)
	{
		// The obstacle is built as a prefab, so the generator and the tests place only copies of
		// it.
		GameObject obstacle = new GameObject(name, true) { tag = tag, layer = obstacleLayer };
		Collider box = obstacle.AddComponent<Collider>();
		box.center = new Vector3(0, y, 0); box.size = new Vector3(2, height, 1);
		obstacle.AddComponent<Border>();
		return obstacle;
	}

	/// <summary>
	/// A, D, W and S are keys; I, K, J and L swipe up, down, left and right on the touch screen.
	/// </summary>
	public static void Press(char key)
	{
		// Upper and lower case act the same, and any other character is ignored.
		switch(char.ToUpper(key))
		{
			case 'A': Input.keysDown.Add(KeyCode.A); break;
			case 'D': Input.keysDown.Add(KeyCode.D); break;
			case 'W': Input.keysDown.Add(KeyCode.W); break;
			case 'S': Input.keysDown.Add(KeyCode.S); break;
			case 'I': Swipe(0, 60); break;
			case 'K': Swipe(0, -60); break;
			case 'J': Swipe(-60, 0); break;
			case 'L': Swipe(60, 0); break;
		}
	}

	/// <summary>
	/// A touch that begins still, moves by (x, y) on each of the next two frames, then lifts.
	/// </summary>
	public static void Swipe(float x, float y)
	{
		// For Swipe(60, 0), the positions are (400,300), (460,300) and (520,300), and the deltas
		// are (0,0), (60,0) and (60,0).
		for(int i = 0; i < 3; i++)
			touches.Enqueue(new Touch { position = new Vector2(400 + i * x, 300 + i * y), deltaPosition = new Vector2(i == 0 ? 0 : x, i == 0 ? 0 : y) });
	}

	public static void Frame()
	{
		// Engine.Frame clears Input.touches after the frame, so each queued touch is seen on
		// exactly one frame.
		if(touches.Count > 0)
			Input.touches.Add(touches.Dequeue());
		Engine.Frame();
	}
}

static class Program
{
	static void Main()
	{
		Level.Build();
		ConcurrentQueue<char> keys = new ConcurrentQueue<char>();
		Thread reader = new Thread(() =>
		{
			// A piped input ends the loop when Read returns -1 at its end. ReadKey never gives a
			// negative value, so an interactive reader runs until the process exits.
			for(int key; (key = Console.IsInputRedirected ? Console.In.Read() : Console.ReadKey(true).KeyChar) >= 0; )
				keys.Enqueue((char)key);
		});
		// As a background thread, the reader does not keep the process alive after Main returns.
		reader.IsBackground = true;
		reader.Start();

		Stopwatch clock = Stopwatch.StartNew();
		for(int frame = 1; ; frame++)
		{
			char key;
			// At most one key is taken per frame, and the rest wait in the queue for later frames.
			if(keys.TryDequeue(out key))
			{
				if(char.ToUpper(key) == 'Q')
					return;
				Level.Press(key);
			}
			Level.Frame();
			GameController game = GameController.Instance;
			// The host stops once GameMenu has opened the end page.
			if(GameMenu.Instance.state == Page.End)
			{
				Console.WriteLine("Game over: score {0}, best {1}", game.endScoreText.text, game.highscoreText.text);
				return;
			}
			// At 20 ms a frame, every 25 frames is a status line each half second.
			if(frame % 25 == 0)
				Status();
			// The loop sleeps until frame × 20 ms after the start rather than a fixed 20 ms. A
			// slow frame gets no sleep, and later frames catch up, keeping 50 frames a second to
			// match the 0.02 s Time.deltaTime.
			Thread.Sleep(Math.Max(0, frame * 20 - (int)clock.ElapsedMilliseconds));
		}
	}

	/// <summary>
	/// Lane, z, height, score, the chaser's distance, the bend, and each lane's nearest obstacle ahead.
	/// </summary>
	static void Status()
	{
		Player player = Object.FindObjectOfType<Player>();
		Vector3 at = player.transform.position;
		string line = string.Format("lane {0}  z {1:0.0}  y {2:0.00}  score {3}  chaser {4:0.0}  bend {5:0.00}  ahead:", player.TrackID, at.z, at.y,
			GameController.Instance.scoreText.text, Vector3.Distance(at, Object.FindObjectOfType<AIPlayer>().transform.position),
			Object.FindObjectOfType<CurvedWorld_GlobalController>()._V_CW_Y_Bend_Size_GLOBAL);
		foreach(Transform track in player.tracks)
		{
			// Borders are matched to a lane by exact x, and only those ahead of the runner count.
			// A Border whose collider has been disabled is left out.
			Transform next = Object.FindObjectsOfType<Border>().Select(b => b.transform)
				.Where(b => b.GetComponent<Collider>().enabled && b.position.x == track.position.x && b.position.z > at.z)
				.OrderBy(b => b.position.z).FirstOrDefault();
			// A lane with nothing ahead prints "-". Otherwise the clone suffix is dropped and the
			// gap is rounded to whole units.
			line += next == null ? "  -" : string.Format("  {0} {1:0}", next.gameObject.name.Replace("(Clone)", ""), next.position.z - at.z);
		}
		Console.WriteLine(line);
	}
}
