/*
 * Runs the main menu and the hand-off into a match. Awake stores the static instance and, on the
 * first launch, sets a PlayerPrefs count of 1 for every bonus in the bonusesUI resources. Start
 * decides from a session play count whether to show a skippable ad. StartGame hides the panels and
 * later calls StartLoadLevel, which runs LoadLevelCoruetine. That coroutine loads the level with
 * activation held back, fills the lobby with the local player and searched players, and waits for
 * the load, the search and MakeCanLoad before it lets the scene activate.
 */
using GameCore.Localization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using GameCore.LeaderBoard;

public class MenuScript : MonoBehaviour
{
    public Canvas canvas;
    [Header("Аниматор самолёта")]
    public Animator busAnimator;
    [Header("Текст присоединённых игроков")]
    public Text connectedText;
    public Animator upperPanel;
    public Animator downPanel;
    public GameObject mainPanel;
    public GameObject connectedPlayersWindow;

    public playerUIPanel connectedPlayerPrefab;
    public ScrollRect connectedPlayersScrollRect;
    public Transform connectedPlayersContainer;

    public ParticleSystemRenderer cloudsParticles;
    public Material mascCloudsMaterial, noMascCloudsMaterial;

    public static MenuScript instance;

    [Header("Количество игр для рекламы")]
    public int gamesCountForAds = 3;

    [Header("Кадры в секунду")]
    public int targetFrameRate = 60;
    private bool isTutor = false;

    public ValdavexAudioClip connectPlayerSound;

    [Header("Префаб летающей монетки")]
    public Coin coinPrefab;

    [Header("Сколько давать денег за рекламу")]
    public int coinsForAdsNumber = 100;

    [Header("Количество летающих монеток")]
    public int flyingCoinsCount = 20;

    [Header("Текст сколько даётся за рекламу")]
    public Text coinsForAdsCountText;

    private void Awake()
    {
        instance = this;

        // The FirstTime key makes this grant happen once; clearing all PlayerPrefs makes it happen
        // again on the next launch.
        if (PlayerPrefs.GetInt("FirstTime", 0) == 0)
        {
            PlayerPrefs.SetInt("FirstTime", 1);
            
            List<BonusScript> bonuses = new List<BonusScript>(Resources.LoadAll<BonusScript>("bonusesUI"));
            foreach(BonusScript bonus in bonuses)
            {
                PlayerPrefs.SetInt(bonus.bonusName, 1);
            }
        }
    }

    void Start()
    {
        int countGame = PlayerPrefs.GetInt("PlayCountForSession", 0);

        // gamesCountForAds must not be zero, because integer modulo by zero throws. With 3, counts
        // 3 and 6 qualify and 4 does not, unless NeedToShowAds is still 1 from an earlier Start.
        if ((countGame % gamesCountForAds == 0 && countGame > 0) || PlayerPrefs.GetInt("NeedToShowAds", 0) == 1)
        {
            PlayerPrefs.SetInt("NeedToShowAds", 1);

            // The ad plays only when ShownUnskipableVideo is 0, and then the pending flag is
            // cleared. Otherwise NeedToShowAds stays 1, so a later Start tries again.
            if (PlayerPrefs.GetInt("ShownUnskipableVideo", 0) == 0)
            {
                Debug.LogError("ShowADD");
                PlayerPrefs.SetInt("NeedToShowAds", 0);
                AdsController.Instance().ShowAd(AdsProvider.AdType.skipablevideo, null);
            }

            // ShownUnskipableVideo is reset on both paths, so a nonzero value skips the ad only
            // once.
            PlayerPrefs.SetInt("ShownUnskipableVideo", 0);
        }

        coinsForAdsCountText.text = coinsForAdsNumber.ToString();
        connectedPlayersWindow.gameObject.SetActive(false);
    }

    public void StartGame()
    {
        upperPanel.SetTrigger("Hide");
        downPanel.SetTrigger("Hide");
        OptionsPanel.instance.gameObject.SetActive(false);
        mainPanel.gameObject.SetActive(false);
        // Loading is delayed by the length of upperPanel's Appear animation, as reported by
        // BaseHelpScript, so the Hide triggers get that much time first.
        Invoke("StartLoadLevel", BaseHelpScript.GetAnimationLength(upperPanel, "Appear"));
        
    }

    public void StartLoadLevel()
    {
        mainPanel.gameObject.SetActive(false);
        connectedPlayersWindow.gameObject.SetActive(true);
        StartCoroutine(LoadLevelCoruetine());
    }

    [Header("Окно подсказок")]
    [Header("Загружаемый уровень")]
    public string loadLEvelName;
    /// <summary>
    /// Total lobby slots, counting the local player. The search asks for one fewer.
    /// </summary>
    public int searchPlayersNumber = 20;
    public Vector2 searchDelayRange = new Vector2(0,2);
    /// <summary>
    /// Gate that LoadLevelCoruetine polls before it activates the scene; only MakeCanLoad sets it
    /// to true.
    /// </summary>
    bool canLoad;
    UnityEvent makeCanLoadEvent = new UnityEvent();

