/*
 * Deactivates the GameObject this component sits on.
 */
using UnityEngine;

public class Disactivater : MonoBehaviour
{
    public void Disactivate()
    {
        gameObject.SetActive(false);
    }
}
