/*
 * Drives a first-person body: Update refreshes grounding, speed, sprint intent and stamina,
 * MovePlayer builds the wanted velocity into newMove, and FixedUpdate writes it onto the rigidbody
 * only while the player's input state is free. LateUpdate places a detached camera at the body
 * plus an eye height that depends on crouching, applies look, lean, kick and held-object
 * placement, then turns the body to the camera's yaw. Jump and CrouchCo share _movState: during a
 * jump Grounding casts nothing, and Crouch acts only in the walking state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
	public static PlayerMovement Instance;

	[Header("Components")]
	public Rigidbody move;

	public CapsuleCollider myCol;
	public Actions actions;
	public Player Core;

	[Header("Values")]
	public bool sprinting;

	public movementState _movState;
	public bool crouching;
	private RaycastHit _groundHit;
	private Ray _groundRay;
	public LayerMask _groundRayMask;
	public Transform[] surfaceRays;

	[Header("Grounding")]
	public float groundDist = 1.1f;

	public bool grounded = true;
	public float stamina = 200f;
	public float maxStamina = 200f;
	public float StaminaRegen = 10f;
	public float StaminaDrain = 15f;

	[Header("Basic Movement")]
	public float moveSpeed = 5.5f;

	public float baseSpeed = 5.5f;
	public float AirSpeed = 3f;
	private float slowSpeedMult = 3f;
	private float sprintSpeed = 9.5f;
	public float gravity = 20f;
	public float MaxVelocity = 25f;
	private float heightTarget = 1.4f;

	[Header("Sprinting")]
	public bool sprintingIntent;

	private float staminaRechargeDelay;

	public float AirControlAmt = 1f;
	public float jumpDur = 0.35f;
	public float jumpVelocity = 7f;
	private float jumpCurrent;

	public Vector3 newMove;
	public Vector3 dir;
	private float velocityMag;
	public float PercentOfTerminal;

	[Header("Air Control")]
	public Vector3 AirMove;

	public Vector3 FinalGravity;
	private float timeSinceGrounded;
	public ZObject FallingSound;
	public ZHandle FallingFX;

	[Header("Jump Info")]
	public AnimationCurve jumpCurve;

	private Vector3 surfaceNormal = Vector3.up;

	[Header("Sound Effects")]
	public ZObject FootstepSFX;

	public ZObject HardLandingSFX;
	public float FootStepSpacing = 0.4f;
	private float footstepTimer;
	public Transform[] feetPos;
	public int side;
	private float BaseFootSpacing;

	[Header("Camera")]
	public Transform cam;

	private float eyeHeight = 1.4f;
	public bool RotatingObject;
	public Transform RotationProxy;
	public Vector3 camGoalRotation;
	private float sens = 5f;

	[HideInInspector]
	public Vector3 newLook;

	public Vector3 ObjectLook;
	private Transform FollowObj;
	public float currentHeight;
	public Vector3 CamDir;

	public Vector3 KickIntensity = new Vector3(1f, 0f, 0f);

	[Header("Weapon Kick")]
	public float currentIntensity;
	public float throwDist;
	public bool moveHeld;

	private float RollSpeed = 10f;

	private float TiltAmt = 15f;

	[Header("Head Tilt")]
	public Vector3 RollOffset;
	public Vector3 _Roll;
	public float RollDir;
	public LayerMask HeadMask;
	public float pushAmt = 1f;
	public int headBlocked;
	private Ray headRay;

	public enum movementState
	{
		walking = 0,
		switching = 1,
		jump = 2
	}

	private void Awake()
	{
		Instance = this;
		_groundRay.direction = -Vector3.up;
		BaseFootSpacing = FootStepSpacing;
		FallingFX = ZObjectMethods.Play(FallingSound, this.transform, 0f, 1f);
		FollowObj = this.transform;
		// Unparented so that LateUpdate alone sets the camera's position and rotation, without
		// inheriting the body's yaw.
		cam.parent = null;
		newLook = FollowObj.rotation.eulerAngles;
		currentHeight = eyeHeight;
	}

	private void CheckSpeed()
	{
		moveSpeed = baseSpeed;
		// Crouching wins over sprinting, and slowSpeedMult is used directly as the crouch speed.
		if (crouching)
		{
			moveSpeed = slowSpeedMult;
		}
		else if (sprintingIntent)
		{
			moveSpeed = sprintSpeed;
		}
		// Spacing scales inversely with speed: sprint 9.5 gives 0.4 / (9.5 / 5.5) ≈ 0.23 s between
		// steps, and crouch 3 gives about 0.73 s.
		FootStepSpacing = BaseFootSpacing / (moveSpeed / baseSpeed);
	}

	private void Update()
	{
		// V cycles the vSync count through 0, 1, 2 and back to 0.
		if (Input.GetKeyDown(KeyCode.V))
		{
			QualitySettings.vSyncCount++;
			if (QualitySettings.vSyncCount == 3)
			{
				QualitySettings.vSyncCount = 0;
			}
		}
		Grounding();
		CheckSpeed();
		// Normal resets this timer whenever any ground ray hits, so grounded drops only after 0.1
		// s with no hit; during a jump no rays are cast and the timer keeps growing.
		timeSinceGrounded += Time.deltaTime;
		if (timeSinceGrounded > 0.1f)
		{
			grounded = false;
			surfaceNormal = Vector3.up;
		}
		else if (_movState != movementState.jump)
		{
			grounded = true;
		}
		if (stamina <= 0f)
		{
			Sprint(on: false);
		}
		// Stamina changes only on the ground: sprinting drains 15 per second, so a full 200 lasts
		// about 13 s, and regeneration at 10 per second starts only after more than 2 s grounded
		// without sprinting.
		if (grounded)
		{
			if (sprintingIntent)
			{
				staminaRechargeDelay = 0f;
				StaminaShift(-1);
			}
			else if (stamina < maxStamina && staminaRechargeDelay > 2f)
			{
				StaminaShift(1);
			}
			if (!sprintingIntent)
			{
				staminaRechargeDelay += Time.deltaTime;
			}
		}
		// Squares the clamped fraction of MaxVelocity, so the sign is lost: falling at 12.5 with
		// MaxVelocity 25 gives 0.5², i.e. 0.25.
		float terminalFraction = move.velocity.y / MaxVelocity;
		PercentOfTerminal = Mathf.Pow(Mathf.Clamp(terminalFraction, -1f, 1f), 2f);
	}

	private void StaminaShift(int direction)
	{
		// A direction of -1 drains at StaminaDrain; any other value uses StaminaRegen multiplied
		// by that direction, and the result stays within 0..maxStamina.
		float rate = 0f;
		if (direction == -1)
		{
			rate = StaminaDrain;
		}
		else
		{
			rate = StaminaRegen;
		}
		stamina += Time.deltaTime * rate * direction;
		stamina = Mathf.Clamp(stamina, 0f, maxStamina);
	}

	public void MovePlayer()
	{
		// Sprint intent needs sprint held, no crouch, and at least 0.01 of combined horizontal
		// input.
		if (crouching || (sprinting && Mathf.Abs(dir.x) + Mathf.Abs(dir.z) < 0.01f))
		{
			sprintingIntent = false;
		}
		else
		{
			sprintingIntent = sprinting;
		}
		Vector3 normalized = dir.normalized;
		// Clamping the normalized input caps strafing at 0.9 and backward at 0.7 of full speed
		// while forward keeps 1; the result is then turned into world space by the body's
		// rotation.
		Vector3 worldDir = this.transform.TransformDirection(new Vector3(Mathf.Clamp(normalized.x, -0.9f, 0.9f), 0f, Mathf.Clamp(normalized.z, -0.7f, 1f)));
		Vector3 jumpMove = Vector3.zero;
		if (grounded)
		{
			// On the ground the flat direction is projected onto the averaged surface normal so
			// motion follows slopes, and a small downward push along the surface keeps contact.
			newMove = Vector3.ProjectOnPlane(new Vector3(worldDir.x, 0f, worldDir.z), surfaceNormal) * moveSpeed;
			FinalGravity = Vector3.ProjectOnPlane(new Vector3(0f, -0.05f, 0f), surfaceNormal);
		}
		else
		{
			// In the air newMove is not rebuilt, so horizontal speed carries over and each call
			// adds another gravity step, raising fall speed until the MaxVelocity clamp.
			FinalGravity = -Vector3.up * gravity * Time.deltaTime;
		}
		if (_movState == movementState.jump)
		{
			// Lift follows jumpCurve at the jump's progress, scaled by jumpVelocity and frame
			// time.
			jumpMove.y = jumpCurve.Evaluate(jumpCurrent) * jumpVelocity * Time.deltaTime;
		}
		newMove = Vector3.ClampMagnitude(newMove + FinalGravity + jumpMove, MaxVelocity);
		Footsteps();
	}

	private void Footsteps(bool overloadLanding = false)
	{
		if (!grounded)
		{
			return;
		}
		// A landing plays one sound at each foot, so feetPos needs at least two entries, and it
		// restarts the step timer.
		if (overloadLanding)
		{
			ZObjectMethods.Play(FootstepSFX, feetPos[0].position);
			ZObjectMethods.Play(FootstepSFX, feetPos[1].position);
			footstepTimer = 0f;
		}
		else
		{
			// The timer advances only while the speed measured in FixedUpdate exceeds 1; side
			// alternates between 0 and 1 on each step.
			if (velocityMag > 1f)
			{
				footstepTimer += Time.deltaTime;
			}
			if (footstepTimer > FootStepSpacing)
			{
				footstepTimer = 0f;
				ZObjectMethods.Play(FootstepSFX, this.transform.position);
				side++;
				if (side == 2)
				{
					side = 0;
				}
			}
		}
	}

	public void Sprint(bool on)
	{
		// Sprinting is refused while crouched or airborne; the spacing set here is recomputed by
		// CheckSpeed on the next Update.
		if (!crouching && grounded)
		{
			if (on && stamina > 1f)
			{
				FootStepSpacing = 0.2f;
			}
			else
			{
				FootStepSpacing = 0.4f;
			}
			sprinting = on;
		}
		else
		{
			sprinting = false;
		}
	}

	public IEnumerator Jump()
	{
		// Only one jump runs at a time, and only from the ground; a crouched player is stood up
		// first if no crouch switch is in progress.
		if (grounded && _movState != movementState.jump)
		{
			Crouch(forceStand: true);
			jumpCurrent = 0f;
			_movState = movementState.jump;
			grounded = false;
			float elapsed = 0f;
			AirMove = Vector3.zero;
			// jumpCurrent rises from 0 to 1 over jumpDur seconds; afterwards walking is restored
			// so Grounding resumes.
			while (elapsed < jumpDur)
			{
				elapsed += Time.deltaTime;
				jumpCurrent = elapsed / jumpDur;
				jumpCurrent = Mathf.Clamp(jumpCurrent, 0f, 1f);
				yield return null;
			}
			_movState = movementState.walking;
		}
	}

	private void FixedUpdate()
	{
		if (Core.playerState == Player.inputState.free)
		{
			move.velocity = newMove;
		}
		else
		{
			move.velocity = Vector3.zero;
		}
		velocityMag = move.velocity.magnitude;
	}

	private void LateUpdate()
	{
		if (Core.playerState != Player.inputState.free)
		{
			return;
		}
		if (!RotatingObject)
		{
			// Pitch stays within ±89 degrees so the view cannot flip over; the remainder keeps yaw
			// within ±360.
			newLook.x += CamDir.x * sens;
			newLook.x = Mathf.Clamp(newLook.x, -89f, 89f);
			newLook.y += CamDir.y * sens;
			newLook.y %= 360f;
		}
		else
		{
			// While an object is being rotated, look input turns RotationProxy about the camera's
			// up and right axes and the camera keeps its rotation.
			RotationProxy.RotateAround(Vector3.zero, cam.up, CamDir.y * sens);
			RotationProxy.RotateAround(Vector3.zero, cam.right, CamDir.x * sens);
		}
		RollProccesing();
		currentHeight = Mathf.Lerp(currentHeight, crouching ? (eyeHeight / 2f) : eyeHeight, Time.deltaTime * 3f);
		cam.position = new Vector3(FollowObj.position.x, FollowObj.position.y + currentHeight, FollowObj.position.z);
		cam.position += RollOffset;
		// Kick adds pitch in proportion to currentIntensity, which decays by 1 per second within
		// 0..1.5, so at most six 0.25 kicks stack.
		camGoalRotation = newLook + KickIntensity * currentIntensity + _Roll;
		cam.rotation = Quaternion.Euler(RotatingObject ? cam.eulerAngles : camGoalRotation);
		currentIntensity -= Time.deltaTime;
		currentIntensity = Mathf.Clamp(currentIntensity, 0f, 1.5f);
		if (moveHeld)
		{
			// A held object sits 0.4 below the camera and half the throw distance ahead, copying
			// the proxy's rotation.
			Vector3 position = cam.position - cam.up * 0.4f;
			position += cam.TransformDirection(Vector3.forward) * throwDist * 0.5f;
			actions.currentMove.transform.position = position;
			actions.currentMove.transform.rotation = actions.Proxy.rotation;
		}
		this.transform.rotation = Quaternion.Euler(0f, cam.eulerAngles.y, 0f);
	}

	public void Crouch(bool forceStand = false)
	{
		// forceStand only acts on a crouched player, and any toggle needs the walking state, which
		// CrouchCo restores at a target height.
		if ((forceStand && !crouching) || _movState != movementState.walking)
		{
			return;
		}
		_movState = movementState.switching;
		crouching = !crouching;
		heightTarget = (crouching ? 0.8f : 1.8f);
		StartCoroutine(CrouchCo());
	}

	private IEnumerator CrouchCo()
	{
		float elapsed = 0f;
		while (elapsed < 1f)
		{
			elapsed += Time.deltaTime * 3f;
			myCol.height = Mathf.Lerp(myCol.height, heightTarget, elapsed);
			// Keeping the center at half the height holds the collider's bottom at the object's
			// origin.
			myCol.center = new Vector3(0f, myCol.height / 2f, 0f);
			if (myCol.height >= 1.8f || myCol.height <= 0.8f)
			{
				_movState = movementState.walking;
				if (myCol.height <= 0.8f)
				{
					crouching = true;
				}
			}
			else
			{
				yield return null;
			}
		}
	}

	private void Grounding()
	{
		if (_movState != movementState.jump)
		{
			// Rays start 1 above each surfaceRays point (0.5 when crouched) and reach groundDist
			// (halved when crouched); the normals of all hits are averaged, with straight up when
			// none hit.
			float dist = crouching ? (groundDist / 2f) : groundDist;
			Vector3 rayLift = Vector3.up * (crouching ? 0.5f : 1f);
			int hits = 0;
			Vector3 normalSum = Vector3.zero;
			foreach (Transform surfaceRay in surfaceRays)
			{
				if (Normal(surfaceRay.position + rayLift, dist))
				{
					hits++;
					normalSum += _groundHit.normal;
				}
			}
			if (hits != 0)
			{
				surfaceNormal = normalSum / hits;
			}
			else
			{
				surfaceNormal = Vector3.up;
			}
		}
	}

	/// <summary>
	/// Casts the shared downward ray; a hit fills _groundHit and resets the grounded timer as a
	/// side effect.
	/// </summary>
	private bool Normal(Vector3 origin, float dist)
	{
		_groundRay.origin = origin;
		if (Physics.Raycast(_groundRay, out _groundHit, dist, _groundRayMask))
		{
			timeSinceGrounded = 0f;
			return true;
		}
		return false;
	}

	private void RollProccesing()
	{
		// Casts left and right at head height up to 1.2; with RollDir 1 and a wall on either side,
		// headBlocked is 1 - clamp(1·1) = 0, so offset and tilt ease back to zero.
		headRay.origin = new Vector3(FollowObj.position.x, cam.position.y, FollowObj.position.z);
		headRay.direction = FollowObj.TransformDirection(Vector3.right);
		bool blockedRight = Physics.Raycast(headRay, 1.2f, HeadMask);
		headRay.direction = FollowObj.TransformDirection(-Vector3.right);
		bool blockedLeft = Physics.Raycast(headRay, 1.2f, HeadMask);
		headBlocked = (blockedRight ? 1 : 0) + (blockedLeft ? 1 : 0);
		headBlocked = 1 - Mathf.Clamp(headBlocked * Mathf.Abs((int)RollDir), 0, 1);
		// Leaning shifts the camera sideways by pushAmt against RollDir and up 0.3, and tilts it
		// 15 degrees per unit of RollDir.
		Vector3 offsetGoal = FollowObj.TransformDirection(new Vector3(-RollDir * pushAmt * headBlocked, 0.3f * headBlocked, 0f));
		RollOffset = Vector3.Lerp(RollOffset, offsetGoal, Time.deltaTime * RollSpeed);
		Vector3 rollGoal = new Vector3(0f, 0f, RollDir * TiltAmt * headBlocked);
		_Roll = Vector3.Lerp(_Roll, rollGoal, Time.deltaTime * RollSpeed);
	}

	public void Roll(float dir)
	{
		// The input sign is inverted before use.
		RollDir = -dir;
	}

	public void Kick()
	{
		currentIntensity += 0.25f;
	}

	public void HoldingNewObject(Vector3 startingRot)
	{
		RotationProxy.rotation = Quaternion.Euler(startingRot);
	}
}
