/*
 * Drives a computer-controlled chaser that runs down the same lanes as the `Player` and ends the
 * game once it gets close enough. `Update` reads the game state, runs `AIInput` to pick a lane,
 * then pushes flags to the `Animator` and resizes the collider. `FixedUpdate` runs `Move`, which
 * applies speed, lane steering and gravity through the `CharacterController`, then clears the
 * per-step flags. When the player is far away, `Move` runs the chaser faster or teleports it back
 * behind the player. Lane choice copies the player's lane unless a forward capsule cast finds an
 * obstacle.
 */
using UnityEngine;

public class AIPlayer : MonoBehaviour
{
	private const float gravity = 9.8f;
	
	private float moveSpeed;
	public float startSpeed;
	public float maxSpeed;
	public float speedDelta;
	public float accSpeed;
	public float turnSpeed;
	public float jumpForce;
	public float slidingHeight;
	public float slidingTime;
	private float slidingTimer;
	private float startHeight;
	private Vector3 startCenter;
	private Vector3 slideCenter;
	
	public Transform[] tracks; //0,1,2
	private int trackID = 1; //Default center track
	
	private bool jump;
	private bool slide;
	private bool sliding;
	
	private Transform tform;
	private Animator anim;
	private CharacterController chara;
	private Vector3 moveDirection;

	public float AIDeltaTime;
	private float AITimer;
	public Transform AIRaycastPoint;
	public float AIFwdRaycastDistance;
	public float AIWideRaycastDistance;
	public float minDistanceToPlayer;
	public float distanceToTake;
	public float distanceToRespawn;

	private Player player;
	public LayerMask obstacleMask;
	
	void Awake ()
	{
		tform = transform;
		anim = GetComponent<Animator> ();
		chara = GetComponent<CharacterController> ();
	}
	
	void Start () 
	{
		player = FindObjectOfType<Player>();
		// Integer division picks the middle lane: 3 tracks give index 1, and 4 tracks give index
		// 2.
		trackID = tracks.Length / 2;        //set to center track
		
		moveSpeed = startSpeed;
		if(maxSpeed < startSpeed)
		{
			maxSpeed = startSpeed;
			Debug.LogError("Max speed must be a greater then movespeed.");
		}
		
		//Save original y size and center //
		startHeight = chara.height;
		startCenter = chara.center;
	}

	void Update () 
	{
		if(GameMenu.Instance.state != Page.None)
			return;
		//Input //
		if(!GameController.Instance.end)
			AIInput();
		//Input End //
		ControlAnimator();
		ResizePlayerCollider();
	}
	
	void FixedUpdate()
	{
		Move();
	}

	void Move()
	{
		float dist = Vector3.Distance(transform.position, player.transform.position);
		// `GameController.End` returns early once the game has ended, so calling it on every step
		// inside this range has effect only once.
		if(dist < distanceToTake)
		{
			anim.SetBool("hug", true);
			GameController.Instance.End();
		}
		if(dist > distanceToRespawn)
		{
			//Respawn
			transform.position = player.transform.position - player.transform.forward * minDistanceToPlayer;
		}

		if(chara.isGrounded) //CHECK IF GROUNDED
		{
			// While the chaser is farther than `minDistanceToPlayer` from the player, it moves at
			// double `maxSpeed` to catch up. Inside that range it uses the ramping `moveSpeed`.
			if(dist > minDistanceToPlayer)
				moveDirection = tform.forward * maxSpeed * 2;   //Set back speed.
			else
				moveDirection = tform.forward * moveSpeed;   //Set forward speed.
			
			if(jump)
				moveDirection.y = jumpForce; 
			
			//Turn to track//
			Vector3 turnTo = tform.position;
			// Only x is steered toward the lane, at most `turnSpeed` units per second, so forward
			// motion is left to `chara.Move`.
			turnTo.x = tracks[trackID].position.x;
			tform.position = Vector3.MoveTowards(tform.position, turnTo, turnSpeed * Time.deltaTime);
		}
		// `moveDirection` is rebuilt only while grounded. In the air the last horizontal velocity
		// is kept, and y keeps dropping by 29.4 units per second each second.
		moveDirection.y -= gravity * 3f * Time.deltaTime; //Gravity
		chara.Move(moveDirection * Time.deltaTime); //Move
      
		//Reset bool's
		jump = false;
		slide = false;
   
		//Increase Speed
		if(moveSpeed < maxSpeed)
			moveSpeed += speedDelta * Time.deltaTime;
      
		//Sliding timer//
		if(sliding)
			if(slidingTimer < slidingTime)
				slidingTimer += Time.deltaTime;
			else
			{
				sliding = false;
				slidingTimer = 0;
			}
	}
	
