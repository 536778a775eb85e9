/*
 * Keeps one player list that survives scene loads behind a static reference; whichever copy runs
 * Awake last stays and destroys the others.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayersInGameList : MonoBehaviour
{
	public List<Player> players;
    public static PlayersInGameList instance;
   

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);

        // Destroying another copy's GameObject also discards that copy's player list.
        PlayersInGameList[] copies = FindObjectsOfType<PlayersInGameList>();
        if (copies.Length > 1){
            for(int i = copies.Length-1; i>=0; i--){
                if (copies[i] != this){
                    Destroy(copies[i].gameObject);
                }
            }
        }
    }

    public void AddPlayer(Player player){
    	(this.players).Add(player);
	}
}
