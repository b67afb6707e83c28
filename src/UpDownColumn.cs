using UnityEngine;

/// <summary>
/// Slides its object up and down between UpLimit and DownLimit at SlidingSpeed units a second,
/// starting toward UpLimit, whichever limit is higher.
/// </summary>
public class UpDownColumn : MonoBehaviour
{
    public float SlidingSpeed;
    public float UpLimit;
    public float DownLimit;

    private bool towardUp = true;

    void Update()
    {
        float target = towardUp ? UpLimit : DownLimit;
        Vector3 position = transform.position;
        position.y = Mathf.MoveTowards(position.y, target, SlidingSpeed * Time.deltaTime);
        transform.position = position;
        if (position.y == target)
        {
            towardUp = !towardUp;
        }
    }
}
