/*
 * Builds the booster shop once at Start. It clears the container, loads the bonus prefabs, sorts
 * them by cost and creates a hidden panel for each, then reveals them in a stagger. Each panel
 * shows localized text, the cost, a copy of the bonus as its icon and an owned count read from
 * PlayerPrefs under the bonus name. OnEnable and OnDisable toggle the menu clouds and the panels'
 * visibility. BuyBonus adds one to the stored count only after coins are spent.
 */
using GameCore.Localization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopBoostersScript : MonoBehaviour
{
    [Header("Префаб панельки бонуса")]
    public UIBonusPanel bonusPanel;
    [Header("Префаб панельки бонуса")]
    public Transform bonusesContainer;
    public List<UIBonusPanel> uiPanels = new List<UIBonusPanel>();
    public float appearDelay = 0.1f;

    private void Start()
    {
        if(bonusesContainer.childCount > 0)
        {
            // Destroying from the last child to the first keeps the indexes valid.
            for(int a = bonusesContainer.childCount - 1; a >= 0; a--)
            {
                Destroy(bonusesContainer.GetChild(a).gameObject);
            }
        }

        List<BonusScript> bonuses = new List<BonusScript>(Resources.LoadAll<BonusScript>("bonusesUI"));
        bonuses.Sort((a, b) =>
        {
            if (a.cost < b.cost)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        });
        for (int a = 0; a < bonuses.Count; a++)
        {
            UIBonusPanel panel = Instantiate(bonusPanel, bonusesContainer);
            panel.nameText.text = Localizer.instance.GetText(bonuses[a].bonusName);
            panel.descText.text = Localizer.instance.GetText(bonuses[a].desc);
            panel.costText.text = bonuses[a].cost.ToString();
            // Removes the first child of bonusIcon before the bonus copy takes its place.
            Destroy(panel.bonusIcon.GetChild(0).gameObject);
            panel.bonus = Instantiate(bonuses[a], panel.bonusIcon);
            panel.bonus.gameObject.SetActive(true);

            panel.countText.text = PlayerPrefs.GetInt(panel.bonus.bonusName, 0).ToString();
            // panel is declared inside the loop, so each listener captures its own panel.
            panel.buyButton.onClick.AddListener(() =>
            {
                BuyBonus(panel);
            });
            uiPanels.Add(panel);
            panel.gameObject.SetActive(false);
        }

        StartCoroutine(ActivateWithDelayCoruetine());
    }

    public void OnEnable()
    {
        MenuScript.instance.DisableClouds();
        // On the first activation this runs before Start, while uiPanels is still empty, so only
        // the run from Start reveals anything.
        StartCoroutine(ActivateWithDelayCoruetine());
    }

    private void OnDisable()
    {
        MenuScript.instance.EnableClouds();
        for (int a = 0; a < uiPanels.Count; a++)
        {
            uiPanels[a].gameObject.SetActive(false);
        }
    }

    public IEnumerator ActivateWithDelayCoruetine()
    {
        for (int a = 0; a < uiPanels.Count; a++)
        {
            // The waits add up, so with a delay of 0.1 the panel at index 3 appears after 0 + 0.1
            // + 0.2 + 0.3 = 0.6 s.
            yield return new WaitForSeconds(appearDelay * a);
            uiPanels[a].gameObject.SetActive(true);
        }
    }

    public void BuyBonus(UIBonusPanel uiPanel)
    {
        if (ShopScript.Instance.UseCoins(uiPanel.bonus.cost))
        {
            PlayerPrefs.SetInt(uiPanel.bonus.bonusName, PlayerPrefs.GetInt(uiPanel.bonus.bonusName, 0) + 1);
            uiPanel.countText.text = PlayerPrefs.GetInt(uiPanel.bonus.bonusName, 0).ToString();
            uiPanel.Trigger("Buy");
        }
    }
}
