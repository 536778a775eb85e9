/*
 * Gives any caller one public method that fires the listeners set on executedEvents in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationEvents : MonoBehaviour
{
    public UnityEvent executedEvents;

    public void Execute()
    {
        executedEvents.Invoke();
    }
}
