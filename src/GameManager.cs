/*
 * Runs one match's HUD and outcome. Assigning PlayerController calls Prepare, rebinds the shoot,
 * turn and booster buttons to that character, and subscribes the HUD to its ammo, roulette and
 * kill events. Start wires SmbdKilled into the characters' death callbacks, fills leaderboard
 * placeholders, counts players and either waits for BusTrooper or calls StartGame. Each death
 * decrements playersCount, which then serves as the victim's zero-based place. When the player
 * dies or is last alive, Final stores rewards and schedules the killer camera and the final panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Backing field for PlayerController; UpdateUIAmmunition, UpdateScores and Update skip their
    /// work while it is null.
    /// </summary>
    private Charackter playerController;

    public UnityEvent setPlayerEvent;

    [Header("Канвас")]
    public Canvas canvas;

    [Header("Геймплейный UI")]
    public GameObject gameplayUI;

    [Header("Контейнер ников")]
    public Transform playersNicksContainer;

    [Header("Префаб ника игрока")]
    public charackterGameUIpanelScript playerNickPrefab;

    [Header("Контейнер всех бонусов")]
    public Transform bonusUIContainer;

    /// <summary>
    /// Prepare fills this with one hidden instance per prefab under Resources/bonusesUI; roulette
    /// indices select entries here, so they must stay below its count.
    /// </summary>
    public List<BonusScript> bonuses = new List<BonusScript>();

    [Header("Сколько рулетка крутится")]
    public float rouletTime = 3f;
    [Header("Рулеточная курва")]
    public AnimationCurve roulettCurve;

    [Header("Кнопка бустеров")]
    public Button boosterButton;

    [Header("Иконка выбранного бонуса")]
    public Image bonusIcon;
    private Animator bonusIconAnim;
    /// <summary>
    /// Replaced in Prepare by the real length of the Change clip; RouletChanged divides it by the
    /// step time to get the animator speed.
    /// </summary>
    private float bonusSpriteChangeTime = 1f;

    [Header("Иконка зоны")]
    public Sprite killZoneSprite;

    [Header("Спрайт дебаффа")]
    public Sprite debuffProgressSprite;

    [Header("Кнопка выстрела")]
    public Button shootBtn;
    [Header("Кнопка поворот влево")]
    public Button turnLeftBtn;
    [Header("Кнопка поворот вправо")]
    public Button turnRightBtn;

    [Header("Время на которое кнопки становятся не активными после поворота")]
    public float disactivateRotateButtonsTime = 0.1f;

    [Header("Контейнер баллонов")]
    public Transform uiBarrelsContainer;

    [Header("Контейнер активных бонусов")]
    public Transform activeBonusContainer;

    [Header("Префаб активного бонуса")]
    public ActiveBonusUIScript activeBonusPrefab;

    /// <summary>
    /// Tracks instances made by AddActiveUIBonus so RemoveActiveBonus can drop them.
    /// </summary>
    private List<ActiveBonusUIScript> activeUIBonuses = new List<ActiveBonusUIScript>();

    /// <summary>
    /// One Animator per ammo barrel under uiBarrelsContainer, in hierarchy order; index a shows
    /// whether ammo slot a is filled.
    /// </summary>
    private Animator[] barrelsAnim;

    [Header("Префаб пузыря")]
    public Coin bubblePrefab;
    [Header("Количество пузырьков")]
    public int bubblesCount = 5;
    [Header("Задержка пузыриков")]
    public float bubblesDelay = 0.1f;
    [Header("Скорость пузыриков")]
    public float bubblesSpeed = 5f;

    [Header("Частицы ускорения")]
    public ParticleSystem speedEffect;

    [Header("Время жизни в смертельной зоне")]
    public float liveTimeInDeathZone = 5f;

    private bool speedEffectEnabled;

    [Header("Через сколько показать киллера")]
    public float showKillerDelay = 0.2f;
    [Header("Через сколько показать финальную панель")]
    public float finalPanelDelay = 1f;
    private Charackter playerKiller;

    /// <summary>
    /// Players still alive. After a death it equals the victim's zero-based place: with 10 players,
    /// the first death leaves 9, so row 9 and place 10.
    /// </summary>
    private int playersCount;
    [Header("Количество игроков текст")]
    public Text playersCountText;
    /// <summary>
    /// Set by Final, so rewards and the final panel are issued only once per match.
    /// </summary>
    private bool showFinalPanel;

    [Header("Опыт за убийство")]
    public int expForKill;
    [Header("Деньги за убийство")]
    public int moneyForKill;
    [Header("Очки персонажа текст")]
    public Text scoresText;

    [Header("Количество игр для новичка")]
    public int noobModeGamesCount = 10;
    [Header("Количество игр когда боты полные нубасы")]
    public int playWithFoolsGamesCount = 5;
    [Range(0, 1)]
    public float noobIIPower = 0.2f;
    [Header("Сила \"интеллекта\" врагов")]
    [Range(0, 1)]
    public float IIPower = 1f;

    /// <summary>
    /// Assigned in Prepare rather than Awake, so Instance stays null until a player controller is
    /// set.
    /// </summary>
    private static GameManager instance;

    [Header("Финальный экран")]
    public FinalPanelScript finalPanel;
    [Header("Финальный экран обучения")]
    public Transform finalTutorialPanel;
    [Header("Контейнер топа игроков")]
    public Transform finalPanelContainer;
    /// <summary>
    /// Leaderboard rows found under finalPanelContainer in Start; row i stands for place i + 1.
    /// </summary>
    private playerUIPanel[] finalPanels;
    [Header("Награда за места")]
    public AwardForPlace[] awardsForPlace;

    [Header("Менеджер звука")]
    public AudioManager gameAudioManager;
    [Header("Звук только для игрока")]
    public bool soundOnlyForPlayer = true;

    public FlashLight flashLight;

    public Charackter PlayerController
    {
        get
        {
            return playerController;
        }

        set
        {
            // Prepare runs first so barrelsAnim and bonusIconAnim exist before UpdateUIAmmunition
            // and the roulette handlers use them.
            Prepare();

            playerController = value;
            shootBtn.interactable = playerController.IsCanShoot;
            boosterButton.gameObject.SetActive(playerController.CurrentSelectedBonus > -1);

            // RemoveAllListeners keeps each button bound only to the newest character when the
            // property is set again.
            shootBtn.onClick.RemoveAllListeners();
            shootBtn.onClick.AddListener(() =>
            {
                playerController.Shoot();
            });

            turnLeftBtn.onClick.RemoveAllListeners();
            turnLeftBtn.onClick.AddListener(() =>
            {
                StartCoroutine(DisableButtonForAtime(turnLeftBtn));
                playerController.Rotate(90, playerController.selfRotationSpeed);
            });
            turnRightBtn.onClick.RemoveAllListeners();
            turnRightBtn.onClick.AddListener(() =>
            {
                StartCoroutine(DisableButtonForAtime(turnRightBtn));
                playerController.Rotate(-90, playerController.selfRotationSpeed);
            });

            boosterButton.onClick.RemoveAllListeners();
            boosterButton.onClick.AddListener(() =>
            {
                playerController.UseBooster(true);
            });

            playerController.shootEvent.AddListener(() =>
            {
                UpdateUIAmmunition(false);
            });
            playerController.giveBarrelEvent.AddListener(() =>
            {
                UpdateUIAmmunition(true);
            });
            // These two are plain delegate assignments, so they replace any earlier handler,
            // unlike the AddListener subscriptions around them.
            playerController.rouletChangedEvent = RouletChanged;
            playerController.rouletFinish = RouletFinish;
            PlayerController.rouletStarted.AddListener(RouletStarted);
            PlayerController.bonusUsedEvent.AddListener(BonusActivated);
            PlayerController.killEvent.AddListener(UpdateScores);

            // Syncs the barrel icons with the new character's ammo without launching the bubble
            // effect.
            UpdateUIAmmunition(false);

            if (setPlayerEvent != null)
            {
                setPlayerEvent.Invoke();
            }
        }
    }

    /// <summary>
    /// Blocks a turn button for disactivateRotateButtonsTime seconds (0.1 s by default) after a
    /// press, so repeated taps cannot start turns faster than that.
    /// </summary>
    public IEnumerator DisableButtonForAtime(Button button)
    {
        button.interactable = false;
        yield return new WaitForSeconds(disactivateRotateButtonsTime);
        button.interactable = true;
    }

    /// <summary>
    /// Shows the booster button but keeps it unclickable, and hides every bonus entry until
    /// RouletFinish ends the spin.
    /// </summary>
    public void RouletStarted()
    {
        boosterButton.gameObject.SetActive(true);
        bonusIcon.gameObject.SetActive(true);
        boosterButton.interactable = false;

        for (int a = 0; a < bonuses.Count; a++)
        {
            bonuses[a].gameObject.SetActive(false);
        }
    }

    private int currentSelectedBonus = -1;

    public int CurrentSelectedBonus
    {
        get
        {
            return currentSelectedBonus;
        }
    }

    /// <summary>
    /// Scales the icon animation so one Change cycle lasts exactly the step time: a 1 s clip with
    /// time 0.25 plays at speed 4.
    /// </summary>
    public void RouletChanged(int currentSelectedBonus_, float time)
    {
        this.currentSelectedBonus = currentSelectedBonus_;
        bonusIconAnim.speed = bonusSpriteChangeTime / time;
        bonusIconAnim.SetTrigger("Change");
    }

    /// <summary>
    /// The index must be a valid bonuses position, since ChangeRouletSprite reads
    /// bonuses[currentSelectedBonus].
    /// </summary>
    public void RouletFinish(int currentSelectedBonus_)
    {
        this.currentSelectedBonus = currentSelectedBonus_;
        boosterButton.gameObject.SetActive(true);
        bonusIcon.gameObject.SetActive(true);
        boosterButton.interactable = true;
        bonusIconAnim.SetTrigger("Finish");
        ChangeRouletSprite();
    }

    public void BonusActivated()
    {
        // Hides the booster button once the character reports no selected bonus (negative index).
        boosterButton.gameObject.SetActive(playerController.CurrentSelectedBonus >= 0);
    }

    /// <summary>
    /// Swaps the roulette icon for the selected bonus entry; the loop leaves exactly that entry
    /// visible, so currentSelectedBonus must be in range.
    /// </summary>
    public void ActivateBonus()
    {
        bonusIcon.gameObject.SetActive(false);
        for (int a = 0; a < bonuses.Count; a++)
        {
            bonuses[a].gameObject.SetActive(currentSelectedBonus == a);
        }
        bonuses[currentSelectedBonus].gameObject.SetActive(true);
        boosterButton.interactable = true;
    }

    public void ChangeRouletSprite()
    {
        bonusIcon.sprite = bonuses[currentSelectedBonus].sprite;
    }

    public void UpdateUIAmmunition(bool add)
    {
        if (playerController == null || playerController.IsDeath)
        {
            return;
        }

        // Barrel a is marked full when a is below the ammo count: 2 shots with 4 barrels fills 0
        // and 1 and empties 2 and 3.
        for(int a = 0; a < barrelsAnim.Length; a++)
        {
            barrelsAnim[a].SetBool("Full", a < playerController.Ammunition);
        }

        // On a refill, bubbles fly from the character to barrel Ammunition - 1, the one just
        // filled, so ammo must not exceed the barrel count.
        if(add && playerController.Ammunition > 0)
        {
            StartCoroutine(FlyingManager.instance.Create(bubblePrefab, playerController.transform.position, playerController.transform, barrelsAnim[playerController.Ammunition - 1].transform, canvas, bubblesCount, bubblesDelay, bubblesSpeed));
        }
    }

    public bool SpeedEffectEnabled
    {
        get
        {
            return speedEffectEnabled;
        }

        set
        {
            speedEffectEnabled = value;

            // Play and Stop run only on a change of state, so setting the same value every frame
            // does not restart the particles.
            if (speedEffectEnabled)
            {
                if (!speedEffect.isPlaying)
                {
                    speedEffect.Play();
                }
            }
            else
            {
                if (speedEffect.isPlaying)
                {
                    speedEffect.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Creates a UI entry under activeBonusContainer and returns it; pass that entry to
    /// RemoveActiveBonus to drop and destroy it.
    /// </summary>
    public ActiveBonusUIScript AddActiveUIBonus()
    {
        activeUIBonuses.Add(Instantiate(activeBonusPrefab, activeBonusContainer));
        return activeUIBonuses[activeUIBonuses.Count - 1];
    }

    public void RemoveActiveBonus(ActiveBonusUIScript removingBonus)
    {
        activeUIBonuses.Remove(removingBonus);
        Destroy(removingBonus.gameObject);
    }

    /// <summary>
    /// count is the zero-based row; deaths ranked past the last row are not drawn. The player's row
    /// is tinted yellow through the Image on its first child, and the rank sprite comes from the
    /// character's level.
    /// </summary>
    public void AddFinalPanel(Charackter charackter, int count)
    {
        if(count >= finalPanels.Length)
        {
            return;
        }

        if (charackter.IsPlayer)
        {
            finalPanels[count].transform.GetChild(0).GetComponent<Image>().color = Color.yellow;
        }

        finalPanels[count].playerName.text = charackter.playerName;
        finalPanels[count].killedCountText.text = charackter.KilledCount.ToString();
        finalPanels[count].levelText.text = charackter.level.ToString();
        finalPanels[count].rank.enabled = true;
        finalPanels[count].rank.color = Color.white;
        finalPanels[count].rank.sprite = ScinManager.Instance.GetRankSprite(charackter.level);
    }

    public int PlayersCount
    {
        get
        {
            return playersCount;
        }
    }

    /// <summary>
    /// Wired as the characters' deathEvent in Start. The player's kills are counted before any
    /// guard, even after playersCount reaches zero.
    /// </summary>
    public void SmbdKilled(Charackter charackter, Charackter killer)
    {
        if(killer != null && killer.isPlayer)
        {
            UpdateKillsCount();
        }

        // Ignores deaths beyond the player count so the count never goes negative.
        if (playersCount < 1)
        {
            return;
        }

        playersCount--;
        UpdatePlayersCountText();

        int exp = 0;
        int money = 0;

        AddFinalPanel(charackter, playersCount);

        // The player's reward comes from awardsForPlace at its zero-based place; places without an
        // entry give 1 exp and no money.
        if(charackter.IsPlayer)
        {
            if(playersCount < awardsForPlace.Length)
            {
                exp = awardsForPlace[playersCount].exp;
                money = awardsForPlace[playersCount].money;
            }
            else
            {
                exp = 1;
            }

            playerKiller = killer;

            Final(exp, money);
        }

        // With one left, the first living character found is stopped and ranked first; it gets the
        // place-1 award only if it is the player and Final has not yet run.
        if (playersCount == 1)
        {
            List<Charackter> allCharackters = MapGenerator.Instance.SpawnedCharackters;
            for (int a = 0; a < allCharackters.Count; a++)
            {
                if (allCharackters[a] != null)
                {
                    if (!allCharackters[a].IsDeath)
                    {
                        allCharackters[a].StopGame();

                        // The pre-decrement takes playersCount to 0, so the survivor fills the
                        // first row and Final shows place 1.
                        AddFinalPanel(allCharackters[a], playersCount -= 1);

                        if (allCharackters[a].IsPlayer && !showFinalPanel)
                        {
                            exp = awardsForPlace[playersCount].exp;
                            money = awardsForPlace[playersCount].money;

                            Final(exp, money);
                        }

                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds the award to the player's current Exp and Money before display, e.g. award 50 on 200
    /// exp shows +250 exp; the totals also go to PlayerPrefs, where ShowFinalPanel reads the exp
    /// back.
    /// </summary>
    public void Final(int giveExp, int giveMoney)
    {
        if (showFinalPanel)
        {
            return;
        }

        showFinalPanel = true;
        giveExp += playerController.Exp;
        giveMoney += playerController.Money;
        finalPanel.exp.text = "+" + giveExp.ToString() + " exp";
        finalPanel.coins.text = giveMoney.ToString();
        // playersCount is the player's zero-based place now, so adding one gives the place shown;
        // ShowFinalPanel opens later, when others may have fallen.
        finalPanel.place.text = (playersCount + 1).ToString();

        PlayerPrefs.SetInt("giveExp", giveExp);
        PlayerPrefs.SetInt("giveMoney", giveMoney);

        // With the default delays, the camera turns to the killer after 0.2 s and the final panel
        // opens after 1 s.
        Invoke("ShowKiller", showKillerDelay);
        DelayedFinalPanel();
    }

    public void DelayedFinalPanel()
    {
        // Invoke finds the method by its name string, so ShowFinalPanel must keep that exact name.
        Invoke("ShowFinalPanel", finalPanelDelay);
    }

    public void ShowKiller()
    {
        // Without a killer, as for the last survivor, the camera keeps its current target.
        if(playerKiller != null)
        {
            FollowCamScript.instance.Target = playerKiller.transform;
            FollowCamScript.instance.SetInstantRotation();
        }        
    }

    public void LoadMenu()
    {
        // Needs a scene named Menu in the build settings.
        SceneManager.LoadScene("Menu");
    }

    public void UpdatePlayersCountText()
    {
        // Shows alive/enemiesCount with negatives clamped to 0, e.g. 7/10.
        playersCountText.text = (playersCount >= 0 ? playersCount : 0).ToString() + "/" + MapGenerator.Instance.enemiesCount.ToString();
    }

    public void UpdateScores()
    {
        if (playerController != null)
        {
            scoresText.text = playerController.KilledCount.ToString();
        }
    }

    public static GameManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Keeps 0 &lt;= playWithFoolsGamesCount &lt;= noobModeGamesCount in the inspector; the upper
    /// clamp runs before the floors, so a negative noob count leaves both at 0.
    /// </summary>
    void OnValidate()
    {
        if (playWithFoolsGamesCount > noobModeGamesCount)
        {
            playWithFoolsGamesCount = noobModeGamesCount;
        }
        if (playWithFoolsGamesCount < 0)
        {
            playWithFoolsGamesCount = 0;
        }
        if (noobModeGamesCount < 0)
        {
            noobModeGamesCount = 0;
        }
    }

    /// <summary>
    /// Calls Activate(true) when the player is still alive and Activate(false) otherwise, then
    /// hides the gameplay UI and rewrites the exp line from PlayerPrefs.
    /// </summary>
    public void ShowFinalPanel()
    {
        finalPanel.gameObject.SetActive(true);

        if (playerController != null && !playerController.IsDeath)
        {
            finalPanel.Activate(true);
        }
        else
        {
            finalPanel.Activate(false);
        }

        gameplayUI.gameObject.SetActive(false);

        finalPanel.exp.text = "+ " + PlayerPrefs.GetInt("giveExp").ToString() + " exp";
    }

    /// <summary>
    /// Empties activeBonusContainer at load so it holds only entries made by AddActiveUIBonus;
    /// walking backwards keeps child indices valid.
    /// </summary>
    void Awake()
    {
        for (int a = activeBonusContainer.childCount - 1; a >= 0; a--)
        {
            Object.Destroy(activeBonusContainer.GetChild(a).gameObject);
        }
    }

    /// <summary>
    /// Must run before the HUD is used; the PlayerController setter calls it. Each call
    /// instantiates the prefabs again and appends them to bonuses.
    /// </summary>
    public void Prepare()
    {
        instance = this;

        barrelsAnim = uiBarrelsContainer.GetComponentsInChildren<Animator>();
        bonusIconAnim = bonusIcon.GetComponent<Animator>();
        bonusSpriteChangeTime = BaseHelpScript.GetAnimationLength(bonusIconAnim, "Change");

        List<BonusScript> bonusesPrefabs = new List<BonusScript>(Resources.LoadAll<BonusScript>("bonusesUI"));

        for (int a = 0; a < bonusesPrefabs.Count; a++)
        {
            BonusScript bonus = Instantiate(bonusesPrefabs[a], bonusUIContainer);
            bonus.gameObject.SetActive(false);
            bonuses.Add(bonus);
        }
    }

    void Start()
    {
        List<Charackter> allCharackters = MapGenerator.Instance.SpawnedCharackters;
        for (int a = 0; a < allCharackters.Count; a++)
        {
            // Death handlers already assigned are kept; only unassigned ones get SmbdKilled.
            if(allCharackters[a].deathEvent == null)
            {
                allCharackters[a].deathEvent = SmbdKilled;
            }
        }

        finalPanels = finalPanelContainer.GetComponentsInChildren<playerUIPanel>();

        for (int a = 0; a < finalPanels.Length; a++)
        {
            playerUIPanel row = finalPanels[a];

            row.place.text = (a + 1).ToString();
            row.playerName.text = "-";
            row.killedCountText.text = "-";
            row.levelText.text = "-";
            // awardsForPlace needs at least as many entries as there are leaderboard rows.
            row.expForPlaceText.text = awardsForPlace[a].exp.ToString();
            row.rank.color = Color.black;
            row.rank.enabled = false;
        }

        // When a player was assigned before Start, the gameplay HUD is shown and both final panels
        // are hidden.
        if (playerController != null)
        {
            gameplayUI.SetActive(true);
            finalPanel.gameObject.SetActive(false);
            finalTutorialPanel.gameObject.SetActive(false);
        }

        playersCount = allCharackters.Count;
        UpdatePlayersCountText();
        UpdateScores();

        MenuScript menu = FindObjectOfType<MenuScript>();
        
        // With a MenuScript present, the level's parent is switched off at the end of this frame
        // and BusTrooper is prepared at the back renderer's position; otherwise every character
        // starts at once.
        if (menu != null)
        {            
            StartCoroutine(DisableLevel());

            BusTrooper.instance.PrepareForTrooping(MapGenerator.Instance.BackRenderer.transform.position);
        }
        else
        {
            for (int a = 0; a < allCharackters.Count; a++)
            {
                allCharackters[a].StartGame();
            }
        }

        // With a BusTrooper present, the match waits: it receives this manager, and the characters
        // and level are deactivated; otherwise StartGame runs now.
        if (BusTrooper.instance != null)
        {
            BusTrooper.instance.gameManager = this;

            for (int a = 0; a < allCharackters.Count; a++)
            {
                allCharackters[a].gameObject.SetActive(false);
            }

            transform.parent.gameObject.SetActive(false);
        }
        else
        {
            StartGame();
        }
    }

    /// <summary>
    /// Keeps a lifetime kill total in PlayerPrefs, skipped during the tutorial; StartGame reads it
    /// to set enemy strength.
    /// </summary>
    public void UpdateKillsCount()
    {
        if (TutorialScript.instance.isTutorial)
        {
            return;
        }

        PlayerPrefs.SetInt("KillsCount", PlayerPrefs.GetInt("KillsCount", 0) + 1);
    }

    public void StartGame(bool flash = false)
    {
        if(flash)
        {
            flashLight.StartCurve();
        }

        if(EnergoFieldScript.instance != null)
        {
            EnergoFieldScript.instance.StartMoving();
        }
        gameAudioManager.gameObject.SetActive(true);


        // Per-session and lifetime play counters in PlayerPrefs.
        PlayerPrefs.SetInt("PlayCountForSession", PlayerPrefs.GetInt("PlayCountForSession", 0) + 1);

        PlayerPrefs.SetInt("PlayCount", PlayerPrefs.GetInt("PlayCount", 0) + 1);

        if (AnalyticManager.instance != null)
        {
            AnalyticManager.instance.NewPlaysData();
        }


        // Enemy strength follows lifetime kills. It is noobIIPower below playWithFoolsGamesCount
        // and rises toward 1 up to noobModeGamesCount; from then on the inspector value is kept.
        int killsCount = PlayerPrefs.GetInt("KillsCount", 0);
        if (killsCount < noobModeGamesCount)
        {
            if (killsCount < playWithFoolsGamesCount)
            {
                IIPower = noobIIPower;
            }
            else
            {
                // With counts 10 and 5 and 7 kills, powr = -3/5 = -0.6, so t = 0.4 and IIPower =
                // 0.2 + 0.8 × 0.4 = 0.52. At 5 kills it gives 0.2 and at 9 kills 0.84. When both
                // counts are equal this branch is unreachable, so the divisor is never zero.
                float powr = (killsCount - noobModeGamesCount) / (float)(noobModeGamesCount - playWithFoolsGamesCount);
                IIPower = Mathf.Lerp(noobIIPower, 1f, 1f - Mathf.Abs(powr));
            }
        }

        Debug.LogError("killsCount " + killsCount);
        Debug.LogError("IIPower " + IIPower);
    }

    public void PlaySound(ValdavexAudioClip clip)
    {
        if (AudioManager.instance != null)
        {
            AudioManager.instance.PlaySound(clip);
        }
    }

    public void PlaySound(ValdavexAudioClip clip, Charackter charackter)
    {
        // With soundOnlyForPlayer set, only sounds from the player character play; clearing it
        // lets every character's sounds through.
        if (!soundOnlyForPlayer || (charackter != null && charackter.IsPlayer))
        {
            if (AudioManager.instance != null)
            {
                AudioManager.instance.PlaySound(clip);
            }
        }
    }

    IEnumerator DisableLevel()
    {
        // The rest of this frame runs with the level still active; deactivation happens after
        // WaitForEndOfFrame.
        yield return new WaitForEndOfFrame();
        transform.parent.gameObject.SetActive(false);
    }

    void Update()
    {
        if(playerController != null)
        {
            // Each frame the shoot button follows ammo alone, replacing the IsCanShoot value set
            // when the player was assigned.
            shootBtn.interactable = playerController.Ammunition > 0;
        }
    }
}
