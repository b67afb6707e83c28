/*
 * Poison pickup. On touching the bird it adds poisonEnergy to Life, with no counter or achievement
 * check, and rises while fading until it is destroyed after 1.5 s. Touching a column removes it.
 */
using UnityEngine;

public class CollectPoison : MonoBehaviour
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

            this.gameObject.GetComponent<Collider2D>().enabled = false;
            GameConstants.Life += GameConstants.poisonEnergy;
            StartCoroutine(GameConstants.FadeOut(this.gameObject));
            // Keeps its current x and heads up to y 30, so it leaves straight upward.
            StartCoroutine(GameConstants.MoveOverSpeed(this.gameObject, new Vector3(this.gameObject.transform.position.x, 30f, 0), 8.0f));
            Destroy(this.gameObject, 1.5f);
        }
        else if (other.tag == "Piller")
        {
            Destroy(this.gameObject);
        }
    }
}
