/*
 * Holds shop-wide controls behind a singleton. It spends coins from the upper panel's balance and
 * saves the result, tints the tab buttons so the clicked one stands out, and moves IAP offers out
 * of the sale container once the sale is bought.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopScript : MonoBehaviour {

    public bool isDevBuild;

    private static ShopScript instance = null;
    public static ShopScript Instance {
        get {
            return instance;
        }
    }

    public UnityEngine.UI.Button[] buttons;
    public UnityEngine.Color inactiveColor;

    void Awake() {
        // Because the instance is set in Awake, other scripts can use Instance from their Start
        // onward.
        instance = this;
    }

    public ValdavexAudioClip buySound;

    public bool UseCoins(int number) {
        // isDevBuild skips the balance check. For example, a balance of 30 buying at 50 stores
        // -20.
        if (UpperPanelScript.instance.CollectedCoins >= number || isDevBuild) {
            UpperPanelScript.instance.CollectedCoins = UpperPanelScript.instance.CollectedCoins - number;
            PlayerPrefs.SetInt("collectedCoins", UpperPanelScript.instance.CollectedCoins);
            UpperPanelScript.instance.UpdateCoinsText();
            AudioManager.instance.PlaySound(buySound);
            return true;
        }
        return false;
    }

    public void InvokeButton(Button btn) {
        btn.onClick.Invoke();
    }

    void Start() {
        // Opens the first tab at startup through its own click handlers.
        buttons[0].onClick.Invoke();
    }

    public void ClickButton(Button btn) {
        for (int i = 0; i < buttons.Length; i++) {
            buttons[i].targetGraphic.color = (btn.transform != buttons[i].transform) ? inactiveColor : Color.white;
        }
    }
    public GridScalar IapsSaleContainer;
    public GridScalar IapsContainer;
    public List<IAPScript> containerChildrens;
    /// <summary>
    /// Invokes when sale buyed
    /// </summary>
    public void SaleBuyed() {
        // Only active offers move into the regular container. That container is then re-laid out,
        // and after that the sale container is removed.
        for (int i = 0; i < containerChildrens.Count; i++) {
            if (containerChildrens[i].gameObject.activeSelf)
                containerChildrens[i].transform.parent = IapsContainer.transform;
            
        }
        IapsContainer.Adapt();
        if(IapsSaleContainer!=null)
            Destroy(IapsSaleContainer.gameObject);
    }
}
