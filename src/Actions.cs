/*
 * Lets the player aim a ray from the camera to grab, use, rotate and throw physics objects. Player
 * input calls Interact, PrimaryAction, ReleasePrimary and SecondaryAction, and each of them checks
 * currentMove, the grabbed Rigidbody, as the shared state. PlayerMovement is told through
 * moveHeld, throwDist and RotatingObject how to carry the object. A throw charges in Update while
 * Throwing is set and fires on release, scaled by that charge.
 */
using UnityEngine;

public class Actions : MonoBehaviour
{
    public static Actions Instance;

    [Header("Components")]
    public Transform cameraDirection;
    public Player core;
    public PlayerMovement move;
    public Transform Proxy;

    [Header("Object Pickup")]
    public LayerMask grabMask;
    private int priorLayer; //the layer we were on before moving
    public float FollowDistance = 2f;
    public Rigidbody currentMove;
    private RaycastHit grabHit;
    private Ray grabRay;
    public float objectSize;
    private float InteractRange = 5;
    private Vector3 objDirection;
    /// <summary>
    /// Set when a mouse click did the pickup, so the release of that same click is swallowed
    /// instead of throwing the object.
    /// </summary>
    private bool DropLock;

    [Header("Throwing")]
    public float ThrowTimer;
    public float ThrowMaxTimer = 1;
    public float currentThrowPower;
    public bool Throwing;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        grabRay.origin = cameraDirection.position;
        grabRay.direction = cameraDirection.forward;

        if(Throwing)
        {
            ThrowTimer += Time.deltaTime;
            // The charge grows with held time and stops at ThrowMaxTimer, giving a power from 0 to
            // 1; with ThrowMaxTimer 1, half a second held gives 0.5.
            ThrowTimer = Mathf.Clamp(ThrowTimer, 0, ThrowMaxTimer);
            currentThrowPower = (ThrowTimer / ThrowMaxTimer);
        }
    }

    private void LateUpdate()
    {
        if(currentMove != null)
        {
            // Held objects sit closer as the charge builds: power 0.5 gives a lerp of 0.85, so
            // with FollowDistance 2 the throw distance is 1.7.
            float lerp = Mathf.Lerp(1,0.7f,currentThrowPower);
            move.throwDist = lerp * FollowDistance;
            move.moveHeld = true;
        }
        else
        {
            move.moveHeld = false;
        }
    }

    public void ActivateHeld() {
        // Core is passed as the bool argument through the implicit Unity object-to-bool
        // conversion, so it is true whenever core exists. A held body with no Entity does nothing.
        Entity entity = currentMove.GetComponent<Entity>();
        if(entity != null && entity.Activate(core)) {
            currentMove = null;//we're forcing a new drop here, which is cool
        }
    }

    /// <summary>
    /// Fills grabHit, which PickUpObject reads, so a pickup only follows a successful check in the
    /// same call; trigger colliders are skipped.
    /// </summary>
    public bool InteractCheck()
    {
        if (Physics.Raycast(grabRay, out grabHit, InteractRange, grabMask, QueryTriggerInteraction.Ignore))
        {
            return true;
        }
        return false;
    }

    public void Interact(bool mouse = false)
    {
        if (currentMove != null)
        {
            ActivateHeld();
            return;
        }

        if (InteractCheck())
        {
            PickUpObject(mouse);
        }
    }

    void PickUpObject(bool mouse)
    {
        int hitLayer = grabHit.collider.gameObject.layer;
        Entity entity = grabHit.collider.GetComponentInParent<Entity>();
        // Objects on layer 10 that belong to an Entity are used in place rather than picked up.
        if (hitLayer == 10 && entity != null) {
            entity.Activate(core);
            return;
        }
        move.HoldingNewObject(grabHit.transform.eulerAngles);
        // RaycastHit.transform is the hit Rigidbody's transform when there is one, so the body
        // that owns the collider is grabbed.
        currentMove = grabHit.transform.gameObject.GetComponent<Rigidbody>();
        objectSize = grabHit.collider.bounds.size.magnitude;
        // Kinematic while held and moved to layer 9; the old layer is kept so a throw can restore
        // it.
        currentMove.isKinematic = true;
        priorLayer = currentMove.gameObject.layer;
        currentMove.gameObject.layer = 9;
        currentMove.transform.parent = null;
        if (mouse)
        {
            DropLock = true;
        }
    }

    void ThrowHeld()
    {
        move.moveHeld = false;

        // The body is copied to a local because currentMove is cleared before the force is
        // applied.
        Rigidbody thrown = currentMove;
        currentMove = null;

        thrown.isKinematic = false;

        float relativeWeightDivider = 2;
        // Force grows with mass and with the square of the charge: mass 2 at full power gives 55,
        // and at half power gives 13.75.
        float Force = 55 * (thrown.mass / relativeWeightDivider) * currentThrowPower * currentThrowPower;

        thrown.AddForce(cameraDirection.forward * Force, ForceMode.Impulse);
        ThrowTimer = 0;
        Throwing = false;
        currentThrowPower = 0;
        thrown.gameObject.layer = priorLayer;
    }

    public bool PrimaryAction()
    {
        if(currentMove != null)
        {
            Throwing = true;
            return true;
        }

        return false;
    }

    public void ReleasePrimary()
    {
        if(currentMove == null)
        {
            // A charge whose object was used up meanwhile ends here, not on the next object.
            ThrowTimer = 0;
            Throwing = false;
            currentThrowPower = 0;
            return;
        }

        // Consumes the flag from a mouse pickup, so the next release throws normally.
        if(DropLock)
        {
            DropLock = false;
            return;
        }

        ThrowHeld();
    }

    public void SecondaryAction(bool on)
    {
        if(currentMove != null)
        {
            // Rotation mode follows the right button only while something is held; otherwise it is
            // forced off.
            move.RotatingObject = on;
        }
        else
        {
            move.RotatingObject = false;
        }
    }

}
