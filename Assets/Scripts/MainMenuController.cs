/*
 * Main menu button handlers that load Level1 or the level-select scene by name, or quit through
 * Application.Quit, which does nothing inside the Editor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{
    public void PlayGame()
    {
        SceneManager.LoadScene("Level1");
    }

    public void LevelSelect()
    {
        SceneManager.LoadScene("LevelSelectMenu");
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
