/*
 * Controls the player runner on fixed lanes, with keyboard input in `PCInput` and swipe input
 * through `OnSwipe`. Both input paths only set flags and the lane index. `FixedUpdate`'s `Move`
 * turns those into motion, steering, jumping and the slide timer, then clears the one-step flags.
 * `Update` forwards the flags to the `Animator` and shrinks the collider while sliding. Collisions
 * slow the player and knock `Border` objects away, or end the game on `HardBorder`.
 */
using UnityEngine;

public class Player : MonoBehaviour 
{
    public int TrackID { get { return trackID; } }

	private const float gravity = 9.8f;
	
	private float moveSpeed;
    public float startSpeed;
	public float maxSpeed;
	public float speedDelta;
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
	private bool sliding;
	private bool slideR;
	private bool slideL;
	
	private Transform tform;
	private Animator anim;
	private CharacterController chara;
	private Vector3 moveDirection;
	
	void Awake ()
	{
		tform = transform;
		anim = GetComponent<Animator> ();
		chara = GetComponent<CharacterController> ();
	}
	
	void Start () 
	{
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
		// Lowers the center by half the height loss, so the collider's bottom stays put. For
		// example, height 2 with a sliding height of 1 lowers the center by 0.5.
		slideCenter = startCenter - Vector3.up * (startHeight - slidingHeight) * 0.5f;
	}
	
	void Update () 
	{
		if(GameMenu.Instance.state != Page.None)
			return;
		//Input //
		if(!GameController.Instance.end)
			PCInput();
        ControlAnimator();
		ResizePlayerCollider();
	}
	
	void FixedUpdate()
	{
		Move();
	}
	
	void Move()
	{
		
		if(chara.isGrounded) //CHECK IF GROUNDED
		{
			// Speed and jump are applied only on grounded steps. A jump flagged while airborne is
			// cleared below without effect.
			moveDirection = tform.forward * moveSpeed;   //Set forward speed.
			
			if(jump)
				moveDirection.y = jumpForce; 
			
			//Turn to track//
			Vector3 turnTo = tform.position;
			turnTo.x = tracks[trackID].position.x;
			tform.position = Vector3.MoveTowards(tform.position, turnTo, turnSpeed * Time.deltaTime);
		}
		// `moveDirection` keeps its horizontal part in the air, while y drops by 49 units per
		// second each second.
		moveDirection.y -= 49 * Time.deltaTime; //Gravity
		chara.Move(moveDirection * Time.deltaTime); //Move
		
		//Reset bool's
		jump = false;
		// The lane-change animation flags last only until the next physics step.
		slideL = false;
		slideR = false;
		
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
	
	void PCInput()
	{
		// Lane index is clamped to the range from 0 to `tracks.Length - 1`, so a press at an edge
		// lane is ignored.
		if(Input.GetKeyDown(KeyCode.A) && trackID > 0)
		{
			trackID--;
			slideL = true;
		}
		if(Input.GetKeyDown(KeyCode.D) && trackID < tracks.Length - 1)
		{
			trackID++;
			slideR = true;
		}
		
		// A new jump or slide is accepted only while neither is pending or running. `sliding`
		// stays true for `slidingTime` seconds.
		if(!jump && !sliding) //Cant jump or slide if character jumping or sliding
		{
			if(Input.GetKeyDown(KeyCode.W))
				jump = true;
			if(Input.GetKeyDown(KeyCode.S))
				sliding = true;
		}
	}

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
		anim.SetBool("slideR", slideR);
		anim.SetBool("slideL", slideL);
		anim.SetBool("grounded", chara.isGrounded);
	}

	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		if(hit.gameObject.CompareTag("Border"))
		{
			// Each border hit cuts the current speed by 10%, so 20 becomes 18. The speed then
			// ramps back up in `Move`.
			moveSpeed -= moveSpeed * 0.1f;
			// Disabling the collider stops repeat hits on the same object before it is thrown
			// aside by physics.
			hit.collider.enabled = false;
			hit.collider.gameObject.AddComponent<Rigidbody>();
			// With integer arguments, x ranges from -10 to 9. The impulse always lifts the object
			// by 10 and pushes it 50 along world z.
			Vector3 randomForce = new Vector3(Random.Range(-10,10), 10, 50);
			hit.collider.gameObject.GetComponent<Rigidbody>().AddForce(randomForce, ForceMode.Impulse);
			hit.collider.gameObject.GetComponent<Rigidbody>().AddTorque(UnityEngine.Random.rotation.eulerAngles);
		}
		if(hit.gameObject.CompareTag("HardBorder"))
		{
			GameController.Instance.End ();
		}
	}

	void OnEnable()
	{
		// `Swipe` is static, so the handler is removed in `OnDisable` to keep a disabled or
		// destroyed player from receiving swipes.
		Gesture.Swipe+=OnSwipe;
	}

	void OnDisable()
	{
		Gesture.Swipe-=OnSwipe;
	}

	void OnSwipe(Gesture.SwipeDirection type)
	{
		// Swipes are ignored after the game ends or while a menu page is open, matching the
		// keyboard path in `Update`.
		if(GameController.Instance.end || GameMenu.Instance.state != Page.None)
			return;
		switch(type)
		{
			case Gesture.SwipeDirection.Down:
			if(!jump && !sliding) //Cant jump or slide if character jumping or sliding
				sliding = true;
			break;
			case Gesture.SwipeDirection.Up:
			if(!jump && !sliding) //Cant jump or slide if character jumping or sliding
				jump = true;
			break;
			case Gesture.SwipeDirection.Left:
			if(trackID > 0)
				{
			slideL = true;
				trackID--;
				}
			break;
			case Gesture.SwipeDirection.Right:
			if(trackID < tracks.Length - 1)
				{
			slideR = true;
				trackID++;
				}
			break;
		}
	}

}
