/*
 * Staggers the shop's IAP animations: on enable, each active animator is frozen and resumed after
 * its delay times its index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DelayedObject
{
    public Animator anim;
    public float delay = 0.1f;
}

public class ShopIAPsScript : MonoBehaviour
{
    public DelayedObject[] IAPScripts;

    private void OnEnable()
    {
        for (int a = 0; a < IAPScripts.Length; a++)
        {
            if (IAPScripts[a].anim.gameObject.activeSelf)
            {
                IAPScripts[a].anim.speed = 0;
                // An entry at index 4 with a delay of 0.1 resumes after 0.4 s. Inactive entries
                // still use up their index.
                StartCoroutine(ActivateWithDelay(IAPScripts[a].anim, IAPScripts[a].delay * a));
            }
        }
    }

    public IEnumerator ActivateWithDelay(Animator obj, float delay)
    {
        yield return new WaitForSeconds(delay);
        obj.speed = 1;
    }
}
