using UnityEngine;

/// <summary>
/// Reads input each frame and forwards it to movement and actions; input is processed only in the
/// free state.
/// </summary>
public class Player : Entity
{
    /*
     * Handles general player data
     * DON'T -->  touch the rigidbody at all 
     */

    [Header("Components")]
    public PlayerMovement move;
    public Actions actions;

    [Header("Core")]
    public inputState playerState;
    /// <summary>
    /// Instance is the last Awake'd player.
    /// </summary>
    public static Player Instance;

    public enum inputState
    {
        free,
        worldMenus,
        inCar,
        pause
    }

    void Awake()
    {
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (playerState == inputState.free)
        {
            //update directions
            move.dir = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
            move.MovePlayer();
            move.CamDir = new Vector3(-Input.GetAxis("Mouse Y"), Input.GetAxis("Mouse X"));

            if (Input.GetKeyDown(KeyCode.LeftShift))
            {
                move.Crouch(false);
            }
            if (Input.GetKeyDown(KeyCode.Space))
            {
                StartCoroutine(move.Jump());
            }
            // Release is checked before press so a click completed within one frame finishes a
            // throw before a new one starts.
            if(Input.GetMouseButtonUp(0))
            {
                actions.ReleasePrimary();
            }

            //Interaction check OUTSIDE of object grab conditions
            if(Input.GetKeyDown(KeyCode.E))
            {
                actions.Interact();
            }

            //Mouse is down: Check if interaction exists OUTSIDE of object grab conditions
            if (Input.GetMouseButtonDown(0))
            {
                //left click means try to interact, OTHERWISE primary actions with objects
                if (!actions.PrimaryAction())
                {
                    // Clicking with nothing held grabs or activates whatever is under the
                    // crosshair.
                    actions.Interact(true);
                }
                // Any left click also locks the cursor, returning to play after menus.
                SetCursor(true);
            }

            if (Input.GetMouseButtonDown(1))
            {
                actions.SecondaryAction(true);
            }

            if(Input.GetMouseButtonUp(1))
            {
                actions.SecondaryAction(false);
            }

            //Toggle pause menu if Escape
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                UIManager.Instance.PauseUI();
            }
        }
    }

    public void Kill()
    {
        UIManager.Instance.Win("You Died.");
    }

    public void SetCursor(bool locked)
    {
        // A locked cursor is hidden; an unlocked one is shown.
        Cursor.lockState = locked ? CursorLockMode.Locked : CursorLockMode.None;
        Cursor.visible = !locked;
    }
}
