/*
 * Keeps one persistent instance that talks to a leaderboard web service through GET requests built
 * by GetURL. Each request carries an action, the gameKey and URL-escaped arguments. On Awake it
 * loads or creates the nickname, stored in PlayerPrefs under Nickname and mirrored in myName and
 * the NickInputField, and it fetches the current score into myScore. Score reports go through
 * ReportScore, and each report ends by refreshing myScore. Opponent names come from the service,
 * switching to NickDB's local generator once a request errors, and are collected in players, which
 * each search clears first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

namespace GameCore.LeaderBoard
{
	public class LeaderBoard : MonoBehaviour
	{
		public bool debugLog;
		public static LeaderBoard instance; //singleton

		public string gameKey = "Test"; //game identifier
		public static string url = "http://analytics.example/multiplayer/multiLeaderboard.php?action=";

		public string myName;
		public List<string> players; //names of generated opponents
		public int myScore;
		public NickDB nickDB;

		public Text lblCaution;

		public NickInputField nick;

		public UnityEvent onPlayerSearched;

		//init singleton
		void Awake()
		{
			// Only the first instance survives scene loads. Any later copy destroys its own
			// GameObject, so instance keeps pointing to the same object.
			if (instance == null) {
				instance = this;
				DontDestroyOnLoad(gameObject);
				InitNames();
			} else
				Destroy(gameObject);
		}

		void InitNames()
		{
			//init nickname. Retrive from db or generate
			myName = PlayerPrefs.GetString("Nickname", string.Empty);
			nick.SetVal(PlayerPrefs.GetString("Nickname", string.Empty));
			if (lblCaution)
				lblCaution.gameObject.SetActive(false);
			// An empty stored nickname means none exists yet. GetScoreCoroutine below is started
			// with myName as read here, before GenerateName can finish.
			if (PlayerPrefs.GetString("Nickname", string.Empty) == string.Empty)
				StartCoroutine(GenerateName());

			StartCoroutine(GetScoreCoroutine(myName, newScore => {
				myScore = newScore;
			}));
		}

		public string GetURL(string action, string[,] args = null)
		{
			// Example: action "top10" with gameKey "Test" appends "top10&game=Test" to the base
			// URL, then each argument as "&key=value".
			string url = string.Format(LeaderBoard.url + "{0}&game={1}", action, gameKey);
			return string.Format(url + "{0}", GetArgs(args));
		}

		private string GetArgs(string[,] args = null)
		{
			string result = string.Empty;
			if (args != null && args.Length > 0) {
				// Each row of args is a key and value pair. Only the value is escaped, and a null
				// value becomes empty, e.g. {"name","A B"} adds "&name=A%20B".
				for (int i = 0; i < args.GetLength(0); i++) {
					result += string.Format("&{0}={1}", args[i, 0], Uri.EscapeDataString(args[i, 1] ?? string.Empty));
				}
			}
			return result;
		}

		public IEnumerator GenerateName()
		{
			//create random name
			if (debugLog)
				Debug.Log("Generating name");
			// The service is asked to register a name from Player1000 to Player99999, since the
			// int Range upper bound is exclusive. Its response text becomes the final name, and on
			// error NickDB supplies one instead.
			string name = "Player" + UnityEngine.Random.Range(1000, 100000);
			string url = string.Format("{0}user&game={1}&name={2}", LeaderBoard.url, gameKey, name);
			WWW addUser = new WWW(url);
			yield return addUser;
			name = addUser.text;
			if (!string.IsNullOrEmpty(addUser.error)) {
				name = nickDB.GetRandomNick();
			}
			addUser.Dispose();
			nick.SetVal(name);
			PlayerPrefs.SetString("Nickname", name);
			myName = name;
		}

		/// <summary>
		/// Takes object so it can be reached through SendMessage. Only a NickInputField starts the
		/// rename.
		/// </summary>
		public void Validate(object data)
		{
			if (debugLog)
				Debug.Log("Renaming");
			if (!(data is NickInputField) || data == null)
				return;
			NickInputField inp = (NickInputField)data;
			StartCoroutine(ValidateCoroutine(inp));
		}

		public IEnumerator ValidateCoroutine(NickInputField inp)
		{
			//check for unique
			string oldName = PlayerPrefs.GetString("Nickname");
			string newName = inp.value;
			string[,] args = new string[,]{
				{"old_name", oldName},
				{"new_name", newName},
			};
			WWW proveName = new WWW(GetURL("change_name", args));
			yield return proveName;
			string resultName = proveName.text;
			// On a request error the requested name is accepted locally. Otherwise the reply is
			// the name the service granted, and a different reply means the requested one was
			// taken, so the field and the caution label show the substitute.
			if (!string.IsNullOrEmpty(proveName.error))
				resultName = newName;
			if (debugLog)
				Debug.Log("resultName = " + resultName);
			proveName.Dispose();
			if (resultName != newName) {
				inp.SetVal(resultName);
				if (lblCaution) {
					lblCaution.gameObject.SetActive(true);
					lblCaution.text = "Name " + newName + " exists. Name changed to " + resultName;
				}
			} else if (lblCaution)
				lblCaution.gameObject.SetActive(false);
			// PlayerPrefs and myName both receive the result in every branch.
			PlayerPrefs.SetString("Nickname", resultName);
			myName = resultName;
		}

		public void FindRandomPlayers()
		{
			StartCoroutine(SearchingRandomPlayers(30));
		}

		/// <summary>
		/// Picks a random entry and by default removes it, so repeated calls never return the same
		/// entry twice. players must not be empty: Range(0, 0) gives 0 and indexing then throws.
		/// </summary>
		public string GetRandomName(bool remove = true)
		{
			int i = UnityEngine.Random.Range(0, players.Count);
			string res = players[i];
			if (remove)
				players.RemoveAt(i);
			return res;
		}

		public Coroutine SearchOtherPlayers(int n, Action<int, string, int> onFound, Vector2 delayRange)
		{
			return StartCoroutine(SearchingOtherPlayers(n, onFound, delayRange));
		}

		/// <summary>
		/// Produces n names one at a time. For each it calls onFound with the running count, the
		/// name and a random level from 1 to 24, then waits a random time between delayRange.x and
		/// delayRange.y seconds. The first rating request's reply text is never read; only its
		/// error decides whether NickDB is used from the start.
		/// </summary>
		IEnumerator SearchingOtherPlayers(int n, Action<int, string, int> onFound, Vector2 delayRange)
		{
			if (players == null)
				players = new List<string>();
			else
				players.Clear();
			string name = PlayerPrefs.GetString("Nickname");

			//create and execute request
			string[,] args = new string[,]{
				{"name", name}
			};
			string url = GetURL("rating", args);
			WWW www = new WWW(url);
			yield return www;
			string resultStr = www.text;

			bool useLocalDB = false;
			if (!string.IsNullOrEmpty(www.error)) {
				//use local generator for names
				useLocalDB = true;
			}
			www.Dispose();

			//get random opponents
			while (n > 0) {
				yield return null;
				//request random name
				if (useLocalDB) {
					name = nickDB.GetRandomNick();
				} else {
					url = GetURL("rand_name", args);
					www = new WWW(url);
					yield return www;
					resultStr = www.text;
					if (!string.IsNullOrEmpty(www.error)) {
						//use local generator for names
						useLocalDB = true;
					}
					www.Dispose();
					if (useLocalDB) {
						//use local generator for names
						name = nickDB.GetRandomNick();
					} else {
						// Only the first ';'-separated field of a rand_name reply is kept as the
						// name.
						string[] result = resultStr.Split(';');
						name = result[0];
					}
				}

				players.Add(name);
				n--;
				if (onFound != null) {
					onFound(players.Count, name, UnityEngine.Random.Range(1, 25));
				}
				yield return new WaitForSeconds(UnityEngine.Random.Range(delayRange.x, delayRange.y));
			}
		}

		/// <summary>
		/// Fetches up to count names in one rand_name request, one per line. Each loop pass uses
		/// one of count attempts, so an empty name is skipped but still costs an attempt. After an
		/// error, count names come from NickDB, and the results exist only in players.
		/// </summary>
		IEnumerator SearchingRandomPlayers(int count)
		{
			if (players == null)
				players = new List<string>();
			else
				players.Clear();
			string playerName = PlayerPrefs.GetString("Nickname");

			//create and execute request
			string[,] args = new string[,]{
				{"name", playerName},
				{"count", count.ToString()}
			};
			string url = GetURL("rand_name", args);
			WWW www = new WWW(url);
			yield return www;
			string resultStr = www.text;

			bool useLocalDB = false;
			if (!string.IsNullOrEmpty(www.error)) {
				//use local generator for names
				useLocalDB = true;
			}
			www.Dispose();
			List<string> all = new List<string>(resultStr.Split('\n'));

			int _count = count;
			string name = string.Empty;
			while ((useLocalDB || all.Count > 0) && _count > 0) {
				_count--;
				if (string.IsNullOrEmpty(resultStr))
					all.Remove(resultStr);
				if (useLocalDB) {
					name = nickDB.GetRandomNick();
					players.Add(name);
				} else {
					resultStr = all[0];
					string[] result = resultStr.Split(';');
					name = result[0];
					all.RemoveAt(0);
					if (string.IsNullOrEmpty(name))
						continue;
					players.Add(name);
				}
			}
		}

		public void ReportUnreportedScore()
		{
			int score = PlayerPrefs.GetInt("UnreportedScore", 0);
			// Sends an add only for a positive stored score with a known nickname.
			if (score > 0 && !string.IsNullOrEmpty(PlayerPrefs.GetString("Nickname", string.Empty))) {
				ReportScore(PlayerPrefs.GetString("Nickname", string.Empty), score, (b) => {
					if (b) {
						//запрос выполнен - очищаем
						if (debugLog)
                            Debug.Log("OK");
						// Subtracts only the amount sent, so score added while the request was
						// pending stays for the next attempt. E.g. 50 stored and 30 reported
						// leaves 20, and a negative result clamps to 0.
						score = PlayerPrefs.GetInt("UnreportedScore", 0) - score;
						if (score < 0)
							score = 0;
						PlayerPrefs.SetInt("UnreportedScore", score);
					} else {
						//запрос не выполнен - НЕ очищаем
                        Debug.Log("Error");
                    }
				}, false);
			}
		}

		/// <summary>
		/// Добавить count очков к текущему рейтингу
		/// </summary>
		/// <param name="count"></param>
		public void AddScore(int count)
		{
			ReportScore(myName, count, null);
		}
		/// <summary>
		/// Заменить текущий рейтинг на count
		/// </summary>
		/// <param name="count"></param>
		public void SetScore(int count)
		{
			// Sends set_score only when count beats the cached myScore, e.g. myScore 120 with
			// count 100 sends nothing.
			if(count > myScore)
				ReportScore(myName, count, null, true);
		}

		public void ReportScore(string name, int score, Action<bool> onReport, bool isSet = false)
		{
            if(debugLog)
			    Debug.Log("Report " + score + " score for " + name);
			StartCoroutine(ReportScoreCoroutine(name, score, onReport, isSet));
		}

		IEnumerator ReportScoreCoroutine(string name, int score, Action<bool> onReport, bool isSet = false)
		{
			string[,] args = new string[,]{
				{"name", name},
				{"count", score.ToString()}
			};
			string url = GetURL(isSet ? "set_score" : "add_score", args);
			WWW www = new WWW(url);
			yield return www;
			if (onReport != null) {
				if (string.IsNullOrEmpty(www.error)) {
					// The service signals success with the body "0". Any other body or a network
					// error gives false.
					if (www.text.Equals("0"))
						onReport(true);
					else
						onReport(false);
				} else {
					onReport(false);
				}
			}
			// Refreshes myScore for myName, not for the name just reported, whether or not the
			// report succeeded.
			StartCoroutine(GetScoreCoroutine(myName, newScore => {
				myScore = newScore;
			}));
			www.Dispose();
		}

		IEnumerator GetScoreCoroutine(string name, Action<int> onReport)
		{
			string[,] args = new string[,]{
				{"name", name}
			};
			string url = GetURL("get_score", args);
			WWW www = new WWW(url);
			yield return www;
			if (onReport != null) {
				int result = 0;
				// A body that does not parse leaves 0, and a network error also reports 0, so
				// myScore becomes 0 after a failed fetch.
				int.TryParse(www.text, out result);
				if (string.IsNullOrEmpty(www.error))
					onReport(result);
				else
					onReport(0);
			}
			www.Dispose();
		}
	}
}
