/*
 * Runs the screen overlays: Start holds the player in the menu state and plays an intro that fades
 * the title in, waits, fades the wake-up cover out, waits for any key, then frees the player and
 * fades the game UI away. PauseUI toggles player state, ship pause, cursor and a panel target that
 * Update eases toward. Win fades the cover back in, shows the win panel, waits for a key and
 * reloads the active scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public static UIManager Instance;
    public CanvasGroup PauseUIGroup;
    public Button ResumeBut;

    [Header("Title")]
    public CanvasGroup GameUIGroup;
    public CanvasGroup TitleUIGroup, WakeupUIGroup;
    public CanvasGroup WinUIGroup;
    public Text WinText;

    float pauseUITarget;

    private void Awake()
    {
        Instance = this;
        GameUIGroup.alpha = 1f;
        TitleUIGroup.alpha = 0f;
        WakeupUIGroup.alpha = 1f;
    }

    bool paused;

    void Start()
    {
        Player.Instance.playerState = Player.inputState.worldMenus;
        StartCoroutine(StartGameFade());
    }

    // Update is called once per frame
    void Update()
    {
        // The panel takes input only once more than half visible; alpha moves 2 per second, so a
        // full fade takes 0.5 s.
        if (PauseUIGroup.alpha > 0.5f)
        {
            PauseUIGroup.interactable = true;
        }
        else
        {
            PauseUIGroup.interactable = false;
        }
        PauseUIGroup.alpha = Mathf.MoveTowards(PauseUIGroup.alpha, pauseUITarget, Time.deltaTime * 2f);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    IEnumerator StartGameFade()
    {
        /* Start Title */
        float t = 0f;
        while (t < 1f)
        {
            TitleUIGroup.alpha = t;
            yield return null;
            t += Time.deltaTime;
        }
        TitleUIGroup.alpha = 1f;
        t = 0f;
        while (t < 1f)
        {
            yield return null;
            // Dividing by 0.5 makes this empty wait last half a second.
            t += Time.deltaTime / 0.5f;
        }
        /* Start Fade Title out */
        t = 0f;
        while (t < 1f)
        {
            WakeupUIGroup.alpha = (1f - t);
            yield return null;
            t += Time.deltaTime;
        }
        WakeupUIGroup.alpha = 0f;
        // Control is handed to the player only after a key press once the cover has faded.
        while (!Input.anyKeyDown)
            yield return null;
        Player.Instance.playerState = Player.inputState.free;
        t = 0f;
        while (t < 1f)
        {
            GameUIGroup.alpha = (1f - t);
            yield return null;
            t += Time.deltaTime;
        }
        GameUIGroup.alpha = 0f;
    }

    public void PauseUI()
    {
        paused = !paused;
        Player.Instance.playerState = (paused) ? Player.inputState.pause : Player.inputState.free;
        ShipController.Instance.Paused = paused;
        pauseUITarget = (paused) ? 1f : 0f;
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(ResumeBut.gameObject);
        Cursor.visible = paused;
        // Pausing confines a visible cursor to the window; resuming hides and locks it.
        Cursor.lockState = (paused) ? CursorLockMode.Confined : CursorLockMode.Locked;
    }

    public void Win(string text = "You Win!\nThanks For Playing!")
    {
        StartCoroutine(WinFade(text));
    }

    IEnumerator WinFade(string text)
    {
        WinText.text = text;
        // Leaving the free state makes PlayerMovement hold the body still and ignore look input.
        Player.Instance.playerState = Player.inputState.worldMenus;
        float t = 0f;

        while (t < 1f)
        {
            WakeupUIGroup.alpha = (t);
            yield return null;
            t += Time.deltaTime;
        }
        WakeupUIGroup.alpha = 1f;
        t = 0f;
        while (t < 1f)
        {
            yield return null;
            t += Time.deltaTime / 0.5f;
        }
        t = 0f;
        while (t < 1f)
        {
            WinUIGroup.alpha = (t);
            yield return null;
            t += Time.deltaTime;
        }
        WinUIGroup.alpha = 1f;
        t = 0f;
        while (t < 1f)
        {
            yield return null;
            t += Time.deltaTime / 0.5f;
        }
        while (!Input.anyKeyDown)
            yield return null;

        // After a key press the active scene reloads from its build index, restarting the game.
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync
            (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
    }
}
