/*
 * Runs level progression and the hold-to-quit key. Every frame it shows the next-level button
 * while something on layerMask is inside the goal sphere. NextLevel clears placed tiles, resets
 * the player and sign stock, swaps the active level object and flashes the screen. Levels are
 * numbered from 1, so level n lives at levels[n - 1].
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour
{
    public GameObject[] levels;
    public int currentLevel = 1;
    public int nextLevel = 2;

    [SerializeField] private float checkRadius;
    [SerializeField] private Vector3 offset;
    [SerializeField] private LayerMask layerMask;
    [SerializeField] private Animator whiteFlash;
    [SerializeField] private GameObject nextLevelButton;
    [SerializeField] private Transform tilesParent;
    [SerializeField] private SignPlacing signPlacing;
    [SerializeField] private Player player;
    [SerializeField] private GameObject tutorial;
    [SerializeField] private GameObject endScreen;
    [SerializeField] private GameObject gameQuitTimerClock;

    [SerializeField] private float gameQuitTimer;
    private float gQTimerLeft;

    void Update()
    {
        bool playerAtGoal = Physics.CheckSphere(transform.position + offset, checkRadius, layerMask);
        nextLevelButton.SetActive(playerAtGoal);

        // Holding Q and P while pressing A advances a level without reaching the goal.
        if (Input.GetKey(KeyCode.Q) && Input.GetKey(KeyCode.P) && Input.GetKeyDown(KeyCode.A))
        {
            NextLevel();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            gQTimerLeft = gameQuitTimer;
            gameQuitTimerClock.SetActive(true);
        }
        if (Input.GetKey(KeyCode.Escape))
        {
            gQTimerLeft -= Time.deltaTime;
            // The clock fills with elapsed hold time: with gameQuitTimer 2 and 1.5 seconds left,
            // the fill is 0.5 / 2 = 0.25, and the game quits once the time left reaches zero.
            gameQuitTimerClock.GetComponent<Image>().fillAmount = (gameQuitTimer - gQTimerLeft) / gameQuitTimer;
            if (gQTimerLeft <= 0)
            {
                Application.Quit();
            }
        }
        // Releasing Escape early hides the clock and rearms the full timer.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            gameQuitTimerClock.SetActive(false);
            gQTimerLeft = gameQuitTimer;
        }
    }

    public void NextLevel()
    {
        // With three levels, nextLevel 3 loads levels[2] and nextLevel becomes 4, so the next call
        // shows the end screen instead.
        if ((nextLevel - 1) < levels.Length)
        {
            foreach (Transform tile in tilesParent)
            {
                Destroy(tile.gameObject);
            }
            if (nextLevel == 2)
            {
                tutorial.SetActive(false);
            }

            player.Restart();
            signPlacing.signCount[Player.DirectionRelative.LEFT] = 0;
            signPlacing.signCount[Player.DirectionRelative.RIGHT] = 0;
            signPlacing.signCount[Player.DirectionRelative.OPPOSITE] = 0;
            levels[currentLevel - 1].SetActive(false);
            levels[nextLevel - 1].SetActive(true);

            whiteFlash.SetTrigger("Flash");
            currentLevel = nextLevel;
            nextLevel++;
        }
        else
        {
            endScreen.SetActive(true);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position + offset, checkRadius);
    }

    public void ExitGame()
    {
        Application.Quit();
    }
}
