/*
 * Moves the world around a fixed ship: toggles from the arrow keys or the Toggle methods set turn,
 * roll and travel, and FixedUpdate writes them onto WorldBody, slides each child of the world
 * backward and rotates the world by the negated angular velocity, then turns the skybox to match.
 * The Toggle methods also start and stop engine sounds through the handle fields, which the key
 * toggles in Update do not. Paused freezes all of this.
 */
using UnityEngine;

public class ShipController : MonoBehaviour
{
	public static ShipController Instance;

	[Header("Moving Toggles")]
	public bool TurnLeft;

	public bool TurnRight;
	public bool MoveForward;
	public bool MoveBackward;
	public bool RollLeft;
	public bool RollRight;

	[Header("Speeds")]
	public float MoveSpeed = 2f;

	public float TurnSpeed = 1f;
	public float RollSpeed = 1f;

	public PlayerMovement PlayerMovement;
	public Rigidbody WorldBody;
	public Material SkyBox;

	public bool Paused;
	public ParticleSystem[] MovementParticles;
	public Transform LeftEngine, RightEngine;
	Vector3 _angVel, _Vel;

	public ZObject EngineForwardSound;
	ZHandle EngineMoveLeftSound_H,
		EngineMoveRightSound_H;

	public ZObject EnigineTurnSound;
	ZHandle EnigineTurnLeftSound_H,
		EnigineTurnRightSound_H;

	public ZObject EngineRollSound;
	ZHandle EngineRollLeftSound_H,
		EngineRollRightSound_H;

	// Start is called before the first frame update
	void Start()
	{
		Instance = this;
	}

