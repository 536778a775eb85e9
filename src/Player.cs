/*
 * Serializable match participant: a name, the name of a skin set and a level, built by
 * ConnectPlayer.
 */
using UnityEngine;

[System.Serializable]
public class Player
{
    public string playerName = "sample name";
    public string scinSet;
    public int level = 1;

    public Player() { }

    public Player(string playerName_, string scinSet_, int level_)
    {
        playerName = playerName_;
        scinSet = scinSet_;
        level = level_;
    }
}
