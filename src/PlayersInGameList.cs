using UnityEngine;
using System.Collections.Generic;

public class PlayersInGameList : MonoBehaviour
{
	public List<Player> players;
    public static PlayersInGameList instance;
   

    void Awake()
    {
        // The newest copy to wake always becomes the shared instance, and every other copy is
        // removed below.
        instance = this;
        DontDestroyOnLoad(gameObject);

        PlayersInGameList[] ch = FindObjectsOfType<PlayersInGameList>();
        if (ch.Length > 1){
            for(int i = ch.Length-1; i>=0; i--){
                if (ch[i] != this){
                    Destroy(ch[i].gameObject);
                }
            }
        }
    }

    public void AddPlayer(Player player){
    	(this.players).Add(player);
	}
}
