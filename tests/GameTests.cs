/*
 * Drives the game and menu scenes through a stepped engine loop and checks scene objects,
 * GameConstants values, console output and stored credit rows after taps, contacts and elapsed
 * time. The constructor resets preferences, storage, reachability and time scale, and points
 * Console output at a StringWriter that Flush reads and clears. Most tests follow one path: Load a
 * scene, advance frames with Wait, create a pickup with Spawn, then touch it with the bird through
 * Meet. Test parallelization is off because every test shares static state such as GameConstants,
 * PlayerPrefs, Time.timeScale and Console.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the scenes that the start builds, through frames and contacts, for a new player.
public class GameTests
{
    /// <summary>
    /// Runs once, before any test, so the scenes exist for every later Load.
    /// </summary>
    static GameTests() => Scenes.Register();

    /// <summary>
    /// Gets every Console line written during one test; Flush empties it so later checks see only
    /// newer output.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Set by Load; after a scene reload it still points at the old bird until Load runs again.
    /// </summary>
    GameObject bird;

    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        // A fresh temporary directory per test keeps files written under the persistent data path
        // by one test out of the next.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Time.timeScale = 1;
        // Called per test because xUnit builds a new instance for each one, so each test gets its
        // own writer.
        Console.SetOut(log);
    }

    void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        // The loaded scene's objects are looked up only after one frame has run.
        Engine.Frame();
        bird = GameObject.Find("Bird");
    }

    static void Wait(float seconds)
    {
        // Runs frames while i is below seconds divided by the step, so a fractional ratio rounds
        // up, e.g. a ratio of 2.5 gives 3 frames.
        for (int i = 0; i < seconds / Engine.Step; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Throws if no object has that name, which makes a missing object fail the test.
    /// </summary>
    static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    static int Count(string tag) => GameObject.FindGameObjectsWithTag(tag).Length;

    /// <summary>
    /// Takes the first match and throws when nothing carries the tag.
    /// </summary>
    static GameObject Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag)[0];

    static GameObject Spawn(string tag)
    {
        var pool = Get<ColumPool>("ColumnPool");
        // Any tag other than Coin or Fruit yields the poison prefab.
        var prefab = tag == "Coin" ? pool.coinPrefab : tag == "Fruit" ? pool.fruitPrefab : pool.poisonPrefab;
        var made = UnityEngine.Object.Instantiate(prefab, new Vector3(2, 0, 0), Quaternion.identity);
        // One frame so the new pickup is initialised before it is touched.
        Engine.Frame();
        return made;
    }

    GameObject Meet(GameObject other)
    {
        // Returns the other object so a freshly spawned pickup can be kept and inspected after the
        // contact.
        Scenes.Touch(bird, other);
        return other;
    }

    string Flush()
    {
        var text = log.ToString();
        // Clearing the underlying builder means a later log.ToString() starts from empty.
        log.GetStringBuilder().Clear();
        return text;
    }

    [Fact]
    public void TapFlapsSpendingEnergy()
    {
        // Set before loading so the flap sound takes this volume.
        GameConstants.SoundVolume = 0.5f;
        Load("Game");
        // A downward speed beforehand shows the tap replaces the velocity rather than adding to
        // it.
        bird.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -3);
        Engine.Frame(tap: true);
        var flap = bird.GetComponent<AudioSource>();
        Assert.Equal(("Fly", new Vector2(0, 200 * Engine.Step), 99, true, 0.5f), (bird.GetComponent<Animator>().state, bird.GetComponent<Rigidbody2D>().velocity, GameConstants.Life, flap.isPlaying, flap.volume));
    }

    [Fact]
    public void TapWithoutEnergyEndsRun()
    {
        GameConstants.Life = 0;
        Load("Game");
        Engine.Frame(tap: true);
        Assert.Equal(("Energy Down", "Try after sometime", true), (Get<Text>("GameOverText").text, Get<Text>("TapToResetText").text, bird.GetComponents<AudioSource>()[2].isPlaying));
    }

    [Fact]
    public void EnergyComesBackWithTimeUpToFull()
    {
        void CountedAgo(int minutes) => PlayerPrefs.SetString("LifeCounted", DateTime.Now.AddMinutes(-minutes).Ticks.ToString());
        GameConstants.Life = 50;
        CountedAgo(12);
        // With 50 energy counted 12 minutes ago, the check reaches 52 but not 53, i.e. two points
        // come back in that time.
        Assert.Equal((true, false), (Timer.CheckLife(52), Timer.CheckLife(53)));
        GameConstants.Life = 100;
        CountedAgo(1000);
        // Although 1000 minutes had passed, 91 is not reached after the deduction, so deducting
        // restarts the recovery count.
        Timer.DeductLife(10);
        Assert.False(Timer.CheckLife(91));
        CountedAgo(1000);
        // After a long wait energy stops at 100.
        Assert.Equal((true, 100), (Timer.CheckLife(100), GameConstants.Life));
    }

    [Fact]
    public void CrashEndsRunThenInterstitialAndTapRestarts()
    {
        Load("Game");
        Wait(10);
        Meet(Tagged("Ground"));
        // From a full start, a crash is expected to leave 95 energy.
        Assert.Equal((true, true, 95), (GameObject.Find("GameOver").activeSelf, bird.GetComponents<AudioSource>()[1].isPlaying, GameConstants.Life));
        Wait(1);
        Assert.Contains("Interstitial shown", log.ToString());
        Engine.Frame(tap: true);
        // The extra frame lets the reload triggered by the tap take effect.
        Engine.Frame();
        Assert.False(GameControl.instance.gameOver);
        Assert.NotSame(bird, GameObject.Find("Bird"));
    }

    [Fact]
    public void PauseStopsTimeAndBirdThenResumes()
    {
        Load("Game");
        var pause = Get<Button>("PauseButton");
        var body = bird.GetComponent<Rigidbody2D>();
        body.velocity = new Vector2(0, -3);
        pause.onClick.Invoke();
        // Read after pausing, so the later comparison shows the distance does not grow while
        // paused.
        var distance = GameConstants.flyDistance;
        Wait(1);
        Assert.Equal((0f, true, distance, Vector2.zero, RigidbodyType2D.Kinematic, "Play"), (Time.timeScale, GameControl.instance.paused, GameConstants.flyDistance, body.velocity, body.bodyType, pause.GetComponent<Image>().sprite.name));
        pause.onClick.Invoke();
        Assert.Equal((1f, false, RigidbodyType2D.Dynamic, "Pause"), (Time.timeScale, GameControl.instance.paused, body.bodyType, pause.GetComponent<Image>().sprite.name));
    }

    [Fact]
    public void PassingGapScoresUntilGameOver()
    {
        Load("Game");
        Meet(Tagged("Gap"));
        Assert.Equal("Score: 1", Get<Text>("ScoreText").text);
        Meet(Tagged("Ground"));
        // A gap met after game over must not add to the score.
        Meet(Tagged("Gap"));
        Assert.Equal("Score: 1", Get<Text>("ScoreText").text);
    }

    [Fact]
    public void CoinCreditsPlayerAndRecordsHistory()
    {
        GameConstants.UserEmailID = "player@example.com";
        Load("Game");
        var coin = Meet(Spawn("Coin"));
        // The disabled collider stops the same coin from being counted twice.
        Assert.Equal((true, false, "Score: 1", 10f, 1), (coin.GetComponent<AudioSource>().isPlaying, coin.GetComponent<Collider2D>().enabled, Get<Text>("ScoreText").text, GameConstants.Amount, GameConstants.TotalCoins));
        var row = Assert.Single(DBOperations.ReadCreditHistory().credits);
        Assert.Equal(("10", "Coin", 0, "player@example.com"), (row.Amount, row.CreditType, row.Synced, row.EmailID));
        Wait(0.5f);
        // Half a second later the coin has moved left of its spawn x and started fading.
        Assert.True(coin.transform.position.x < 2 && coin.GetComponent<SpriteRenderer>().color.a < 1);
        Wait(0.5f);
        Assert.Equal(0, Count("Coin"));
    }

    [Fact]
    public void FruitAndPoisonChangeEnergyAndColumnsRemovePickups()
    {
        GameConstants.Life = 50;
        Load("Game");
        Meet(Spawn("Fruit"));
        Assert.Equal((60, 1), (GameConstants.Life, GameConstants.TotalFruit));
        Meet(Spawn("Poison"));
        Assert.Equal(50, GameConstants.Life);
        // Within 1.7 seconds the met fruit and poison are gone.
        Wait(1.7f);
        Assert.Equal((0, 0), (Count("Fruit"), Count("Poison")));
        foreach (var tag in new[] { "Coin", "Fruit", "Poison" })
        {
            // SendMessage calls the trigger handler with a pillar collider directly, so no physics
            // contact is needed.
            Spawn(tag).SendMessage("OnTriggerEnter2D", Tagged("Piller").GetComponent<Collider2D>());
            Assert.Equal(0, Count(tag));
        }
    }

    [Fact]
    public void PointTextShowsWhatWasMet()
    {
        Load("Game");
        var text = Get<Text>("PointText");
        // Captured before the contact, because the point text should start at the bird's screen
        // position.
        var screen = Camera.main.WorldToScreenPoint(bird.transform.position);
        Meet(Spawn("Coin"));
        Assert.Equal(("+10", Color.blue, screen), (text.text, text.color, text.transform.position));
        Wait(0.5f);
        Assert.True(text.transform.position.y > screen.y && text.color.a < 1);
        Meet(Spawn("Poison"));
        Assert.Equal(("-10", Color.red), (text.text, text.color));
        Meet(Tagged("Gap"));
        // Meeting a gap clears the point text.
        Assert.Equal("", text.text);
    }

    [Fact]
    public void MilestonesReportAchievements()
    {
        // Each count sits one below a milestone: the tenth coin and fifth fruit each report once,
        // and the eleventh coin reports nothing, giving two achievement lines.
        GameConstants.TotalCoins = 9;
        GameConstants.TotalFruit = 4;
        Load("Game");
        Meet(Spawn("Coin"));
        Meet(Spawn("Fruit"));
        Meet(Spawn("Coin"));
        var said = Flush();
        Assert.Equal((1, 1, 2), (Regex.Matches(said, "coins_10: 100%").Count, Regex.Matches(said, "fruit_5: 100%").Count, Regex.Matches(said, "Achievement").Count));
    }

    [Fact]
    public void PoolSpawnsAtTwelveOnItsTimers()
    {
        Load("Game");
        Wait(10.2f);
        // Columns are found through the parents of their gap objects.
        var columns = GameObject.FindGameObjectsWithTag("Gap").Select(g => g.transform.parent).ToList();
        Assert.Equal((5, 2, 2, 1, 1), (columns.Count, columns.Count(c => c.position.x == 12), Count("Coin"), Count("Fruit"), Count("Poison")));
        Assert.All(new[] { "Coin", "Fruit", "Poison" }.SelectMany(GameObject.FindGameObjectsWithTag), g => Assert.Equal(12, g.transform.position.x));
        // Distance grows about one unit per second, matching the 10.2 seconds waited.
        Assert.InRange(GameConstants.flyDistance, 10, 10.3f);
        // Raising the distance past 150 and then 600 must slow pickup spawning, keeping fruit and
        // coin counts below the given limits.
        GameConstants.flyDistance = 150;
        Wait(10);
        GameConstants.flyDistance = 600;
        Wait(4.5f);
        Assert.True(Count("Fruit") < 4 && Count("Coin") < 12);
    }

    [Fact]
    public void ColumnsSlidePast300AndTheirPipesPast500()
    {
        Load("Game");
        // Past 300, a root-level column slides, moving about 0.2 down in 0.2 seconds.
        GameConstants.flyDistance = 350;
        Wait(5.1f);
        var column = UnityEngine.Object.FindObjectsOfType<UpDownColumn>().Single(u => u.transform.parent == null).transform;
        var y = column.position.y;
        Wait(0.2f);
        Assert.InRange(column.position.y, y - 0.25f, y - 0.15f);
        GameConstants.flyDistance = 600;
        Wait(5.1f);
        // Past 500, the two pipes of a column move in opposite directions, so the product of their
        // displacements is negative.
        var pipes = UnityEngine.Object.FindObjectsOfType<UpDownColumn>().First(p => p.SlidingSpeed == 1 && p.transform.parent != null).transform.parent;
        var (top, bottom) = (pipes.GetChild(0).position.y, pipes.GetChild(1).position.y);
        Wait(0.2f);
        Assert.True((pipes.GetChild(0).position.y - top) * (pipes.GetChild(1).position.y - bottom) < 0);
    }

    [Fact]
    public void CloudJumpsTwoLengthsAhead()
    {
        Load("Game");
        var cloud = GameObject.Find("Cloud");
        // Called directly so no camera movement is needed to trigger the cloud's jump.
        cloud.SendMessage("OnBecameInvisible");
        Assert.Equal(50, cloud.transform.position.x);
        Assert.InRange(cloud.transform.position.y, -0.5f, 0.5f);
    }

    [Fact]
    public void CoinBarEasesTowardAmount()
    {
        GameConstants.Amount = 500;
        Load("Menu");
        // Right after loading the bar has only begun to fill; after ten seconds 500 coins show as
        // a half-full bar.
        Assert.InRange(Get<Image>("CoinFill").fillAmount, 0.001f, 0.05f);
        Wait(10);
        Assert.Equal((0.5f, "500"), ((float)Math.Round(Get<Image>("CoinFill").fillAmount, 3), Get<Text>("CoinText").text));
    }

    [Fact]
    public void SpinButtonWaitsForCooldown()
    {
        // 74.5 minutes after the last spin, 105.5 minutes of a three-hour cooldown remain, shown
        // as 1 hour and 45 minutes.
        GameConstants.LastSpinTime = DateTime.Now.AddMinutes(-74.5);
        Load("Menu");
        Assert.Equal(("1 :", "45 :", false), (Get<Text>("Hours").text, Get<Text>("Minutes").text, Get<Button>("Spin").enabled));
        GameConstants.LastSpinTime = DateTime.Now.AddHours(-3);
        Engine.Frame();
        // After three hours the spin button is enabled and the timer object is gone.
        Assert.Equal((true, null), (Get<Button>("Spin").enabled, GameObject.Find("SpinTimer")));
    }

    [Fact]
    public void ButtonClickSoundsUnlessMuted()
    {
        GameConstants.IsMute = true;
        Load("Menu");
        var audio = Get<AudioSource>("Spin");
        Get<Button>("Spin").onClick.Invoke();
        // While muted, the click neither plays a sound nor leaves play-on-awake set.
        Assert.False(audio.isPlaying || audio.playOnAwake);
        GameConstants.IsMute = false;
        GameConstants.SoundVolume = 0.3f;
        Get<Button>("Spin").onClick.Invoke();
        Assert.Equal((true, 0.3f), (audio.isPlaying, audio.volume));
    }

    [Fact]
    public void StartUpPanelsOpenAndClose()
    {
        // Without network the warning panel opens; both panels are closed by their buttons.
        Application.internetReachability = NetworkReachability.NotReachable;
        Load("Menu");
        Get<Button>("CloseWarning").onClick.Invoke();
        Get<Button>("CloseRequest").onClick.Invoke();
        Assert.Null(GameObject.Find("WarningPanel") ?? GameObject.Find("RequestPanel"));
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // With network and a first-login flag of 1, neither panel appears.
        GameConstants.IsFirstLogin = 1;
        Load("Menu");
        Assert.Null(GameObject.Find("WarningPanel") ?? GameObject.Find("RequestPanel"));
    }

    [Fact]
    public void AdsLoadShowAndFallBack()
    {
        Load("Menu");
        Load("Game");
        AdManager.ShowIntersttatialAd();
        // Each scene initialises ads, the menu shows a banner, and the first interstitial may not
        // be loaded yet, hence the optional line.
        Assert.Matches("^Ads initialised.*\nBanner shown.*\nAds initialised.*\n(Interstitial shown.*\n)?$", Flush());
        AdManager.LoadInterstitial();
        AdManager.ShowIntersttatialAd();
        // The second show right after loading is expected to show nothing.
        AdManager.ShowIntersttatialAd();
        AdManager.LoadRewardedVideo();
        Assert.True(AdManager.IsRewardedVideoReady());
        AdManager.ShowRewardedVideo();
        Assert.False(AdManager.IsRewardedVideoReady());
        // A rewarded load with no fill is expected to leave an interstitial ready, since the next
        // show succeeds without its own load.
        RewardBasedVideoAd.Instance.NoFill = true;
        AdManager.LoadRewardedVideo();
        RewardBasedVideoAd.Instance.NoFill = false;
        AdManager.ShowIntersttatialAd();
        AdManager.HideBannerAdBottom();
        Load("Menu");
        Assert.Matches("^Interstitial shown.*\nRewarded video shown\nInterstitial shown.*\nBanner hidden.*\nAds initialised.*\nBanner shown.*\n$", Flush());
    }

    [Fact]
    public void UploadSendsCreditHistoryToServer()
    {
        Load("Game");
        Meet(Spawn("Coin"));
        Meet(Spawn("Coin"));
        Flush();
        // No server is listening yet, so the upload reports a refused connection.
        Assert.Contains("refused", Upload());
        using (var server = new GameServer(GameConstants.APIURL))
        {
            Assert.Contains("Form upload complete! Status Code: 200", Upload());
            // Both coin credits arrive in a single request.
            Assert.Equal(2, Regex.Matches(Assert.Single(server.Received), "\"Amount\":\"10\"").Count);
        }
    }

    string Upload()
    {
        bird.GetComponent<BirdController>().StartCoroutine(APIController.UploadData());
        // Polls up to 500 times with 10 ms sleeps, about five seconds, until the upload writes
        // anything to the log.
        for (int i = 0; i < 500 && log.ToString() == ""; i++)
        {
            Thread.Sleep(10);
            Engine.Frame();
        }
        return Flush();
    }
}
