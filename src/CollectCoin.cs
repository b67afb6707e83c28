/*
 * Coin pickup. When the bird touches it, the coin scores a point, adds coinAmount to the balance,
 * bumps TotalCoins, records the credit, checks coin achievements and flies off while fading.
 * Touching a column or fruit removes it at once.
 */
using UnityEngine;

public class CollectCoin : MonoBehaviour
{
    Collider2D _collider2D;
    public AudioSource coinAudio;

    void Start()
    {
        _collider2D = this.gameObject.GetComponent<Collider2D>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Bird")
        {
            if (!GameConstants.IsMute)
            {
                coinAudio.volume = GameConstants.SoundVolume;
                coinAudio.Play();
            }

            // Disabling the collider first stops the same coin from being collected twice while it
            // animates away.
            _collider2D.enabled = false;
            GameControl.instance.BirdScored();
            GameConstants.Amount += GameConstants.coinAmount;
            GameConstants.TotalCoins++;
            StartCoroutine(DBOperations.InsertCreditHistory(GameConstants.coinAmount, GameConstants.CreditTypes.Coin, GameConstants.UserEmailID));
            StartCoroutine(GameConstants.FadeOut(this.gameObject));
            StartCoroutine(GameConstants.MoveOverSpeed(this.gameObject, new Vector3(-15f, 10, 0), 5.0f));
            StartCoroutine(GameConstants.CheckCoinAcheievement());
            // Coroutines started here stop when the object is destroyed after 1 s.
            Destroy(this.gameObject, 1f);
        }
        else if (other.tag == "Piller")
        {
            Destroy(this.gameObject);
        }
        else if (other.tag == "Fruit")
        {
            Destroy(this.gameObject);
        }
    }
}
