/*
 * Loads sound and music on/off flags from PlayerPrefs, applies them by enabling or disabling two
 * AudioSources, and toggles and saves them on request. Other scripts reach it through the static
 * instance, which Awake sets after loading. Clips play only through the sounds source and only
 * while it is enabled, so a disabled flag silences PlayOneShot calls.
 */
using UnityEngine;
using UnityEngine.Events;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;
    public AudioSource audioSourceSounds;
    public AudioSource audioSourceMusic;

    public UnityEvent switchSoundEvent;

    public bool isSoundsOn = true;
    public bool isMusicOn = true;

    void Awake()
    {
        // A newer manager replaces an existing one, destroying the old one's whole GameObject
        // rather than itself.
        if (instance != null && instance != this)
        {
            Destroy(instance.gameObject);
        }

        Init();
        instance = this;
    }

    private void OnEnable()
    {
    }

    void Start()
    {
        Init();
    }

    public void Init()
    {
        Debug.Log("Sound params loaded");
        // Missing keys default to 1, so both channels start on for a new player.
        isSoundsOn = PlayerPrefs.GetInt("isSoundsOn", 1) == 1;
        isMusicOn = PlayerPrefs.GetInt("isMusicOn", 1) == 1;

        if (audioSourceSounds != null)
        {
            audioSourceSounds.enabled = isSoundsOn;
        }
        if (audioSourceMusic != null)
        {
            audioSourceMusic.enabled = isMusicOn;
        }
    }

    public void SwitchSound()
    {
        isSoundsOn = !isSoundsOn;
        PlayerPrefs.SetInt("isSoundsOn", isSoundsOn ? 1 : 0);

        if (audioSourceSounds != null)
        {
            audioSourceSounds.enabled = isSoundsOn;
        }
    }
    public void SwitchMusic()
    {
        isMusicOn = !isMusicOn;
        PlayerPrefs.SetInt("isMusicOn", isMusicOn ? 1 : 0);

        if (audioSourceMusic != null)
        {
            audioSourceMusic.enabled = isMusicOn;
        }

        // Only the music toggle raises switchSoundEvent; SwitchSound alone raises nothing.
        switchSoundEvent.Invoke();
    }

    public void PlaySound(AudioClip clip)
    {
        if(audioSourceSounds == null || clip == null)
        {
            return;
        }

        if (audioSourceSounds.enabled)
        {
            audioSourceSounds.PlayOneShot(clip);
        }

    }
    public void PlaySound(ValdavexAudioClip valdavexClip)
    {
        if (audioSourceSounds == null || valdavexClip == null)
        {
            return;
        }

        if (audioSourceSounds.enabled)
        {
            audioSourceSounds
                .PlayOneShot(valdavexClip.clip, valdavexClip.volume);
        }
            
    }
}
