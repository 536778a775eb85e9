/*
 * Asset that groups road sprites by shape with background decorations, each limiting its random
 * rotation.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BackObject
{
    public Sprite sp;
    [Range(0,180)]
    public float maxRotationAngle = 180;
    public float GetRandomAngle()
    {
        // Random.Range over floats includes both ends, so 180 gives an angle from -180 to 180.
        return Random.Range(-maxRotationAngle, maxRotationAngle);
    }
}

[CreateAssetMenu(fileName = "RoadsSpritePack", menuName = "Evteren/RoadsSpritePack")]
public class RoadsSpritePack : ScriptableObject
{
    public Sprite twoSided, oneSided, crossroad, corner, roadT, back;
    public List<BackObject> backObjesct = new List<BackObject>();

    public int IndexOfBackObjectsSprite(Sprite sp)
    {
        for(int a = 0; a < backObjesct.Count; a++)
        {
            if(backObjesct[a].sp == sp)
            {
                return a;
            }
        }

        // An unmatched sprite, or an empty list, returns 0, the same result as a match on the
        // first entry.
        return 0;
    }
}
