/*
 * Shows a localized tip with an optional icon whenever the object is enabled. It starts at a
 * random tip, and NextTip steps through the tips in order, wrapping to the first after the last.
 */
using UnityEngine;
using UnityEngine.UI;
using GameCore.Localization;

public class TooltipScript : MonoBehaviour {
    public float showDelay = 0.5f;
    public Tip[] tooltipKeys;
    public Text tooltipText;
    public Image tipIcon;
    int tipIndex;
    Animator anim;

    private void Awake() {
        anim = GetComponentInChildren<Animator>();
    }

    private void OnEnable() {
        SetRandomTip();
    }

    public void SetRandomTip() {
        // Integer Random.Range excludes the upper bound, so every valid index can come up.
        tipIndex = Random.Range(0, tooltipKeys.Length);
        tooltipText.text = Localizer.instance.GetText(tooltipKeys[tipIndex].key);
        UpdateSprite();
    }

    public void NextTip() {
        if (++tipIndex >= tooltipKeys.Length)
            tipIndex = 0;
        UpdateSprite();
    }

    public void UpdateSprite() {
        var tip = tooltipKeys[tipIndex];
        tooltipText.text = Localizer.instance.GetText(tip.key);
        // A tip without a sprite keeps the previous icon.
        if (tip.sp != null)
            tipIcon.sprite = tip.sp;
        anim.SetTrigger("Select");
    }
}

[System.Serializable]
public class Tip {
    public Sprite sp;
    public string key = "tip1";
}
