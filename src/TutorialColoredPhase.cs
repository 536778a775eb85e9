/*
 * Plain data pairing a grid cell position with a colour.
 */
using UnityEngine;

public class TutorialColoredPhase {
    public Vector2Int pos;

    public Color color;
    public TutorialColoredPhase(Vector2Int pos_, Color color_) {
        pos = pos_;
        color = color_;
    }
}
