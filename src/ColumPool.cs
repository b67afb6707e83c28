/*
 * Spawns the side-scrolling obstacles: a fixed pool of columns reused in turn, plus newly
 * instantiated coins, poison and fruit, all at x 12 with a random height between columnMin and
 * columnMax. Each kind has its own timer that counts up in FixedUpdate. When a timer passes its
 * rate, the matching Create method spawns an object and resets that timer to a value chosen by
 * GameConstants.flyDistance, so a reset above zero shortens the next gap and one below zero
 * lengthens it. Further along, columns also slide through UpDownColumn.
 */
using UnityEngine;

public class ColumPool : MonoBehaviour
{
    public int columnPoolSize = 5;
    /// <summary>
    /// These are the gaps in seconds after a reset to zero; the Create methods reset their timers
    /// to other values, so the actual gaps differ.
    /// </summary>
    public float spawnRate = 5f;
    public float coinSpawnRate = 4.5f;
    public float fruitSpawnRate = 10f;
    public float poisonSpawnRate = 10f;
    public float columnMin = -2f;
    public float columnMax = 2f;

    public GameObject columnPrefab;
    public GameObject coinPrefab;
    public GameObject fruitPrefab;
    public GameObject poisonPrefab;

    /// <summary>
    /// Range for the random column reset past distance 200; spawnRateMin defaults to 0.
    /// </summary>
    public float spawnRateMin;
    public float spawnRateMax = 3f;

    /// <summary>
    /// Pooled columns wait here, off screen, until CreateColumn first moves them.
    /// </summary>
    private Vector2 objectPoolPosition = new Vector2(-15f, -25f);
    private float spawnXPosition = 12;

    private GameObject[] columns;
    /// <summary>
    /// Index of the next pooled column to reuse, cycling from 0 to columnPoolSize - 1.
    /// </summary>
    private int currentColumn;
    private float timeSinceLastSpawned;
    private float timeSinceLastCoinSpawned;
    private float timeSinceLastFruitSpawned;
    private float timeSinceLastPoisonSpawned;

    void Start()
    {
        timeSinceLastSpawned = 0f;
        columns = new GameObject[columnPoolSize];
        for (int i = 0; i < columnPoolSize; i++)
        {
            columns[i] = Instantiate(columnPrefab, objectPoolPosition, Quaternion.identity);
        }
    }

    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime is the fixed timestep. The timers keep counting after
        // game over, but nothing spawns then.
        timeSinceLastSpawned += Time.deltaTime;
        timeSinceLastCoinSpawned += Time.deltaTime;
        timeSinceLastFruitSpawned += Time.deltaTime;
        timeSinceLastPoisonSpawned += Time.deltaTime;

