/*
 * Fills a leaderboard panel from two server requests: the top list first, then the local player's
 * own rank. Rows are either single Text labels in places or three-label MultiPlace rows, chosen by
 * useMulti. ParseChilds and ParseMultiChilds fill those rows from the children of parent through
 * the editor context menu. Each Show, which also runs on every enable, resets the rows to their
 * numbers, then ShowCoroutine overwrites them with the response. A request error stops the
 * coroutine with a message in yourPlace.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

namespace GameCore.LeaderBoard
{

	public class BestPlayers : MonoBehaviour
	{
		public int countPlaces = 10;
		public Text[] places;
		public bool useMulti;
		public List<MultiPlace> multiPlaces;
		public bool useSpawn = true;
		public Text yourPlace;
		public GameObject parent;

		[ContextMenu("ParseChilds")]
		public void ParseChilds()
		{
			places = parent.GetComponentsInChildren<Text>();
		}

		[ContextMenu("ParseMultiChilds")]
		public void ParseMultiChilds()
		{
			multiPlaces = new List<MultiPlace>();
			List<Transform> childs = new List<Transform>(parent.GetComponentsInChildren<Transform>());
			// Walks backwards so RemoveAt does not shift entries not yet visited, and keeps only
			// direct children of parent. GetComponentsInChildren also returns parent itself and
			// deeper descendants.
			for (int i = childs.Count - 1; i >= 0; i--) {
				if (childs[i].parent != parent.transform)
					childs.RemoveAt(i);
			}
			for (int i = 0; i < childs.Count; i++) {
				Text[] childTexts = childs[i].GetComponentsInChildren<Text>();
				// A child becomes a row only if it holds exactly three Text components, taken in
				// hierarchy order as position, name and score.
				if (childTexts.Length == 3)
					multiPlaces.Add(new MultiPlace(childTexts[0], childTexts[1], childTexts[2]));
			}
			Debug.Log(string.Format("Added {0} elements!", childs.Count));
		}

		void Start()
		{
			InitPlaces();
		}

		void OnEnable()
		{
			Show();
		}

		void InitPlaces()
		{
			if (useMulti) {
				if (multiPlaces.Count > 0) {
					for (int i = 0; i < multiPlaces.Count; i++) {
						// Resets each row to its 1-based rank, e.g. index 0 shows "1.", and clears
						// any earlier name and score.
						multiPlaces[i].SetText((i + 1) + ".", string.Empty, string.Empty);
					}
				}
			} else {
				if (places.Length > 0) {
					for (int i = 0; i < places.Length; i++) {
						places[i].text = (i + 1) + ".";
					}
				}
			}
		}

		public void Show()
		{
			gameObject.SetActive(true);
			InitPlaces();
			yourPlace.text = "Connecting to server";
			StartCoroutine(ShowCoroutine());
		}

		public IEnumerator ShowCoroutine()
		{
			if (LeaderBoard.instance.debugLog)
				Debug.Log("ShowCoroutine");
			string url = LeaderBoard.instance.GetURL("top10");
			WWW www = new WWW(url);
			yield return www;
			string resultStr = www.text;
			if (!string.IsNullOrEmpty(www.error)) {
				yourPlace.text = "Connection problem";
				www.Dispose();
				yield break;
			}
			www.Dispose();
			// The top list has one player per line as "name;score". For "Bob;120" on the first
			// line, a plain row shows "1. Bob" then two tabs and 120. A line without ';' leaves
			// the score empty.
			string[] bests = resultStr.Split('\n');
			if (useMulti) {
				// Stops at whichever runs out first, the response lines or the rows.
				for (int i = 0; i < bests.Length && i < multiPlaces.Count; i++) {
					string[] player = bests[i].Split(';');
					multiPlaces[i].SetText((i + 1) + ".", player[0], player.Length > 1 ? player[1] : string.Empty);
				}
			} else {
				for (int i = 0; i < bests.Length && i < places.Length; i++) {
					string[] player = bests[i].Split(';');
					places[i].text = (i + 1) + ". " + player[0] + "\t\t";
					if (player.Length > 1)
						places[i].text += player[1];
				}
			}


			//get your position
			string name = PlayerPrefs.GetString("Nickname");
			string[,] args = new string[,]{
				{"name", name}
			};
			url = LeaderBoard.instance.GetURL("rating", args);
			www = new WWW(url);
			yield return www;
			resultStr = www.text;
			if (!string.IsNullOrEmpty(www.error)) {
				yourPlace.text = "Connection problem";
				www.Dispose();
				yield break;
			}
			www.Dispose();
			// The rating reply is "rank;score", e.g. "7;350" shows "7. " plus the nickname, two
			// tabs and 350. Fewer than two fields shows Server error.
			string[] your = resultStr.Split(';');
			if (your.Length >= 2) {
				yourPlace.text = your[0] + ". " + name + "\t\t";
				yourPlace.text += your[1];
			} else {
				yourPlace.text = "Server error";
			}
			Debug.Log("Finish Coruetine");
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// One leaderboard row of three labels. SetText writes all three at once, so each must be
		/// assigned.
		/// </summary>
		[System.Serializable]
		public class MultiPlace
		{
			public Text position;
			public Text name;
			public Text score;

			public MultiPlace(Text position, Text name, Text score)
			{
				this.position = position;
				this.name = name;
				this.score = score;
			}

			public void SetText(string position, string name, string score)
			{
				this.position.text = position;
				this.name.text = name;
				this.score.text = score;
			}
		}
	}
}
