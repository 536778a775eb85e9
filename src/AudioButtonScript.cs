/*
 * Toggles sound and music together from a button and shows soundOn only while AudioManager reports
 * sounds on.
 */
using UnityEngine;

public class AudioButtonScript : MonoBehaviour
{
    public GameObject soundOn;

    private void Start()
    {
        soundOn.gameObject.SetActive(AudioManager.instance.isSoundsOn);
    }

    public void SwitchSound()
    {
        AudioManager.instance.SwitchSound();
        AudioManager.instance.SwitchMusic();
        soundOn.gameObject.SetActive(AudioManager.instance.isSoundsOn);
    }
}
