/*
 * Offers a static helper copying anchors, anchored position and size delta from one RectTransform
 * to another and returning the target; pivot, rotation and scale are left alone.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class CopyRectTransform : MonoBehaviour
{
    public RectTransform original;
    public static RectTransform CopyRectTo(RectTransform copyTo, RectTransform rectTransform)
    {
        copyTo.anchorMin = rectTransform.anchorMin;
        copyTo.anchorMax = rectTransform.anchorMax;
        copyTo.anchoredPosition = rectTransform.anchoredPosition;
        copyTo.sizeDelta = rectTransform.sizeDelta;
        return copyTo;
    }
}