	void AIInput()
	{
		AITimer += Time.deltaTime;


		// This point is the bottom of the controller's capsule and `p2` is its top, so the cast
		// covers the full body height.
		Vector3 sphereCenter = transform.position + chara.center + Vector3.up * -chara.height * 0.5F;
		Vector3 p2 = sphereCenter + Vector3.up * chara.height;
		Debug.DrawLine(sphereCenter, p2);
		
		RaycastHit[] hits = Physics.CapsuleCastAll(sphereCenter, p2, 0.1F, tform.forward, AIFwdRaycastDistance, obstacleMask.value);
		
		if( hits.Length > 0)
		{
			// Lane changes around obstacles are limited to one every `AIDeltaTime` seconds. The
			// timer keeps counting between them.
			if(AITimer >= AIDeltaTime)
			{
				AITimer = 0;
				trackID = ReliableTrack(tracks);
			}
		}
		else
		{
			// With a clear path ahead, the chaser mirrors the player's current lane.
			trackID = player.TrackID;
		}
	}
	
	/// <summary>
	/// Tests each lane in index order with a capsule shifted to that lane's x and twice the forward
	/// cast distance. The first lane with no hit is returned at once. Otherwise the lane whose hit
	/// object is farthest wins: hits at 5, 12 and 8 choose lane 1. If every distance is zero-free
	/// but never beats 0, or no lane wins, lane 0 is the fallback.
	/// </summary>
	int ReliableTrack(Transform[] tracks)
	{
		int bestTrack = 0;
		float bestDistance = 0;
		for(int i = 0; i < tracks.Length; i++)
		{
			Vector3 sphereCenter = transform.position + chara.center + Vector3.up * -chara.height * 0.5F;
			Vector3 p2 = sphereCenter + Vector3.up * chara.height;
			sphereCenter.x = tracks[i].position.x;
			p2.x = tracks[i].position.x;
			RaycastHit hit;
			if(Physics.CapsuleCast(sphereCenter, p2, chara.radius, tform.forward, out hit, AIFwdRaycastDistance * 2f, obstacleMask.value))
			{
				// Distance is measured to the hit object's transform position, not to the contact
				// point.
				float dist = Vector3.Distance(transform.position, hit.collider.transform.position);
				if(dist > 0)
				{
					if(dist > bestDistance)
					{
						bestDistance = dist;
						bestTrack = i;
					}
				}
				else
				{
					return i;
				}
			}
			else
			{
				return i; // If there is no obstacles
			}
		}
		return bestTrack;
	}

	/// <summary>
	/// A sliding flag selects the reduced height and the matching center. Otherwise the values
	/// saved in `Start` are restored.
	/// </summary>
	void ResizePlayerCollider()
	{
		//Dynamic resize
		chara.height = sliding ? slidingHeight : startHeight;
		chara.center = sliding ? slideCenter : startCenter;
	}
	
	void ControlAnimator()
	{
		anim.SetBool("jump", jump);
		anim.SetBool("slide", sliding);
		anim.SetBool("grounded", chara.isGrounded);
	}

	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		if(hit.gameObject.CompareTag("Border"))
		{
		}
	}

}
