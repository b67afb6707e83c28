/*
 * Acts as the scene files: the sceneLoaded handler builds the Menu scene for the name "Menu" and
 * the Game scene for any other name. It wires the game's scripts together through public fields,
 * private fields set by reflection, and button listeners. LoadScene destroys every live object
 * before raising sceneLoaded, so each build starts from an empty scene, and GameControl's reload
 * of the active scene rebuilds Game in full. Column, coin, fruit and poison objects are taken out
 * of the live list with Engine.Asset, so they run no scripts and serve only as originals for
 * Instantiate. Touch stands in for physics contacts in Program's hit action.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part of the game: builds the Menu and Game scenes from the game's scripts, as the
/// scene files would, each time SceneManager loads one, and delivers physics contacts.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Call this once: each call adds another handler, and the scene would then be built once per
    /// handler.
    /// </summary>
    public static void Register()
    {
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "Menu")
            {
                Menu();
            }
            else
            {
                // Every name but "Menu" builds the Game scene.
                Game();
            }
        };
    }

    /// <summary>
    /// The bird meets another object: both get the trigger, or for a column or the ground the
    /// collision, as the physics engine would send it.
    /// </summary>
    public static void Touch(GameObject bird, GameObject other)
    {
        // Columns and ground get a collision with an empty Collision2D. Every other tag gets a
        // trigger, and each side receives the other side's collider.
        if (other.tag == "Piller" || other.tag == "Ground")
        {
            bird.SendMessage("OnCollisionEnter2D", new Collision2D());
            other.SendMessage("OnCollisionEnter2D", new Collision2D());
        }
        else
        {
            bird.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());
            other.SendMessage("OnTriggerEnter2D", bird.GetComponent<Collider2D>());
        }
    }

    static void Menu()
    {
        // LoadScene has already destroyed the previous scene's Ads, so one Ads object exists per
        // scene.
        new GameObject("Ads", typeof(AdInitializer), typeof(AdManager));
        var bar = new GameObject("CoinBar", typeof(CoinBar)).GetComponent<CoinBar>();
        // coinfullImage and coinText are private, so they are set through Serialize.
        Serialize(bar, "coinfullImage", Make<Image>("CoinFill", bar.gameObject));
        Serialize(bar, "coinText", Make<Text>("CoinText", bar.gameObject));

        var countDown = new GameObject("CountDown", typeof(CountDownTimer)).GetComponent<CountDownTimer>();
        var spinTimer = new GameObject("SpinTimer");
        countDown.hoursText = Make<Text>("Hours", spinTimer);
        countDown.minutesText = Make<Text>("Minutes", spinTimer);
        countDown.secondsText = Make<Text>("Seconds", spinTimer);
        // Spin gets no listener here and sits at the root, not under SpinTimer.
        countDown.SpinButton = Button("Spin", null, null);

        var check = new GameObject("StartUp", typeof(CheckInternetAvailibility)).GetComponent<CheckInternetAvailibility>();
        check.WarningPanel = new GameObject("WarningPanel");
        check.RequestPanel = new GameObject("RequestPanel");
        // The close buttons are children of their panels, so once a panel is inactive, Find skips
        // the button and a click on it is refused.
        Button("CloseWarning", check.WarningPanel, check.CloseWarningPanel);
        Button("CloseRequest", check.RequestPanel, check.CloseRequestPanel);
        check.WarningPanel.SetActive(false);
        check.RequestPanel.SetActive(false);

        // Loading Game destroys every Menu object, this button included, before the Game scene is
        // built.
        Button("Play", null, () => SceneManager.LoadScene("Game"));
    }

    static void Game()
    {
        new GameObject("Ads", typeof(AdInitializer), typeof(AdManager));
        // Made before the bird, so the tap that ends a run is not also the tap that restarts it.
        var control = new GameObject("GameControl", typeof(GameControl)).GetComponent<GameControl>();
        control.scoreText = Make<Text>("ScoreText", null);
        control.scoreText.text = "Score: 0";
        // Holds the game-over texts made below, so hiding it hides them too.
        control.gameOverText = new GameObject("GameOver");

        // Of the three AudioSources, GetComponent always returns the first. The tag "Bird" and the
        // collider let Touch and Hit deal with it.
        var bird = new GameObject("Bird", typeof(Rigidbody2D), typeof(Animator), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(Collider2D), typeof(BirdController)) { tag = "Bird" };
        var controller = bird.GetComponent<BirdController>();
        controller.upForce = 200;
        controller.GameOverText = Make<Text>("GameOverText", control.gameOverText);
        controller.TapToResetText = Make<Text>("TapToResetText", control.gameOverText);
        (controller.GameOverText.text, controller.TapToResetText.text) = ("Game Over", "Tap to play again");
        // Hidden after the texts are parented, since BirdDied shows the whole group at once.
        control.gameOverText.SetActive(false);
        controller.PointAnimText = Make<Text>("PointText", null);
        (controller.PlaySprite, controller.PauseSprite) = (new Sprite { name = "Play" }, new Sprite { name = "Pause" });
        var pause = Button("PauseButton", null, null);
        pause.GetComponent<Image>().sprite = controller.PauseSprite;
        // The listener is added after creation so that it can pass the button itself to
        // PlayPaused.
        pause.onClick.AddListener(() => controller.PlayPaused(pause));

        // The "Ground" tag makes a hit on it a collision. Hit picks the nearest ground by x, and
        // it sits at x = 0.
        new GameObject("Ground", typeof(Collider2D)) { tag = "Ground" }.transform.position = new Vector3(0, -4.5f, 0);
        new GameObject("Cloud", typeof(SpriteRenderer), typeof(CloudRepeat));

        var pool = new GameObject("ColumnPool", typeof(ColumPool)).GetComponent<ColumPool>();
        pool.columnPrefab = new GameObject("Column");
        // The "Piller" tag makes a hit on a pipe a collision, while the "Gap" child below is met
        // as a trigger. A tag also gives each of them a collider, which Hit needs.
        Make<UpDownColumn>("TopPipe", pool.columnPrefab, "Piller").transform.position = new Vector3(0, 4, 0);
        Make<UpDownColumn>("BottomPipe", pool.columnPrefab, "Piller").transform.position = new Vector3(0, -4, 0);
        Make<Columns>("Gap", pool.columnPrefab, "Gap");
        pool.coinPrefab = Prefab<CollectCoin>("Coin");
        // Given the prefab's only AudioSource, so copies of the coin keep a reference to their own
        // source after Instantiate.
        pool.coinPrefab.GetComponent<CollectCoin>().coinAudio = pool.coinPrefab.GetComponent<AudioSource>();
        pool.fruitPrefab = Prefab<CollectFruit>("Fruit");
        pool.poisonPrefab = Prefab<CollectPoison>("Poison");
        // Must run after the pipes and the gap are attached, because Asset removes the object
        // together with its current children from the live list.
        Engine.Asset(pool.columnPrefab);
    }

    static GameObject Prefab<T>(string tag) where T : MonoBehaviour
    {
        // The tag equals the name, so "hit Coin", "hit Fruit" and "hit Poison" find the copies.
        // Instantiate keeps the tag and renames root copies with "(Clone)".
        var prefab = new GameObject(tag, typeof(SpriteRenderer), typeof(AudioSource), typeof(Collider2D), typeof(T)) { tag = tag };
        Engine.Asset(prefab);
        return prefab;
    }

    // An object with a component of type T; a tagged one has a collider too.
    static T Make<T>(string name, GameObject parent, string tag = null) where T : Component
    {
        // Without a tag, the object gets only T and the tag "Untagged". With a tag, it also gets a
        // Collider2D, which Hit requires.
        var made = new GameObject(name, tag == null ? new[] { typeof(T) } : new[] { typeof(T), typeof(Collider2D) }) { tag = tag ?? "Untagged" };
        // A null parent leaves it at the root. The parent setter keeps the world position, so
        // positions set afterwards are world positions.
        made.transform.parent = parent?.transform;
        return made.GetComponent<T>();
    }

    static Button Button(string name, GameObject parent, Action click)
    {
        var button = Make<Button>(name, parent);
        // The Image holds the sprite that PauseButton swaps. ButtonSound plays through the added
        // AudioSource.
        button.gameObject.AddComponent<Image>();
        button.gameObject.AddComponent<AudioSource>();
        button.gameObject.AddComponent<ButtonSound>();
        if (click != null)
        {
            button.onClick.AddListener(click);
        }
        return button;
    }

    /// <summary>
    /// Sets a private [SerializeField] field, as the scene file's values would.
    /// </summary>
    static void Serialize(object target, string field, object value)
    {
        // A misspelt field name makes GetField return null, and SetValue then throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
