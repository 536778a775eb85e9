/*
 * Fades a white image's alpha along an animation curve over flashTime seconds. It then sets that
 * image's GameObject active or inactive according to activeModeOnFinish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class FlashLight : MonoBehaviour
{
    public AnimationCurve curve;
    public Image whiteImage;
    public bool activeModeOnFinish = true;
    public float flashTime = 1;
    public IEnumerator StartCurveCoroutine()
    {
        float timer = 0;
        whiteImage.enabled = true;
        // The loop exits before normalized time reaches 1, so the curve's final key may not be
        // applied.
        while (timer < flashTime)
        {
            float normalizedTime = timer / flashTime;
            whiteImage.color = new Color(1, 1, 1, curve.Evaluate(normalizedTime));

            timer += Time.deltaTime;
            yield return null;
        }
        whiteImage.gameObject.SetActive(activeModeOnFinish);
    }

    public void StartCurve()
    {
        StartCoroutine(StartCurveCoroutine());
    }
}