    /// <summary>
    /// The count argument is ignored. The number shown is the container's child count plus one, so
    /// with two panels present the new one is numbered 3, and it gets a random skin name.
    /// </summary>
    public void PlayerFound(int count, string name, int level)
    {
        ConnectPlayer(connectedPlayersContainer.childCount + 1, name, ScinManager.Instance.GetRandomScin().name, level);
    }

    /// <summary>
    /// The panel is instantiated under the container before the counter is built, so childCount
    /// already includes it, giving for example "5/20".
    /// </summary>
    public void ConnectPlayer(int count, string name, string scinSet, int level)
    {
        AudioManager.instance.PlaySound(connectPlayerSound);
        playerUIPanel uiPanel = Instantiate(connectedPlayerPrefab, connectedPlayersContainer);
        uiPanel.Create(count.ToString(), name, ScinManager.Instance.FindScinByName(scinSet).head, ScinManager.Instance.GetRankSprite(level));
        uiPanel.levelText.text = level.ToString();
        connectedText.text = connectedPlayersContainer.childCount.ToString() + "/" + searchPlayersNumber;
        StartCoroutine(BaseHelpScript.ForceScrollScrollRectDown(connectedPlayersScrollRect));
        PlayersInGameList.instance.AddPlayer(new Player(name, scinSet, level));
    }

    public void MakeCanLoad()
    {
        connectedPlayersWindow.gameObject.SetActive(true);
        canLoad = true;
        if (makeCanLoadEvent != null)
        {
            makeCanLoadEvent.Invoke();
        }

        Debug.Log("Make can load");
    }

    /// <summary>
    /// In a dev build the Jump trigger fires at once; otherwise it fires only when the ad callback
    /// reports true.
    /// </summary>
    public void CoinsForAds(Animator anim)
    {
        if(ShopScript.Instance.isDevBuild)
        {
            anim.SetTrigger("Jump");
            return;
        }

        AdsController.Instance().ShowAd(AdsProvider.AdType.unskipablevideo, (b) => { if (b) { anim.SetTrigger("Jump"); } });
    }

    public void GiveCoins(Vector3 pos, int money)
    {
        Debug.LogError("Give coins " + money);
        UpperPanelScript.instance.GiveCoins(pos, money);
    }

    /// <summary>
    /// Grants the fixed coinsForAdsNumber amount from the given transform's position.
    /// </summary>
    public void GiveCoins(Transform parent)
    {
        GiveCoins(parent.position, coinsForAdsNumber);
    }

    public void DisableClouds()
    {
        cloudsParticles.gameObject.SetActive(false);
    }

    public void EnableClouds()
    {
        cloudsParticles.gameObject.SetActive(true);
    }

    /// <summary>
    /// Restores the masked cloud material that LoadLevelCoruetine swapped out.
    /// </summary>
    public void MascClouds()
    {
        cloudsParticles.material = mascCloudsMaterial;
    }

        public IEnumerator LoadLevelCoruetine()
    {
        connectedPlayersWindow.gameObject.SetActive(true);
        canLoad = false;
        cloudsParticles.material = noMascCloudsMaterial;
        AsyncOperation async = SceneManager.LoadSceneAsync(loadLEvelName, LoadSceneMode.Additive);
        // With activation off, Unity holds the load progress at 0.9, so the loop below waits for
        // it to pass 0.89 rather than reach 1.
        async.allowSceneActivation = false;

        // Stores the total slot count in PlayerPrefs under PlayersNumber.
        PlayerPrefs.SetInt("PlayersNumber", searchPlayersNumber);

        // These checks only log a message; the lines below still dereference both instances.
        if (LeaderBoard.instance == null)
        {
            Debug.Log("LeaderBoard.instance == null");
        }

        if (ScinManager.Instance == null)
        {
            Debug.Log("ScinManager.Instance == null");
        }

        // The list is cleared first, so it starts with the local player for this match.
        PlayersInGameList.instance.players.Clear();

        // The local player takes slot 1, and the stored PlayerLevel is shifted by one, so a stored
        // 0 shows as level 1.
        ConnectPlayer(1, GameCore.LeaderBoard.LeaderBoard.instance.myName, ScinManager.Instance.GetPlayerScin().name, PlayerPrefs.GetInt("PlayerLevel", 0) + 1);
        // Asks for the remaining slots, 19 when searchPlayersNumber is 20, with PlayerFound as the
        // per-player callback.
        Coroutine playerSearching = LeaderBoard.instance.SearchOtherPlayers(searchPlayersNumber - 1, PlayerFound, searchDelayRange);
        while (async.progress <= 0.89f)
        {
            yield return null;
        }

        // Yielding a Coroutine waits until the search has finished.
        yield return playerSearching;

        Destroy(LeaderBoard.instance.gameObject);

        busAnimator.SetTrigger("FlyAway");
        while (!canLoad)
        {
            yield return null;
        }

        async.allowSceneActivation = true;
    }

    /// <summary>
    /// Hides the lobby window and puts back the masked cloud material.
    /// </summary>
    public void SceneLoaded()
    {
        connectedPlayersWindow.gameObject.SetActive(false);
        MascClouds();
    }
}
