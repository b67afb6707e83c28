/*
 * Player control for the bird. Each tap spends energy through Timer and gives an upward push, and
 * the bird dies on any collision or when Timer.CheckLife refuses a tap. Death plays sounds, tells
 * GameControl, charges an extra energy cost and shows an interstitial a second later; Start
 * preloads that interstitial after ten seconds. Trigger contacts here only drive the floating
 * point text, and PlayPaused flips both the time scale and the shared paused flag.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BirdController : MonoBehaviour
{

    public float upForce;
    public Text GameOverText;
    public Text TapToResetText;
    public Sprite PlaySprite;
    public Sprite PauseSprite;
    public Text PointAnimText;

    private bool isDead = false;
    private Animator anim;
    private Rigidbody2D rb2d;

    private AudioSource[] birdAudios;
    private AudioSource birdFly;
    private AudioSource birdDies;
    private AudioSource gameOver;

    void Start()
    {
        anim = GetComponent<Animator>();
        rb2d = GetComponent<Rigidbody2D>();
        birdAudios = GetComponents<AudioSource>();
        // Needs at least three AudioSource components on this object, in this order: flap, death,
        // game over.
        birdFly = birdAudios[0];
        birdDies = birdAudios[1];
        gameOver = birdAudios[2];

        StartCoroutine(ExecuteAfterTime(true, time: 10f));
    }

    void Update()
    {
        if (!isDead)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (Timer.CheckLife(GameConstants.birdFlapLife))
                {
                    anim.SetTrigger("Fly");
                    // Clearing the velocity first makes every flap give the same lift, whether the
                    // bird was rising or falling.
                    rb2d.velocity = Vector2.zero;
                    rb2d.AddForce(new Vector2(0, upForce));

                    if (!GameConstants.IsMute)
                    {
                        birdFly.volume = GameConstants.SoundVolume;
                        if (!birdFly.isPlaying)
                        {
                            birdFly.Play();
                        }
                    }

                    Timer.DeductLife(GameConstants.birdFlapLife);
                }
                else
                {
                    // A tap without enough energy ends the run as an energy-down death.
                    BirdDied(true);
                }
            }
        }
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        // The guard stops a dead bird that is still touching colliders from dying again and being
        // charged twice.
        if (!isDead)
        {
            BirdDied(isEnergyDown: false);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Coin")
        {
            PointAnimText.color = Color.blue;
            PointAnimText.text = "+" + GameConstants.coinAmount;          
        }
        else if(other.tag == "Fruit")
        {
            PointAnimText.color = Color.blue;
            PointAnimText.text = "+" + GameConstants.fruitEnergy;
        }
        else if(other.tag == "Poison")
        {            
            PointAnimText.color = Color.red;
            // No plus sign is added, so the poison value shows exactly as stored.
            PointAnimText.text = "" + GameConstants.poisonEnergy;
        }
        else
        {
            // Any other trigger clears the text, yet the fade and rise below still start.
            PointAnimText.text = string.Empty;
        }

        // Places the text over the bird's screen position, then hands it to the GameConstants fade
        // and move coroutines, aimed 100 units higher.
        PointAnimText.transform.position = Camera.main.WorldToScreenPoint(gameObject.transform.position);
        StartCoroutine(GameConstants.UIFadeOut(PointAnimText));        
        StartCoroutine(GameConstants.MoveOverSeconds(PointAnimText, PointAnimText.transform.position + new Vector3(0, 100, 0), 1.0f));
    }

    void BirdDied(bool isEnergyDown)
    {
        // Only the energy-down case rewrites the game-over texts and plays the extra game-over
        // sound; collision deaths leave the texts as they are.
        if (isEnergyDown)
        {
            GameOverText.text = "Energy Down";
            TapToResetText.text = "Try after sometime";
            if (!GameConstants.IsMute)
            {
                gameOver.volume = GameConstants.SoundVolume;
                gameOver.Play();
            }
        }

        if (!GameConstants.IsMute)
        {
            birdDies.volume = GameConstants.SoundVolume;
            if (!birdDies.isPlaying)
            {
                birdDies.Play();
            }
        }

        rb2d.velocity = Vector2.zero;
        isDead = true;
        anim.SetTrigger("Die");
        GameControl.instance.BirdDied();

        Timer.DeductLife(GameConstants.birdDieLife);

        // The default arguments show the interstitial after one second.
        StartCoroutine(ExecuteAfterTime());
    }

    IEnumerator ExecuteAfterTime(bool isLoad = false, float time = 1)
    {  
        yield return new WaitForSeconds(time);

        if (isLoad)
        {
            AdManager.LoadInterstitial();
        }
        else
        {
            AdManager.ShowIntersttatialAd();
        }
    }

    public void PlayPaused(Button btnPlayPause)
    {
        if (GameControl.instance.paused)
        {
            Time.timeScale = 1;
            GameControl.instance.paused = false;
            rb2d.bodyType = RigidbodyType2D.Dynamic;
            btnPlayPause.GetComponent<Image>().sprite = PauseSprite;
        }
        else
        {
            Time.timeScale = 0;
            GameControl.instance.paused = true;
            rb2d.velocity = Vector2.zero;
            // With the velocity zeroed and the body kinematic, gravity and forces no longer move
            // the bird while paused; the other branch restores Dynamic.
            rb2d.bodyType = RigidbodyType2D.Kinematic;
            btnPlayPause.GetComponent<Image>().sprite = PlaySprite;
        }
    }
}
