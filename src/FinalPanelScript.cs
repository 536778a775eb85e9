/*
 * Holds award amounts for each place; Activate shows exactly one of the win or fail texts.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AwardForPlace
{
    public int exp = 100, money = 100;
}
public class FinalPanelScript : MonoBehaviour
{
    public Text place, exp, coins, winText, failText;

    public void Activate(bool isWin)
    {
        winText.gameObject.SetActive(isWin);
        failText.gameObject.SetActive(!isWin);
    }
}
