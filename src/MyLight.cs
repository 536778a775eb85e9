/*
 * Holds a colour and tuning values; ShadowScript uses angleInfluence to offset shadows.
 */
using UnityEngine;

public class MyLight : MonoBehaviour
{
    public Color color;

    [Header("Влияние угла падения света")]
    [Range(0,1)]
    public float angleInfluence = 0.02f;

    [Header("Влияние расстояния на цвет")]
    public float distanceColorInfluence = 4;
}
