/*
 * Drives the start screen. Start retries any score left unreported, and Play preloads scene 1
 * while a simulated search for opponents runs. The scene may activate only once the search
 * callback reports 15 found, and the loading panel hides when a level loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GameCore.LeaderBoard
{
	public class FirstScene : MonoBehaviour
	{
		public GameObject pnlLoading;
		public GameObject pnlMain;
		public GameObject pnlBests;
		public Text lblSearching;

		AsyncOperation ao;

		// Use this for initialization
		void Start()
		{
			LeaderBoard.instance.ReportUnreportedScore();
		}

		public void Play()
		{
			pnlMain.SetActive(false);
			pnlBests.SetActive(false);
			pnlLoading.SetActive(true);
			ao = SceneManager.LoadSceneAsync(1);
			// Holding activation keeps the loaded scene waiting until OnFoundNewPlayer sees a
			// count of 15.
			ao.allowSceneActivation = false;
			lblSearching.text = "Waiting for other players... \t\t1/16";

			LeaderBoard.instance.SearchOtherPlayers(15, OnFoundNewPlayer, new Vector2(0.3f, 1));
		}

		void OnFoundNewPlayer(int count, string name, int level)
		{
			Debug.Log("Found " + count + "/16");
			lblSearching.text = "Waiting for other players... \t\t" + count + "/16";
			if (count >= 15) {
				ao.allowSceneActivation = true;
				lblSearching.text = "Starting";
			}
		}

		void OnLevelWasLoaded(int l)
		{
			pnlLoading.SetActive(false);
		}
	}
}
