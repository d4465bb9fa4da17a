/*
 * Menu button handlers. SelectLevel loads the scene named "Level" plus the number, so 3 loads
 * "Level3".
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelectController : MonoBehaviour
{
    public void SelectLevel(int level)
    {
        SceneManager.LoadScene("Level" + level);
    }

    public void ReturnToMain()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
