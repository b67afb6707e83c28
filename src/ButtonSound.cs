/*
 * Plays this object's AudioSource at the global volume whenever its Button is clicked, unless
 * sound is muted; playOnAwake is turned off so it sounds only on clicks.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour
{
    AudioSource _audio;
    // Use this for initialization
    void Start()
    {
        _audio = this.gameObject.GetComponent<AudioSource>();
        _audio.playOnAwake = false;

        this.gameObject.GetComponent<Button>().onClick.AddListener(() => { PlaySound(); });
    }

    void PlaySound()
    {
        if (!GameConstants.IsMute)
        {
            _audio.volume = GameConstants.SoundVolume;
            _audio.Play();
        }
    }
}
