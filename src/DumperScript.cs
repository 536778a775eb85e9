/*
 * Plays the dump animation and sound when a 2D collider enters the trigger or the object is
 * clicked, and remembers entering characters until Dump flips them.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class DumperScript : MonoBehaviour
{
    private Animator anim;
    public ValdavexAudioClip dumpSound;
    public float rotateCharSpeed = 10f;
    private System.Collections.Generic.List<Charackter> dumpingCharackters = new System.Collections.Generic.List<Charackter>();

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Charackter charackter = collision.GetComponent<Charackter>();
        anim.SetTrigger("Dump");
        GameManager.Instance.PlaySound(dumpSound, charackter);
        // Colliders without a Charackter still trigger the animation and sound but are not queued.
        if (charackter != null)
            dumpingCharackters.Add(charackter);
    }
    private void OnMouseDown()
    {
        anim.SetTrigger("Dump");
    }
    public void Dump()
    {
        for (int i = 0; i < dumpingCharackters.Count; i++)
        {
            // Each queued character is turned by 180 at rotateCharSpeed.
            dumpingCharackters[i].Rotate(180, rotateCharSpeed, true, false);
        }
        // Clearing keeps a later Dump from flipping the same characters again.
        dumpingCharackters.Clear();
    }
}
