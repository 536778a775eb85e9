/*
 * Supplies opponent nicknames. Each is picked from a newline-separated list loaded from a
 * TextAsset on Start, or built from alternating vowels and consonants when the list is empty or by
 * chance. GetRandomNick is the entry point, and Generate2 only logs one result.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace GameCore.LeaderBoard
{
	public class NickDB : MonoBehaviour
	{
		public TextAsset db;
		List<string> names = new List<string>();

		void Start()
		{
			if (db != null)
				ReadFromAsset(db);
		}

		public int ReadFromAsset(TextAsset asset)
		{
			names.Clear();
			string[] data = asset.text.Split('\n');

			if (data.Length < 1)
				return 0;
			for (int i = 0; i < data.Length; i++) {
				string nick = data[i].Trim();
				if (nick.Length > 0)
					names.Add(nick);
			}
			// Returns the number of raw lines, blank ones included, not the count of names kept.
			return data.Length;
		}

		public void Generate2()
		{
			Debug.Log(GetRandomNick());
		}

		string Generate()
		{
			string vowels = "aeiouy";
			string consonants = "bcdfghjklmnpqrstvwxz";
			string generateString = string.Empty;
			int length = UnityEngine.Random.Range(4, 9);

			string[] lst = { vowels, consonants };

			int index = UnityEngine.Random.Range(0, lst.Length);
			for (int i = 0; i < length; i++) {
				// Letters alternate between the two sets starting from a random one, giving a
				// length of 4 to 8. About 80% of names get a capital first letter.
				generateString += lst[index][UnityEngine.Random.Range(0, lst[index].Length)];
				index = (index + 1) % lst.Length;
			}
			if (UnityEngine.Random.Range(0, 100) < 80)
				generateString = generateString.ToUpper()[0] + generateString.Substring(1);
			return generateString;
		}

		public string GetRandomNick()
		{
			string res = string.Empty;
			string noDoubles = "aeiy";
			// With names loaded, 5 of 20 draws (25%) still use the generator. Afterwards 1 result
			// in 20 is replaced by Player plus a number.
			if (names.Count == 0 || UnityEngine.Random.Range(0, 20) < 5) {
				res = Generate();
				if (UnityEngine.Random.Range(0, 100) < 10)
					res += UnityEngine.Random.Range(0, 10000);
			} else {
				int i = UnityEngine.Random.Range(0, names.Count);
				int counter = 0;
				// Rerolls up to 10 times while the pick ends in a, e, i or y. After 10 rerolls the
				// last pick is used regardless.
				while (counter < 10 && noDoubles.Contains(names[i][names[i].Length - 1].ToString())) {
					i = UnityEngine.Random.Range(0, names.Count);
					counter++;
				}
				res = names[i];
				if (UnityEngine.Random.Range(0, 100) < 25)
					res += UnityEngine.Random.Range(0, 10000);
			}
			if (UnityEngine.Random.Range(0, 20) == 5)
				res = "Player" + UnityEngine.Random.Range(0, 1000000);
			return res;
		}

		public bool IsContain(string n)
		{
			return names.Contains(n);
		}
	}
}
