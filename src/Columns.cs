/*
 * Scores a point through GameControl whenever the bird enters this column's trigger.
 */
using UnityEngine;

public class Columns : MonoBehaviour
{

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Bird")
        {
            GameControl.instance.BirdScored();
        }
    }
}
