/*
 * Plays the assigned clip through AudioManager each time the attached Button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[RequireComponent(typeof(Button))]
public class ButtonSound : MonoBehaviour
{
    public ValdavexAudioClip clip;
    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(()=> {
            AudioManager.instance.PlaySound(clip);
        });
    }

}
