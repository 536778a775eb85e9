/*
 * Skin asset: four body-part sprites, extra sprites, a cost and an IAP-only flag.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ScinSet", menuName = "Evteren/ScinSet")]
public class ScinSet : ScriptableObject
{
    public Sprite head, body, leftLeg, rightLeg;
    public Sprite[] blowingSprites;
    public int cost;
    public bool onlyForIAP = false;
}