        // The else-if chain spawns at most one object per step, in the priority column, coin,
        // poison, fruit. A ready kind that loses waits a step with its timer still running.
        if (GameControl.instance.gameOver != true && GameControl.instance.paused != true && timeSinceLastSpawned >= spawnRate)
        {
            CreateColumn();
        }
        else if (GameControl.instance.gameOver != true && GameControl.instance.paused != true && timeSinceLastCoinSpawned >= coinSpawnRate)
        {
            CreateCoin();
        }
        else if(GameControl.instance.gameOver != true && GameControl.instance.paused != true && timeSinceLastPoisonSpawned >= poisonSpawnRate)
        {
            CreatePoison();
        }
        else if (GameControl.instance.gameOver != true && GameControl.instance.paused != true && timeSinceLastFruitSpawned >= fruitSpawnRate)
        {
            CreateFruit();
        }
    }

    void CreatePoison()
    {
        // With the default 10, the reset to 2 gives an 8 s gap up to distance 50. The gap then
        // grows to 10, 13, 15 and 17 s, and to 21 s past 500, so poison grows rarer further on.
        if (GameConstants.flyDistance <= 50)
        {
            timeSinceLastPoisonSpawned = 2f;
        }
        else if (GameConstants.flyDistance > 50 && GameConstants.flyDistance <= 100)
        {
            timeSinceLastPoisonSpawned = 0f;
        }
        else if (GameConstants.flyDistance > 100 & GameConstants.flyDistance <= 200)
        {
            timeSinceLastPoisonSpawned = -3f;
        }
        else if (GameConstants.flyDistance > 200 && GameConstants.flyDistance <= 300)
        {
            timeSinceLastPoisonSpawned = -5f;
        }
        else if (GameConstants.flyDistance > 300 && GameConstants.flyDistance <= 500)
        {
            timeSinceLastPoisonSpawned = -7f;
        }
        else if (GameConstants.flyDistance > 500)
        {
            timeSinceLastPoisonSpawned = -11f;
        }

        float spawnYPosition = Random.Range(columnMin, columnMax);
        Instantiate(poisonPrefab, new Vector2(spawnXPosition, spawnYPosition), Quaternion.identity);
    }

    void CreateFruit()
    {
        // With the default 10, the fruit gap falls from 10 s to 5 s.
        if (GameConstants.flyDistance <= 50)
        {
            timeSinceLastFruitSpawned = 0f;
        }
        else if (GameConstants.flyDistance > 50 && GameConstants.flyDistance <= 100)
        {
            timeSinceLastFruitSpawned = 5f;
        }
        else if (GameConstants.flyDistance > 100 & GameConstants.flyDistance <= 200)
        {
            timeSinceLastFruitSpawned = 5f;
        }
        else if (GameConstants.flyDistance > 200 && GameConstants.flyDistance <= 300)
        {
            timeSinceLastFruitSpawned = 5f;
        }
        else if (GameConstants.flyDistance > 300 && GameConstants.flyDistance <= 500)
        {
            timeSinceLastFruitSpawned = 5f;
        }
        else if (GameConstants.flyDistance > 500)
        {
            timeSinceLastFruitSpawned = 5f;
        }

        float spawnYPosition = Random.Range(columnMin, columnMax);
        Instantiate(fruitPrefab, new Vector2(spawnXPosition, spawnYPosition), Quaternion.identity);
    }

    void CreateCoin()
    {
        // With the default 4.5, coins come every 4.5 s at first and every second past 300.
        if (GameConstants.flyDistance <= 50)
        {
            timeSinceLastCoinSpawned = 0f;
        }
        else if (GameConstants.flyDistance > 50 && GameConstants.flyDistance <= 100)
        {
            timeSinceLastCoinSpawned = 1f;
        }
        else if (GameConstants.flyDistance > 100 & GameConstants.flyDistance <= 200)
        {
            timeSinceLastCoinSpawned = 1.5f;
        }
        else if (GameConstants.flyDistance > 200 && GameConstants.flyDistance <= 300)
        {
            timeSinceLastCoinSpawned = 2.5f;
        }
        else if (GameConstants.flyDistance > 300 && GameConstants.flyDistance <= 400)
        {
            timeSinceLastCoinSpawned = 3.5f;
        }
        else if (GameConstants.flyDistance > 400 && GameConstants.flyDistance <= 500)
        {
            timeSinceLastCoinSpawned = 3.5f;
        }
        else if (GameConstants.flyDistance > 500)
        {
            timeSinceLastCoinSpawned = 3.5f;
        }

        float spawnYPosition = Random.Range(columnMin, columnMax);
        Instantiate(coinPrefab, new Vector2(spawnXPosition, spawnYPosition), Quaternion.identity);
    }

    void CreateColumn()
    {
        // With the default spawnRate of 5, gaps are 5 s up to distance 100 and 3.5 s up to 200.
        // Beyond that the reset is random between spawnRateMin and spawnRateMax; for example, 0 to
        // 3 gives gaps from 2 to 5 s.
        if (GameConstants.flyDistance <= 100)
        {
            timeSinceLastSpawned = 0f;
        }
        else if (GameConstants.flyDistance > 100 & GameConstants.flyDistance <= 200)
        {
            timeSinceLastSpawned = (spawnRate - 3.5f);
        }
        else
        {
            timeSinceLastSpawned = Random.Range(spawnRateMin, spawnRateMax);
        }

        float spawnYPosition = Random.Range(columnMin, columnMax);
        // Recycles the oldest pooled column by moving it; no column is ever instantiated or
        // destroyed here.
        columns[currentColumn].transform.position = new Vector2(spawnXPosition, spawnYPosition);

        // From 300 to 500 the whole column slides within half a unit of its spawn height. The
        // component is added once and kept, and only its limits are refreshed on reuse.
        if (GameConstants.flyDistance > 300 && GameConstants.flyDistance <= 500)
        {
            if (columns[currentColumn].GetComponent<UpDownColumn>() == null)
            {
                columns[currentColumn].AddComponent<UpDownColumn>();
                columns[currentColumn].GetComponent<UpDownColumn>().SlidingSpeed = 1;
            }
            columns[currentColumn].GetComponent<UpDownColumn>().UpLimit = spawnYPosition - 0.5f;
            columns[currentColumn].GetComponent<UpDownColumn>().DownLimit = spawnYPosition + 0.5f;
        }
        else if (GameConstants.flyDistance > 500)
        {
            // Past 500, each column must have two children that carry UpDownColumn. Child 0 gets
            // UpLimit half a unit below its height and DownLimit half a unit above it; child 1
            // gets the reverse.
            columns[currentColumn].transform.GetChild(0).GetComponent<UpDownColumn>().SlidingSpeed = 1;
            columns[currentColumn].transform.GetChild(0).GetComponent<UpDownColumn>().UpLimit = columns[currentColumn].transform.GetChild(0).transform.position.y - 0.5f;
            columns[currentColumn].transform.GetChild(0).GetComponent<UpDownColumn>().DownLimit = columns[currentColumn].transform.GetChild(0).transform.position.y + 0.5f;

            columns[currentColumn].transform.GetChild(1).GetComponent<UpDownColumn>().SlidingSpeed = 1;
            columns[currentColumn].transform.GetChild(1).GetComponent<UpDownColumn>().UpLimit = columns[currentColumn].transform.GetChild(1).transform.position.y + 0.5f;
            columns[currentColumn].transform.GetChild(1).GetComponent<UpDownColumn>().DownLimit = columns[currentColumn].transform.GetChild(1).transform.position.y - 0.5f;
        }
        currentColumn++;

        // Wraps to the start, so with the default size of 5 the sixth spawn reuses column 0.
        if (currentColumn >= columnPoolSize)
        {
            currentColumn = 0;
        }
    }
}