	// Update is called once per frame
	void Update()
	{
		foreach (ParticleSystem particle in MovementParticles)
		{
			var emission = particle.emission;
			var main = particle.main;
			// Emission ends up on only when exactly one of forward or backward is set, and the
			// particle direction follows that one.
			emission.enabled = !MoveForward || !MoveBackward;
			if (!MoveForward && !MoveBackward)
			{
				emission.enabled = false;
			}
			if (MoveBackward)
			{
				// Backward makes particle speed negative; forward makes it positive.
				main.startSpeed = -Mathf.Abs(main.startSpeed.constantMax);
			}
			if (MoveForward)
			{
				main.startSpeed = Mathf.Abs(main.startSpeed.constantMax);
			}
		}

		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			MoveForward = !MoveForward;
		}
		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			TurnLeft = !TurnLeft;
		}
		if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			TurnRight = !TurnRight;
		}
		if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			MoveBackward = !MoveBackward;
		}
		if (Input.GetKeyDown(KeyCode.Less))
		{
			RollLeft = !RollLeft;
		}
		if (Input.GetKeyDown(KeyCode.Greater))
		{
			RollRight = !RollRight;
		}
	}

	private void FixedUpdate()
	{
		if (Paused) { return; }
		// Left wins over right and forward over backward; turning sets only the y rate and rolling
		// only z, each starting from the latest angular velocity so x is kept.
		_angVel = WorldBody.angularVelocity;
		_Vel = WorldBody.velocity;
		//Turning
		if (TurnLeft)
		{
			WorldBody.angularVelocity = new Vector3(_angVel.x, -TurnSpeed, _angVel.z);
		}
		else if (TurnRight)
		{
			WorldBody.angularVelocity = new Vector3(_angVel.x, TurnSpeed, _angVel.z);
		}
		else
		{
			WorldBody.angularVelocity = new Vector3(_angVel.x, 0f, _angVel.z);
		}
		_angVel = WorldBody.angularVelocity;
		//Rolling
		if (RollLeft)
		{
			WorldBody.angularVelocity = new Vector3(_angVel.x, _angVel.y, -RollSpeed);
		}
		else if (RollRight)
		{
			WorldBody.angularVelocity = new Vector3(_angVel.x, _angVel.y, RollSpeed);
		}
		else
		{
			WorldBody.angularVelocity = new Vector3(_angVel.x, _angVel.y, 0f);
		}

		//Moving
		if (MoveForward)
		{
			WorldBody.velocity = this.transform.forward * MoveSpeed;
		}
		else if (MoveBackward)
		{
			WorldBody.velocity = this.transform.forward * -MoveSpeed;
		}
		else
		{
			WorldBody.velocity = Vector3.zero;
		}
		// The ship itself stays put: each child of WorldBody moves against its velocity for one
		// fixed step, so the world slides past.
		foreach (Transform child in WorldBody.transform)
		{
			child.position += WorldBody.velocity * -Time.fixedDeltaTime;
		}
		// Rotation is applied by hand, adding the negated angular velocity to the Euler angles;
		// the skybox shader takes the negated yaw and roll.
		WorldBody.rotation = Quaternion.Euler(WorldBody.rotation.eulerAngles + WorldBody.angularVelocity * -Time.fixedDeltaTime);
		SkyBox.SetFloat("_RotationY", -WorldBody.rotation.eulerAngles.y);
		SkyBox.SetFloat("_RotationZ", -WorldBody.rotation.eulerAngles.z);
	}

	void OnCollisionEnter(Collision collision)
	{
		// A collision nudges the world's rotation against the impulse, scaled by the fixed step.
		WorldBody.rotation = Quaternion.Euler(WorldBody.rotation.eulerAngles + collision.impulse * -Time.fixedDeltaTime);
	}

	#region Toggling
	public void ToggleTurnLeft()
	{
		TurnLeft = !TurnLeft;
		// Each side of the turn and roll toggles keeps its own handle, so each start is paired
		// with the stop of that same sound.
		if (TurnLeft)
			EnigineTurnLeftSound_H = ZObjectMethods.Play(EnigineTurnSound, LeftEngine);
		else
			ZHandleMethods.Stop(EnigineTurnLeftSound_H);
	}

	public void ToggleTurnRight()
	{
		TurnRight = !TurnRight;
		if (TurnRight)
			EnigineTurnRightSound_H = ZObjectMethods.Play(EnigineTurnSound, RightEngine);
		else
			ZHandleMethods.Stop(EnigineTurnRightSound_H);
	}

	public void ToggleForward()
	{
		MoveForward = !MoveForward;
		if (MoveForward)
		{
			// Forward and backward cancel each other, and the same handles are reused for both, so
			// what they still play stops first.
			MoveBackward = false;
			ZHandleMethods.Stop(EngineMoveLeftSound_H);
			ZHandleMethods.Stop(EngineMoveRightSound_H);
			EngineMoveRightSound_H = ZObjectMethods.Play(EngineForwardSound, RightEngine);
			EngineMoveLeftSound_H = ZObjectMethods.Play(EngineForwardSound,LeftEngine);
		}
		else
		{
			ZHandleMethods.Stop(EngineMoveLeftSound_H);
			ZHandleMethods.Stop(EngineMoveRightSound_H);
		}
	}

	public void ToggleBackward()
	{
		MoveBackward = !MoveBackward;
		if (MoveBackward)
		{
			MoveForward = false;
			ZHandleMethods.Stop(EngineMoveRightSound_H);
			ZHandleMethods.Stop(EngineMoveLeftSound_H);
			EngineMoveRightSound_H =ZObjectMethods.Play(EngineForwardSound,RightEngine);
			EngineMoveLeftSound_H =ZObjectMethods.Play(EngineForwardSound, LeftEngine);
		}
		else
		{
			ZHandleMethods.Stop(EngineMoveRightSound_H);
			ZHandleMethods.Stop(EngineMoveLeftSound_H);
		}
	}

	public void ToggleRollLeft()
	{
		RollLeft = !RollLeft;
		if (RollLeft)
			EngineRollLeftSound_H = ZObjectMethods.Play(EngineRollSound, LeftEngine);
		else
			ZHandleMethods.Stop(EngineRollLeftSound_H);
	}
	public void ToggleRollRight()
	{
		RollRight = !RollRight;
		if (RollRight)
			EngineRollRightSound_H = ZObjectMethods.Play(EngineRollSound, RightEngine);
		else
			ZHandleMethods.Stop(EngineRollRightSound_H);
	}
	#endregion
}
