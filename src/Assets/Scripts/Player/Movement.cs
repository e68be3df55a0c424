/*
 * Moves the player with a CharacterController, steered by a floating touch joystick on the left
 * half of the screen. Run, crouch, jump, aim and pause flags come from the ControlManager on the
 * object tagged Manager. Each frame it fades and places the joystick, picks speed and gravity from
 * the parachute state or the stance, sets the weapon animator's Walk and Run flags, builds a move
 * vector, keeps the position inside limit and moves. TouchControl then updates input for the next
 * frame and writes it to the ControlManager; pushing the stick mostly forward counts as running.
 */
using UnityEngine;

public class Movement : MonoBehaviour
{
	public float walkSpeed;
	public float crouchSpeed;
	public float runSpeed;
	public float jumpSpeed;
	public float gravity;
	public float parachuteSpeed;
	public float parachuteGravity;
	public Animator weaponsAnimator;
	public Vector2 limit;
	private float currentSpeed;
	private float currentGravity;
	private bool grounded;
	private bool showJoystick;
	/// <summary>
	/// Kept between frames so that gravity keeps adding to the vertical speed while airborne.
	/// </summary>
	private Vector3 moveDirection = Vector3.zero;
	private CharacterController controller;
	private Parachute parachute;
	private RectTransform joystick;
	private Vector2 input;
	/// <summary>
	/// -1 means no finger holds the joystick; only one finger is tracked at a time.
	/// </summary>
	private int fingerID = -1;
	private Vector2 initialPosition;
	private Vector2 currentPosition;
	GameManager manager;
	ControlManager control;
	
	void Start ()
	{
		control = GameObject.FindGameObjectWithTag("Manager").GetComponent<ControlManager>();
		manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();
		controller = GetComponent<CharacterController>();
		if (GetComponent<Parachute>())
		{
			parachute = GetComponent<Parachute>();
		}
		currentSpeed = walkSpeed;
		currentGravity = gravity;
		joystick = control.joystick;
	}
	
