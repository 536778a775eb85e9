/*
 * Runs the pre-match screen. It fills the booster panels from prefabs in Resources, lets the
 * player arm at most one booster, and counts down to the start. When time runs out it waits for
 * the screen flash and lands every spawned character through Trooper.StartLand. It then spends one
 * unit of the armed booster, starts the game and destroys the menu. activatedBooster carries the
 * choice from the panel clicks to the end of the countdown and is saved under "UsingBooster", with
 * -1 meaning none.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class StartGameManager : MonoBehaviour {

    public GameObject menu;
    public Transform startGamePanel;

    [Header("Осветление экрана")]
    public FlashLight flash;

    public Transform boostersContainer;
    UIBonusPanel[] boostersUIPanels;
    public static StartGameManager instance;
    public Animator emergencyPanel;
    public GameObject emergencyOn, emergencyOff;

    [Header("Обратный отсчет")]
    public Text countdownText;

    [Header("Нужен ли выбор бустера")]
    public bool isNeedShowBoosterChooser = true;
    /// <summary>
    /// -1 means no booster. Any other value is an index into boostersUIPanels.
    /// </summary>
    public int activatedBooster = -1;

    public float appearBonusesDelay = 0.2f;
    public float secondsBeforeStart = 10;

    void Awake() {
        instance = this;
        // The panel stays hidden until ShowStartScreen runs.
        startGamePanel.gameObject.SetActive(false);
    }

    public void ShowStartScreen() {
        if (isNeedShowBoosterChooser)
            startGamePanel.gameObject.SetActive(true);
        var bonuses = new List<BonusScript>(Resources.LoadAll<BonusScript>("bonusesUI"));
        boostersUIPanels = boostersContainer.GetComponentsInChildren<UIBonusPanel>();
        bool hasBoosters = false;
        for (int i = 0; i < boostersUIPanels.Length; i++) {
            var panel = boostersUIPanels[i];
            // Any previous icon is destroyed first, so repeat calls don't stack icons.
            if (panel.bonusIcon.childCount > 0) {
                Destroy(panel.bonusIcon.GetChild(0).gameObject);
            }
            // Panel i gets the i-th prefab loaded from bonusesUI, so that folder needs at least as
            // many prefabs as there are panels.
            panel.bonus = Instantiate(bonuses[i], panel.bonusIcon);
            panel.bonus.gameObject.SetActive(true);
            // The owned count is stored in PlayerPrefs under the bonus's name.
            int boosterCount = PlayerPrefs.GetInt(panel.bonus.bonusName, 0);
            panel.countText.text = boosterCount + "";
            if (boosterCount > 0)
                hasBoosters = true;
            // Each listener gets its own copy of the index. The closure also fixes boosterCount as
            // read now, so a panel with zero stock never arms.
            int index = i;
            panel.buyButton.onClick.AddListener(() => {
                if (boosterCount > 0) {
                    ActivateBooster(index);
                }
            });
            panel.Disactivate();
            panel.gameObject.SetActive(false);
        }
        emergencyOn.gameObject.SetActive(hasBoosters);
        emergencyOff.gameObject.SetActive(!hasBoosters);
        StartCoroutine(AppearBonusesCoruetine());

        var charackters = MapGenerator.Instance.SpawnedCharackters;
        for (int i = 0; i < charackters.Count; i++) {
            // Spawned characters are hidden while the start screen is up.
            charackters[i].gameObject.SetActive(false);
        }
        StartCoroutine(CountdownCoruetine());
    }

    /// <summary>
    /// Only one booster can be armed at a time. Clicking the armed booster disarms it and sets
    /// index to -1, and clicking any other panel arms it and disarms the rest. The emergency panel
    /// hides while a booster is armed and shows when none is.
    /// </summary>
    public void ActivateBooster(int index) {
        for (int i = 0; i < boostersUIPanels.Length; i++) {
            if (i == index) {
                if (!boostersUIPanels[i].IsActivated) {
                    boostersUIPanels[i].Activate();
                }
                else {
                    boostersUIPanels[i].Disactivate();
                    index = -1;
                }
                boostersUIPanels[i].Select();
            }
            else {
                boostersUIPanels[i].Disactivate();
            }
        }
        activatedBooster = index;
        if (activatedBooster >= 0)
            emergencyPanel.SetTrigger("Hide");
        else
            emergencyPanel.SetTrigger("Show");
    }

    IEnumerator AppearBonusesCoruetine() {
        for (int i = 0; i < boostersUIPanels.Length; i++) {
            boostersUIPanels[i].gameObject.SetActive(true);
            yield return new WaitForSeconds(appearBonusesDelay);
        }
    }

    public IEnumerator CountdownCoruetine() {
        float timer = secondsBeforeStart;
        while (timer > 0) {
            timer -= Time.deltaTime;
            var t = System.TimeSpan.FromSeconds(timer);
            // Shows the remaining time as mm:ss. For example, 75.4 s left gives 01:15.
            countdownText.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
            yield return null;
        }

        // Landing waits until the flash coroutine has finished.
        yield return StartCoroutine(flash.StartCurveCoroutine());

        BusTrooper.instance.DisantImmediate();
        var charackters = MapGenerator.Instance.SpawnedCharackters;
        for (int i = 0; i < charackters.Count; i++) {
            charackters[i].GetComponent<Trooper>().StartLand();
        }
        PlayerPrefs.SetInt("UsingBooster", activatedBooster);
        // Spends one unit of the armed booster. For example, a stored count of 3 becomes 2.
        if (activatedBooster > -1) {
            string bonusName = boostersUIPanels[activatedBooster].bonus.bonusName;
            PlayerPrefs.SetInt(bonusName, PlayerPrefs.GetInt(bonusName, 0) - 1);
        }
        startGamePanel.gameObject.SetActive(false);
        BusTrooper.instance.gameManager.transform.parent.gameObject.SetActive(true);
        GameManager.Instance.StartGame(true);
        Destroy(menu.gameObject);
    }
}
