/*
 * Singleton that loads every ScinSet from the Resources folder named by scinFolder in Awake,
 * sorted by rising cost. It serves skins by index, name or at random, and maps levels to rank
 * sprites through inclusive ranges.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Rank
{
    public Vector2Int levelsRange;
    public Sprite sprite;

    public bool IsContainLevel(int level)
    {
        return level >= levelsRange.x && level <= levelsRange.y;
    }
}

public class ScinManager : MonoBehaviour
{
    public Rank[] ranks;
    public string scinFolder = "Scins";
    private List<ScinSet> scinSets = new List<ScinSet>();
    static ScinManager instance = null;

    public static ScinManager Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        instance = this;
        LoadScinSets();
    }

    public Sprite GetRandomRankSprite()
    {
        return ranks[Random.Range(0, ranks.Length)].sprite;
    }

    [ContextMenu("LoadScinSets")]
    public void LoadScinSets()
    {
        scinSets = new List<ScinSet>(Resources.LoadAll<ScinSet>(scinFolder));
        scinSets.Sort((a, b) =>
        {
            if(a.cost < b.cost)
            {
                return -1;
            }
            return 1;
        });
        Debug.Log("Loaded scin sets count = " + scinSets.Count);
    }

    public int GetScinsCount
    {
        get
        {
            return scinSets.Count;
        }
    }

    public ScinSet GetScin(int index)
    {
        // An index equal to or above the count returns null.
        if (index >= scinSets.Count)
        {
            return null;
        }
        return scinSets[index];
    }

    public ScinSet GetPlayerScin()
    {
        // An empty or unknown UsingScin value falls back to the first set, which is the cheapest
        // after sorting.
        return FindScinByName(PlayerPrefs.GetString("UsingScin", string.Empty));
    }

    public ScinSet FindScinByName(string scinName)
    {
        for (int a = 0; a < scinSets.Count; a++)
        {
            if(scinSets[a].name == scinName)
            {
                return scinSets[a];
            }
        }
        // This fallback needs at least one loaded set, or the indexer throws.
        return scinSets[0];
    }

    public Sprite GetRankSprite(int level)
    {
        return ranks[GetRank(level)].sprite;
    }
        
    /// <summary>
    /// Returns the first rank whose range holds the level; with ranges (1,5) and (6,10), level 7
    /// gives 1. No match gives 0.
    /// </summary>
    public int GetRank(int level)
    {
        for (int a = 0; a < ranks.Length; a++)
        {
            if (ranks[a].IsContainLevel(level))
            {
                return a;
            }
        }

        return 0;
    }

    public ScinSet GetRandomScin()
    {
        if(scinSets.Count == 0)
        {
            return null;
        }

        return scinSets[Random.Range(0, scinSets.Count)];
    }

    [ContextMenu("ClearPrefs")]
    public void ClearPrefs()
    {
        // This also deletes FirstTime, so MenuScript grants the starting bonuses again.
        PlayerPrefs.DeleteAll();
    }
}
