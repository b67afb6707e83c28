/*
 * Fruit pickup. On touching the bird it adds fruitEnergy to Life, counts the fruit, checks fruit
 * achievements and floats away while fading, then is destroyed after 1.7 s. Touching a column
 * removes it at once.
 */
using UnityEngine;

public class CollectFruit : MonoBehaviour
{

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Bird")
        {
            if (!GameConstants.IsMute)
            {
                this.gameObject.GetComponent<AudioSource>().volume = GameConstants.SoundVolume;
                this.gameObject.GetComponent<AudioSource>().Play();
            }

            // Disabled so the fruit cannot be eaten twice during its 1.7 s exit.
            this.gameObject.GetComponent<Collider2D>().enabled = false;
            GameConstants.Life += GameConstants.fruitEnergy;
            GameConstants.TotalFruit++;
            StartCoroutine(GameConstants.FadeOut(this.gameObject));
            StartCoroutine(GameConstants.MoveOverSpeed(this.gameObject, new Vector3(75f, 30, 0), 8.0f));
            StartCoroutine(GameConstants.CheckFruitAcheievement());
            Destroy(this.gameObject, 1.7f);
        }
        else if (other.tag == "Piller")
        {
            Destroy(this.gameObject);
        }
    }
}
