/*
 * Fades a sprite's alpha along dissolveCurve over dissolveTime seconds, then destroys the object;
 * it can start itself when enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DissolveObject : MonoBehaviour
{
    public SpriteRenderer rend;
    public AnimationCurve dissolveCurve;
    public float dissolveTime = 1;
    public bool startDissolveOnEnabled = false;

    bool isDissolve = false;

    private void OnEnable()
    {
        if (startDissolveOnEnabled)
        {
            Dissolve();
        }
    }

    public void Dissolve()
    {
        if (!isDissolve)
        {
            StartCoroutine(DissolvingCoruetine());
        }
    }

    IEnumerator DissolvingCoruetine()
    {
        // Set at once, since StartCoroutine runs up to the first yield, so repeated Dissolve calls
        // start no second fade.
        isDissolve = true;
        float timer = 0;

        while (timer < dissolveTime)
        {
            timer += Time.deltaTime;
            float normalizedTime = timer / dissolveTime;
            rend.color = new Color(rend.color.r, rend.color.g, rend.color.b, dissolveCurve.Evaluate(normalizedTime));

            yield return null;
        }

        Destroy(gameObject);
    }
}
