using UnityEngine;

public class CloudRepeat : MonoBehaviour
{

    public float horiontalLength = 25f;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnBecameInvisible()
    {
        // Once off screen, it jumps two lengths ahead (50 by default). The ±0.5 vertical jitter
        // accumulates.
        Vector2 pos = new Vector2(horiontalLength * 2, Random.Range(-0.5f, 0.5f));
        transform.position = (Vector2)transform.position + pos;
    }
}
