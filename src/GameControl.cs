using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Keeps the state of a run: its score, whether it is over or paused, and the fly distance.
/// </summary>
public class GameControl : MonoBehaviour
{
    public static GameControl instance;

    public Text scoreText;
    public GameObject gameOverText;
    public bool gameOver = false;
    public bool paused = false;

    private int score = 0;

    void Awake()
    {
        // A reloaded scene brings a new GameControl, which replaces the old one.
        instance = this;
        GameConstants.flyDistance = 0;
    }

    void Update()
    {
        if (gameOver && Input.GetMouseButtonDown(0))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
        else if (!gameOver && !paused)
        {
            GameConstants.flyDistance += Time.deltaTime;
        }
    }

    public void BirdScored()
    {
        if (gameOver)
        {
            return;
        }
        score++;
        scoreText.text = "Score: " + score;
    }

    public void BirdDied()
    {
        gameOverText.SetActive(true);
        gameOver = true;
    }
}
