/*
 * Runs one level's loop. Start wires up the UI, the player and the restart input. Update refreshes
 * the death counter, toggles pause on Escape, watches player health and advances the stopwatch.
 * Once health reaches zero, gameOver latches, audio fades out and HandleDeath waits for the
 * player's death routine. It then counts the death and reloads the scene. FinishLevel moves to the
 * next build index, or to MainMenu after the last one.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour

{ 
    [Header("UI (auto-found)")]
    public GameObject DeathScreen;
    public GameObject PauseScreen;
    public TMP_Text timeText;
    public TMP_Text deathText;
    /// <summary>
    /// Static, so it survives the scene reload in RestartLevel and keeps counting across attempts.
    /// </summary>
    public static int numDeaths;
    private bool gameOver = false;
    private PlayerController player;
    [Header("Input")]
    public InputAction restartAction;
    private float elapsedTime;
    /// <summary>
    /// Stored so OnDestroy can remove the same delegate instance; a fresh lambda there would not
    /// match and would stay subscribed.
    /// </summary>
    private System.Action<InputAction.CallbackContext> onRestartPerformed;
    private void Start()
    {
        if (AudioController.Instance != null)
        {
            AudioController.Instance.FadeIn(0.5f, 0.5f);
        }

        AutoFindUI();
        if (DeathScreen) DeathScreen.SetActive(false);
        if (PauseScreen) PauseScreen.SetActive(false);
        player = FindFirstObjectByType<PlayerController>(FindObjectsInactive.Include);

        // Looked up by name in the whole scene, overriding any inspector value, so a DeathText
        // object must exist for Update to write the count.
        deathText = GameObject.Find("DeathText").GetComponent<TMP_Text>();

        onRestartPerformed = _ => RestartLevel();
        restartAction.Enable();
        restartAction.performed += onRestartPerformed;

        if (timeText) timeText.text = "00:00";
        elapsedTime = 0f;
        gameOver = false;
        // Resets the time scale in case the previous scene was left paused.
        Time.timeScale = 1f;
    }

    private void OnDestroy()
    {
        // The check skips the unsubscribe and Disable when the action is already off.
        if (restartAction.enabled)
        {
            restartAction.performed -= onRestartPerformed;
            restartAction.Disable();
        }
    }

    private void Update()
    {
        deathText.text = numDeaths.ToString();

        // Pause toggle
        if (Keyboard.current.escapeKey.wasPressedThisFrame && PauseScreen != null && !gameOver)
        {
            // The pause screen's active state doubles as the pause flag. If the screen is hidden,
            // this sets timeScale to 0 and shows it; the next press restores 1 and hides it. The
            // gameOver check keeps the death sequence from being paused.
            bool toPause = !PauseScreen.activeSelf;
            Time.timeScale = toPause ? 0f : 1f;
            PauseScreen.SetActive(toPause);
        }

        // After death, Update stops here, so the stopwatch freezes and the fatal branch cannot
        // start a second HandleDeath.
        if (gameOver) return;
        if (player == null) return;

        // Fatal conditions
        if (player.health <= 0)
        {
            // Set before the coroutine starts, so later frames return early at the gameOver check.
            gameOver = true;
            if (AudioController.Instance != null)
            {
                AudioController.Instance.FadeOut(1f);
                AudioController.Instance.PlaySoundEffect("death", 0.2f);
            }
            StartCoroutine(HandleDeath());
        }

        // Timer (only while not dead)
        elapsedTime += Time.deltaTime;
        if (timeText)
        {
            // For example, 125.7 seconds gives 2 minutes and 5 seconds, shown as "02:05".
            int minutes = Mathf.FloorToInt(elapsedTime / 60f);
            int seconds = Mathf.FloorToInt(elapsedTime % 60f);
            timeText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
        }
    }

    // Let the player die, THEN restart
    private IEnumerator HandleDeath()
    {
        // Wait a bit before restart
        Time.timeScale = 1f;
        // Waits for the player's Die routine to finish before counting the death and reloading;
        // with no player, the reload happens at once.
        if (player != null)
            yield return StartCoroutine(player.Die(0.5f));

        numDeaths++;
        RestartLevel();
    }

    /// <summary>
    /// Only fills fields left empty in the inspector. Transform.Find with a plain name searches
    /// direct children of the "UI" object only. Anything not found is logged, and later code
    /// null-checks these three fields.
    /// </summary>
    private void AutoFindUI()
    {
        // Find the UI root by name (string lookup). Works with names containing spaces.
        GameObject uiRoot = GameObject.Find("UI");
        if (uiRoot == null)
        {
            Debug.LogWarning("UI root named 'UI' not found in scene.");
            return;
        }

        // Find children by name under UI (string-based, no types needed)
        if (DeathScreen == null)
        {
            Transform t = uiRoot.transform.Find("DeathScreen");
            if (t) DeathScreen = t.gameObject;
        }
        if (PauseScreen == null)
        {
            Transform t = uiRoot.transform.Find("PauseScreen");
            if (t) PauseScreen = t.gameObject;
        }
        if (timeText == null)
        {
            Transform t = uiRoot.transform.Find("Stopwatch");
            if (t) timeText = t.GetComponent<TMP_Text>();
        }

        if (DeathScreen == null) Debug.LogWarning("DeathScreen not found under UI.");
        if (PauseScreen == null) Debug.LogWarning("PauseScreen not found under UI.");
        if (timeText == null) Debug.LogWarning("timeText not found under UI (check the path).");
    }

    public void RestartLevel()
    {
        Time.timeScale = 1f; // avoid paused state on new scene
        // Reloads the active scene by build index, so scene objects restart from scratch while
        // numDeaths carries over.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void FinishLevel()
    {
        Time.timeScale = 1f;
        // With 4 scenes in build settings, index 3 gives 4 >= 4 and loads MainMenu, while index 2
        // loads index 3.
        if (SceneManager.GetActiveScene().buildIndex + 1 >= SceneManager.sceneCountInBuildSettings)
        {
            SceneManager.LoadScene("MainMenu");
            return;
        }
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
}
