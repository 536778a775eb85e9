/*
 * Shows or hides the panel and plays open or close animator triggers; other code reaches it
 * through the static instance set in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class OptionsPanel : MonoBehaviour
{
    private Animator anim;

    public static OptionsPanel instance;
    private bool isOpened;

    // Use this for initialization
    void Awake ()
    {
        instance = this;

        anim = GetComponent<Animator>();
    }

    public void ShowPanel()
    {
        gameObject.SetActive(true);
    }

    public void HidePanel()
    {
        gameObject.SetActive(false);
    }

    public void Switch()
    {
        if (!isOpened)
            anim.SetTrigger("OpenAndroid");
        else
            anim.SetTrigger("CloseAndroid");

        // Flipped after the trigger, so isOpened records the state just requested; it starts
        // false, so the first Switch opens the panel.
        isOpened = !isOpened;
    }
}
