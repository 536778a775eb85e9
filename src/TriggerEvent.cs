/*
 * Makes its collider a trigger and fires invokeEvent when an object on usingLayer enters,
 * destroying itself afterwards if consumable.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider2D))]
public class TriggerEvent : MonoBehaviour
{
    public UnityEvent invokeEvent;
    [Header("Является ли одноразовым")]
    public bool consumable = true;
    public int usingLayer = 8;

    private void Awake()
    {
        GetComponent<Collider2D>().isTrigger = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // usingLayer is a layer index, not a mask, so only exactly that layer passes.
        if(collision.gameObject.layer != usingLayer)
        {
            return;
        }

        if (invokeEvent != null)
        {
            invokeEvent.Invoke();
        }
        if (consumable)
        {
            Destroy(this.gameObject);
        }

    }
}
