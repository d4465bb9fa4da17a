/*
 * Ends the level when an object tagged Player enters this trigger, passing control to the
 * GameController that Start finds by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Finish : MonoBehaviour
{
    public GameController gameController;
    private void Start()
    {
        gameController = GameObject.Find("GameController").GetComponent<GameController>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            gameController.FinishLevel();
        }
    }
}