	void Update ()
	{
		#region Joystick
		if (showJoystick)
		{
			if (!control.paused)
			{
				joystick.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(joystick.GetComponent<CanvasGroup>().alpha, 1.0f, 6.0f * Time.deltaTime);
			}
			else
			{
				joystick.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(joystick.GetComponent<CanvasGroup>().alpha, 0.0f, 6.0f * Time.deltaTime);
			}
			// The base stays at the touch-down point and the knob follows the finger, limited to
			// half the base width: with a base 200 wide, the knob stays within 100 units of the
			// center.
			joystick.position = initialPosition;
			joystick.GetChild(0).position = currentPosition;
			Vector2 clampLocalPosition = joystick.transform.GetChild(0).GetComponent<RectTransform>().localPosition;
			clampLocalPosition = Vector2.ClampMagnitude(clampLocalPosition, joystick.sizeDelta.x / 2);
			joystick.GetChild(0).GetComponent<RectTransform>().localPosition = clampLocalPosition;
		}
		else
		{
			joystick.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(joystick.GetComponent<CanvasGroup>().alpha, 0.0f, 6.0f * Time.deltaTime);
			joystick.transform.GetChild(0).GetComponent<RectTransform>().localPosition = Vector2.zero;
		}
		#endregion
		
		#region Parachute
		// While a Parachute exists and has not landed, its speed and gravity replace the stance
		// values; objects with no Parachute always use the ground values.
		if (parachute != null && !parachute.landed)
		{
			currentSpeed = parachuteSpeed;
			currentGravity = parachuteGravity;
		}
		else
		{
			currentGravity = gravity;
			if (control.crouching && control.runPressed == false)
			{
				currentSpeed = crouchSpeed;
				// Controller height eases toward 1 while crouching and back toward 2 otherwise, at
				// a rate of 6 per second.
				controller.height = Mathf.Lerp(controller.height, 1, Time.deltaTime * 6);
			}
			else
			{
				controller.height = Mathf.Lerp(controller.height, 2, Time.deltaTime * 6);
				#region Walk
				if (control.runPressed && control.crouching == false)
				{
					currentSpeed = runSpeed;
				}
				else
				{
					currentSpeed = walkSpeed;
				}
				#endregion
			}
		}
		#endregion
		
		#region Animation
		if (weaponsAnimator != null && !control.paused)
		{
			if (control.runPressed && control.crouching == false)
			{
				weaponsAnimator.SetBool("Run", true);
				weaponsAnimator.SetBool("Walk", false);
			}
			else if (controller.velocity.magnitude > 0 && grounded && control.aiming == false)
			{
				weaponsAnimator.SetBool("Walk", true);
				weaponsAnimator.SetBool("Run", false);
			}
			else
			{
				weaponsAnimator.SetBool("Walk", false);
				weaponsAnimator.SetBool("Run", false);
			}
		}
		else if (weaponsAnimator != null)
		{
			weaponsAnimator.SetBool("Walk", false);
			weaponsAnimator.SetBool("Run", false);
		}
		#endregion
		
		#region Movement
		if (!control.paused)
		{
			if (grounded)
			{
				// The -1 vertical part pushes the controller down while grounded, scaled by
				// currentSpeed along with the horizontal input.
				moveDirection = new Vector3(input.x, -1.0f, input.y);
				moveDirection = transform.TransformDirection(moveDirection);
				moveDirection *= currentSpeed;
				if (control.jumpPressed)
				{
					moveDirection.y = jumpSpeed;
				}
			}
			else
			{
				// In the air, running steers straight along the facing direction whatever the
				// stick does; otherwise the stick steers. The vertical speed is kept in both
				// cases.
				if (control.runPressed)
				{
					moveDirection = new Vector3(transform.forward.x, moveDirection.y, transform.forward.z);
				}
				else
				{
					moveDirection = new Vector3(input.x, moveDirection.y, input.y);
					moveDirection = transform.TransformDirection(moveDirection);
				}
				moveDirection.x *= currentSpeed;
				moveDirection.z *= currentSpeed;
			}
		}
		else
		{
			// While paused, run and jump are cleared and horizontal motion stops, but gravity
			// still applies below.
			control.runPressed = false;
			control.jumpPressed = false;
			moveDirection = new Vector3(0f, moveDirection.y, 0f);
		}
		// Position is clamped to plus or minus limit.x on X and limit.y on Z before moving.
		Vector3 clampPosition = transform.position;
		clampPosition = new Vector3(Mathf.Clamp(clampPosition.x, -limit.x, limit.x), clampPosition.y, Mathf.Clamp(clampPosition.z, -limit.y, limit.y));
		transform.position = clampPosition;
		moveDirection.y -= currentGravity * Time.deltaTime;
		// Grounded comes from the collision flags of this move and is used on the next frame.
		grounded = (controller.Move(moveDirection * Time.deltaTime) & CollisionFlags.Below) != 0;
		#endregion
		
		#region Touch Controls
		TouchControl();
		#endregion
		
		control.input = input;
	}
	
	private void TouchControl ()
	{
		// Stick deflection above 0.5 forward counts as running. Because input is normalized, this
		// is any push within 60 degrees of straight ahead.
		if (input.y > 0.5f)
		{
			control.RunPress();
		}
		else
		{
			control.RunRelease();
		}
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			// Only a touch that begins on the left half of the screen can take the joystick.
			if (touch.phase == TouchPhase.Began && fingerID == -1)
			{
				if (touch.position.x < Screen.width / 2)
				{
					fingerID = touch.fingerId;
					initialPosition = touch.position;
					currentPosition = touch.position;
					showJoystick = true;
				}
			}
			else if (touch.phase == TouchPhase.Moved)
			{
				if (touch.position.x < Screen.width / 2)
				{
					if (fingerID == touch.fingerId)
					{
						currentPosition = touch.position;
						input = (currentPosition - initialPosition).normalized;
					}
				}
				else
				{
					// Dragging the joystick finger onto the right half releases the joystick and
					// sets input to zero.
					if (fingerID == touch.fingerId)
					{
						fingerID = -1;
						input = Vector2.zero;
						initialPosition = Vector3.zero;
						currentPosition = Vector3.zero;
						showJoystick = false;
					}
				}
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				if (touch.fingerId == fingerID)
				{
					fingerID = -1;
					input = Vector2.zero;
					initialPosition = Vector3.zero;
					currentPosition = Vector3.zero;
					showJoystick = false;
				}
			}
		}
	}
}
