/*
 * Drives the game's scenes from splash to menu, lobby, bus drop and level and back again, pressing
 * buttons found by name and advancing frames with Engine. Menu starts the Menu scene with a seed
 * and saved preferences and shortens the lobby and countdown timings before its first frame.
 * ToStartScreen builds on Menu by pressing Play and waiting for the drop screen. Rerun keeps the
 * preferences file but loads a scene at once on a fresh engine, so a test can check what a second
 * launch does with what the first one saved. Assertions read scene singletons, their UI fields and
 * PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using GameCore.LeaderBoard;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The way in (splash, menu, lobby, bus drop) and back, as the example's scenes join the game's code.</summary>
    public class MenuFlowTests
    {
        /// <summary>
        /// Play.Find gives null when no object has the name, which tests use to wait for a button
        /// to appear or to check that it is gone. Click's bool result is asserted at most call
        /// sites.
        /// </summary>
        static Button Btn(string name) { return Play.Find<Button>(name); }
        static string Scene() { return SceneManager.GetActiveScene().name; }

        /// <summary>A second run of the program: the same preferences file, a fresh engine.</summary>
        static void Rerun(string scene)
        {
            Example.Host.Setup();
            SceneManager.LoadNow(scene);
        }

        /// <summary>The menu with short lobby and countdown timings, set before its first frame.</summary>
        static MenuScript Menu(int seed, int players, params (string, int)[] prefs)
        {
            Play.Start("Menu", seed, prefs);
            MenuScript menu = Object.FindObjectOfType<MenuScript>();
            // These are set after the scene loads but before Engine.Step, so the first frame
            // already uses them. The lobby's search delays fall between 0.02 and 0.05 s, the lobby
            // is sized to players, and the drop countdown lasts 1 s.
            menu.searchDelayRange = new Vector2(0.02f, 0.05f);
            menu.searchPlayersNumber = players;
            Object.FindObjectOfType<StartGameManager>().secondsBeforeStart = 1;
            Engine.Step();
            return menu;
        }

        static StartGameManager ToStartScreen(int seed, int players = 4, params (string, int)[] prefs)
        {
            Menu(seed, players, prefs);
            Assert.True(Btn("Play").Click());
            StartGameManager start = StartGameManager.instance;
            // Play leads through the lobby to the start screen, which is awaited for up to ten
            // seconds.
            Assert.True(Engine.RunUntil(() => start.startGamePanel.gameObject.activeSelf, 10));
            return start;
        }

        [Fact]
        public void Splash_FirstRunAsksForConsent_ThenPlaysTheLogoAndLoadsTheMenu_SecondRunSkipsThePolicy()
        {
            Play.Start("Splash");
            // On a first run, after one second only the policy panel is up, and the scene stays on
            // Splash.
            Engine.Run(1);
            EvterenLogoScript logo = Object.FindObjectOfType<EvterenLogoScript>();
            Assert.True(logo.policyPanel.activeSelf);
            Assert.False(logo.valdavexPanel.activeSelf);
            Assert.Equal("Splash", Scene());

            // Accepting saves isPolicyAgree as 1 and hides the panel. The logo then animates,
            // showing another sprite half a second later, and hides its image within 2 s while the
            // Explosion clip plays. The Menu loads within 1.2 s more.
            Assert.True(Btn("Accept").Click());
            Assert.Equal(1, PlayerPrefs.GetInt("isPolicyAgree"));
            Assert.False(logo.policyPanel.activeSelf);
            Sprite frame = logo.image.sprite;
            Engine.Run(0.5f);
            Assert.NotSame(frame, logo.image.sprite);
            Assert.True(Engine.RunUntil(() => !logo.image.gameObject.activeSelf, 2));
            Assert.Equal("Explosion", logo.anim.CurrentClip);
            Assert.Equal("Splash", Scene());
            Assert.True(Engine.RunUntil(() => Scene() == "Menu", 1.2f));
            Assert.NotNull(Object.FindObjectOfType<MenuScript>());

            // The saved consent skips the policy: the second panel shows on the first frame, and
            // the Menu follows within 3.1 s.
            Rerun("Splash");
            Engine.Step();
            logo = Object.FindObjectOfType<EvterenLogoScript>();
            Assert.False(logo.policyPanel.activeSelf);
            Assert.True(logo.valdavexPanel.activeSelf);
            Assert.True(Engine.RunUntil(() => Scene() == "Menu", 3.1f));
        }

        [Fact]
        public void MenuFirstLaunch_GrantsABoosterOfEach_GivesTheFirstSkin_AndMakesANickname()
        {
            Play.Start("Menu");
            // The first launch makes a nickname within a second, grants one of each of the five
            // boosters, and selects the first skin and marks it bought. The same nickname sits in
            // PlayerPrefs, on the board and in the "Nick" field.
            Assert.True(Engine.RunUntil(() => PlayerPrefs.GetString("Nickname") != "", 1));
            BonusScript[] boosters = Resources.LoadAll<BonusScript>("bonusesUI");
            Assert.Equal(5, boosters.Length);
            Assert.All(boosters, b => Assert.Equal(1, PlayerPrefs.GetInt(b.bonusName)));
            string first = ScinManager.Instance.GetScin(0).name;
            Assert.Equal(first, PlayerPrefs.GetString("UsingScin"));
            Assert.Equal(1, PlayerPrefs.GetInt("skinBuyed" + first));
            string nick = PlayerPrefs.GetString("Nickname");
            Assert.Equal(nick, LeaderBoard.instance.myName);
            Assert.Equal(nick, Play.Find<InputField>("Nick").text);

            // The next launch keeps what was spent and the name.
            PlayerPrefs.SetInt("Shield", 0);
            // Shield is set to 0 before the second launch and stays 0, so the grant is not
            // repeated.
            Rerun("Menu");
            Engine.Run(0.1f);
            Assert.Equal(0, PlayerPrefs.GetInt("Shield"));
            Assert.Equal(nick, LeaderBoard.instance.myName);
        }

        [Fact]
        public void Play_HidesThePanels_FillsTheLobbyOneByOne_AndTheBusLetsTheLevelIn()
        {
            MenuScript menu = Menu(7, 20);
            // The player's own name is read before Play, for the lobby checks below.
            string nick = LeaderBoard.instance.myName;
            // One click starts the Hide clip on both panels and hides the main and options panels
            // in the same frame. Within a second the lobby opens at 1/20 with the player's row
            // first.
            Assert.True(Btn("Play").Click());
            Assert.Equal("Hide", menu.upperPanel.CurrentClip);
            Assert.Equal("Hide", menu.downPanel.CurrentClip);
            Assert.False(menu.mainPanel.activeSelf);
            Assert.False(OptionsPanel.instance.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => menu.connectedPlayersWindow.activeSelf, 1));
            Assert.Equal("1/20", menu.connectedText.text);
            Assert.Equal(nick, menu.connectedPlayersContainer.GetChild(0).GetComponent<playerUIPanel>().playerName.text);

            List<string> counts = new List<string> { menu.connectedText.text };
            // Each new count text is appended until the bus starts FlyAway. The list therefore
            // equals 1/20 through 20/20 only if players joined one at a time with no count
            // skipped.
            Assert.True(Engine.RunUntil(() =>
            {
                if (counts.Last() != menu.connectedText.text) counts.Add(menu.connectedText.text);
                return menu.busAnimator.CurrentClip == "FlyAway";
            }, 5));
            Assert.Equal(Enumerable.Range(1, 20).Select(i => i + "/20"), counts);
            Assert.Equal(20, menu.connectedPlayersContainer.childCount);
            // The list holds twenty players, with the player first and no other under the player's
            // name. The rows show places 1 to 20 in order, and the board is destroyed by now.
            List<Player> players = PlayersInGameList.instance.players;
            Assert.Equal(20, players.Count);
            Assert.Equal(nick, players[0].playerName);
            Assert.DoesNotContain(nick, players.Skip(1).Select(p => p.playerName));
            Assert.Equal(Enumerable.Range(1, 20).Select(i => i.ToString()), Enumerable.Range(0, 20).Select(i => menu.connectedPlayersContainer.GetChild(i).GetComponent<playerUIPanel>().place.text));
            Assert.True(LeaderBoard.instance == null);

            // The level waits at 0.9 until the bus's clip ends, then loads under the menu.
            Assert.True(MapGenerator.Instance == null);
            // 1.4 s after FlyAway starts the level is still absent, and it appears within the next
            // 0.2 s while the menu object is still the same. Spawned characters take the list's
            // names in order, as index 5 shows.
            Engine.Run(1.4f);
            Assert.True(MapGenerator.Instance == null);
            Assert.True(Engine.RunUntil(() => MapGenerator.Instance != null, 0.2f));
            Assert.True(MenuScript.instance == menu);
            Assert.Equal(players[5].playerName, MapGenerator.Instance.SpawnedCharackters[5].playerName);
        }

        [Fact]
        public void Drop_ChooserAndCountdown_ThenAllLandAtTheirStarts_WithTheChosenBooster_AndTheMenuIsGone()
        {
            // Eight players with seed 7. After one frame the game UI's parent and all characters
            // are inactive, and the lobby window is closed. The bus sits at the background's x,
            // the countdown reads "00:00", and each booster panel shows the single granted
            // booster.
            StartGameManager start = ToStartScreen(7, 8);
            GameManager gm = GameManager.Instance;
            List<Charackter> chars = MapGenerator.Instance.SpawnedCharackters;
            Engine.Step();
            Assert.False(gm.transform.parent.gameObject.activeSelf);
            Assert.All(chars, c => Assert.False(c.gameObject.activeSelf));
            Assert.False(MenuScript.instance.connectedPlayersWindow.activeSelf);
            Assert.Equal(MapGenerator.Instance.BackRenderer.transform.position.x, BusTrooper.instance.transform.position.x);
            Assert.Equal("00:00", Play.Find<Text>("Countdown").text);
            Assert.All(start.boostersContainer.GetComponentsInChildren<UIBonusPanel>(true), p => Assert.Equal("1", p.countText.text));

            // Choosing Jump activates it. The white flash passes 0.9 alpha while the characters
            // are still hidden. All of them then appear with parachutes, and once their Trooper
            // components are removed each stands within 0.01 of its start and is enabled.
            Assert.True(Engine.RunUntil(() => Btn("Jump") != null, 1));
            Assert.True(Btn("Jump").Click());
            Assert.True(Btn("Jump").GetComponentInParent<UIBonusPanel>().IsActivated);
            Assert.True(Engine.RunUntil(() => start.flash.whiteImage.color.a > 0.9f, 2));
            Assert.All(chars, c => Assert.False(c.gameObject.activeSelf));
            Assert.True(Engine.RunUntil(() => chars.All(c => c.gameObject.activeSelf), 2));
            Assert.All(chars, c => Assert.True(c.GetComponent<Trooper>().parashootAnimator.gameObject.activeSelf));
            Assert.True(Engine.RunUntil(() => chars.All(c => c.GetComponent<Trooper>() == null), 1));
            Assert.All(chars, c => Assert.True(Vector3.Distance(c.StartPos, c.transform.position) < 0.01f));
            Assert.All(chars, c => Assert.True(c.enabled));

            // The chosen Jump is spent (1 to 0) and Shield is untouched. UsingBooster is reset to
            // -1, while the match keeps Jump as its selected bonus. PlayCount becomes 1, and the
            // menu and start screen objects are destroyed.
            Assert.Equal(0, PlayerPrefs.GetInt("Jump"));
            Assert.Equal(1, PlayerPrefs.GetInt("Shield"));
            Assert.Equal(-1, PlayerPrefs.GetInt("UsingBooster"));
            Assert.Equal("Jump", gm.bonuses[gm.CurrentSelectedBonus].bonusName);
            Assert.True(gm.boosterButton.gameObject.activeSelf);
            Assert.True(gm.transform.parent.gameObject.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("PlayCount"));
            Assert.True(MenuScript.instance == null);
            Assert.True(start == null);

            // Back in the menu the new list replaces the kept one, object and all.
            SceneManager.LoadScene("Menu");
            Engine.Run(0.1f);
            Assert.Single(Object.FindObjectsOfType<GameObject>(), g => g.name == "PlayersInGameList");
        }

        [Fact]
        public void BackToMenu_TheMatchRewardFillsTheBar_ANewLevelShowsItsRankAndPays_CoinsFlyAndAreSaved()
        {
            // The saved state is player level 3, 7 coins and 119 exp. The tutorial is marked done
            // so the match runs normally.
            Play.Start("Level", 7, ("TutorialCompleted", 1), ("PlayerLevel", 3), ("collectedCoins", 7));
            PlayerPrefs.SetFloat("Exp", 119);
            Engine.Run(0.1f);
            // Sixth place: its 50 coins don't split evenly over the 20 flying coins.
            foreach (Charackter bot in MapGenerator.Instance.SpawnedCharackters.Where(c => !c.IsPlayer).Skip(5).ToList()) bot.Kill(null);
            GameManager.Instance.PlayerController.Kill(null);
            Assert.True(Engine.RunUntil(() => Btn("Menu") != null, 2));
            // The match's award waits in giveExp and giveMoney to be paid out in the menu.
            int exp = PlayerPrefs.GetInt("giveExp"), money = PlayerPrefs.GetInt("giveMoney");
            Assert.True(exp > 1 && money > 0);
            Assert.True(Btn("Menu").Click());
            Engine.Step();
            Assert.Equal("Menu", Scene());

            UpperPanelScript upper = UpperPanelScript.instance;
            upper.addProgressDelay = 0.000001f; // the field's default: the bar must still follow
            Engine.Step();
            // The bar starts on the first menu frame. 119 + exp passes the 120 needed at stored
            // level 3, so the new-level panel opens. The shown level is the stored one plus one
            // (stored 4, shown 5), the rank sprite changes, and the level pays 100 coins on top of
            // the match's money.
            Assert.True(upper.progressAnimator.GetBool("Add"));
            Assert.True(Engine.RunUntil(() => upper.newLevelPanel.gameObject.activeSelf, 0.5f));
            Assert.Equal("5", upper.playerLevelText.text);
            Assert.Equal("5", upper.newLevelText.text);
            Assert.Same(Example.Prefabs.Ranks[1].sprite, upper.playerRank.sprite);
            Assert.Same(upper.playerRank.sprite, upper.newLevelSprite.sprite);
            Assert.Equal(4, PlayerPrefs.GetInt("PlayerLevel"));
            Assert.Equal(7 + money + 100, PlayerPrefs.GetInt("collectedCoins"));
            // The wait allows 0.02 s per exp point. The remainder, 119 + exp − 120 = exp − 1, is
            // then saved against the next level's 200, and giveExp is cleared.
            Assert.True(Engine.RunUntil(() => !upper.progressAnimator.GetBool("Add"), exp * 0.02f + 0.1f));
            Assert.Equal((exp - 1) + "/200", upper.collectedExpText.text);
            Assert.Equal(exp - 1, PlayerPrefs.GetFloat("Exp"));
            Assert.Equal(0, PlayerPrefs.GetInt("giveExp"));
            // The coin text reaches the saved total within 2 s, and the bar settles at (exp −
            // 1)/200. Ok closes the panel.
            Assert.True(Engine.RunUntil(() => upper.coinsText.text == (7 + money + 100).ToString(), 2));
            Assert.True(Engine.RunUntil(() => Mathf.Abs(upper.progressBar.fillAmount - (exp - 1) / 200f) < 0.01f, 1));
            Assert.True(Btn("Ok").Click());
            Assert.False(upper.newLevelPanel.gameObject.activeSelf);
        }

        [Fact]
        public void Tutorial_TurnLessonsHoldTheGameUntilTheRightTurn_ThenABarrelAndTheShootingLesson_OnlyOnce()
        {
            // Seed 8 with no saved TutorialCompleted, so the tutorial runs.
            Play.Start("Level", 8);
            TutorialScript tutorial = TutorialScript.instance;
            GameManager gm = GameManager.Instance;
            Assert.True(tutorial.isTutorial);
            Charackter player = gm.PlayerController;
            // The player's position at 0.3 s equals its position at startWaitTime + 0.1 s, with no
            // finger shown. 0.2 s later the player has moved.
            Engine.Run(0.3f);
            Vector3 held = player.transform.position;
            Engine.Run(tutorial.startWaitTime - 0.2f);
            Assert.Equal(held, player.transform.position);
            Assert.False(tutorial.finger.gameObject.activeSelf);
            Engine.Run(0.2f);
            Assert.NotEqual(held, player.transform.position);
            // In each turn lesson the finger points at the correct button. A tap on the other one
            // is ignored while every character is held and the player has no ammunition. The
            // correct tap hides the finger and starts the turn, and only the second lesson also
            // hands over one barrel.
            foreach (int lesson in new[] { 1, 2 })
            {
                Assert.True(Engine.RunUntil(() => tutorial.finger.gameObject.activeSelf, 20));
                Button right = tutorial.finger.position == gm.turnLeftBtn.transform.position ? gm.turnLeftBtn : gm.turnRightBtn;
                Assert.Equal(right.transform.position, tutorial.finger.position);
                Button wrong = right == gm.turnLeftBtn ? gm.turnRightBtn : gm.turnLeftBtn;
                Vector3 at = player.transform.position;
                Engine.Run(0.5f);
                Assert.True(wrong.Click());
                Engine.Run(0.5f);
                Assert.Equal(at, player.transform.position);
                Assert.All(MapGenerator.Instance.SpawnedCharackters, c => Assert.False(c.isCanMove));
                Assert.Equal(0, player.Ammunition);
                Assert.True(right.Click());
                Assert.False(tutorial.finger.gameObject.activeSelf);
                Assert.True(player.IsRotate);
                Assert.Equal(lesson == 2 ? 1 : 0, player.Ammunition);
                Engine.Run(0.3f);
                Assert.NotEqual(at, player.transform.position);
            }
            Assert.True(tutorial.MovementTutorialFinish);

            Assert.True(Engine.RunUntil(() => tutorial.finger.gameObject.activeSelf, 20));
            // The shooting lesson points at Shoot. Only the tap on it saves TutorialCompleted, and
            // it fires the barrel, leaving no ammunition and no sawEnemyAction.
            Assert.Equal(gm.shootBtn.transform.position, tutorial.finger.position);
            Engine.Run(0.5f);
            Assert.Equal(0, PlayerPrefs.GetInt("TutorialCompleted"));
            Assert.True(Btn("Shoot").Click());
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialCompleted"));
            Assert.False(tutorial.finger.gameObject.activeSelf);
            Assert.Null(player.sawEnemyAction);
            Assert.Equal(0, player.Ammunition);
            // No lesson listener is left to free held characters (e.g. one being inflated) on a later shot.
            List<Charackter> frozen = MapGenerator.Instance.SpawnedCharackters.Where(c => !c.IsPlayer).ToList();
            frozen.ForEach(c => c.IsCanMove = false);
            player.Ammunition = 1;
            Engine.Step();
            Assert.True(Btn("Shoot").Click());
            Assert.All(frozen, c => Assert.False(c.isCanMove));

            // The saved flag turns the tutorial off on the next launch, with its text hidden.
            Rerun("Level");
            Assert.False(TutorialScript.instance.isTutorial);
            Assert.False(TutorialScript.instance.tutorialText.gameObject.activeSelf);
        }

        [Fact]
        public void Tutorial_AShootingLessonDuringATurnLesson_LeavesEachTapOneShot()
        {
            Play.Start("Level", 8);
            TutorialScript tutorial = TutorialScript.instance;
            GameManager gm = GameManager.Instance;
            Assert.True(Engine.RunUntil(() => tutorial.finger.gameObject.activeSelf, 20));
            Button right = tutorial.finger.position == gm.turnLeftBtn.transform.position ? gm.turnLeftBtn : gm.turnRightBtn;
            // The player, holding a barrel, sees a far enemy while the turn lesson waits.
            tutorial.KillLesson(MapGenerator.Instance.SpawnedCharackters.First(c => !c.IsPlayer));
            // After the correct turn, one Shoot tap completes the tutorial, even though the
            // shooting lesson began while the turn lesson waited.
            Assert.True(right.Click());
            Engine.Step();
            Assert.True(Btn("Shoot").Click());
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialCompleted"));
        }

        [Fact]
        public void MenuAds_EveryThirdGameOrWhenOwed_AndARewardedVideoStandsInForOne()
        {
            // Advertisement.shown is a static list, so it is cleared before counting this test's
            // videos.
            Advertisement.shown.Clear();
            Play.Start("Menu", 7, ("PlayCountForSession", 2));
            Engine.Step();
            // At two games this session no video plays.
            Assert.DoesNotContain("video", Advertisement.shown);

            PlayerPrefs.SetInt("PlayCountForSession", 3);
            PlayerPrefs.SetInt("ShownUnskipableVideo", 1);
            Rerun("Menu");
            Engine.Step();
            // At three games, with a rewarded video already shown, no video plays. The ad is owed
            // instead through NeedToShowAds, and the rewarded flag is cleared.
            Assert.DoesNotContain("video", Advertisement.shown);
            Assert.Equal(1, PlayerPrefs.GetInt("NeedToShowAds"));
            Assert.Equal(0, PlayerPrefs.GetInt("ShownUnskipableVideo"));

            PlayerPrefs.SetInt("PlayCountForSession", 4);
            Rerun("Menu");
            Engine.Step();
            // At four games the owed ad plays once, though four is not a multiple of three, and
            // NeedToShowAds returns to 0.
            Assert.Single(Advertisement.shown, "video");
            Assert.Equal(0, PlayerPrefs.GetInt("NeedToShowAds"));
        }

        [Fact]
        public void ShopBoosters_ABuyAddsOneAndSpendsItsCost_OnlyWhenTheCoinsCover_AndCoinsForAnAdArrive()
        {
            Play.Start("Menu", 7, ("collectedCoins", 60));
            Engine.Step();
            Assert.True(Btn("Shop").Click());
            Assert.True(Btn("Boosters").Click());
            Assert.True(Engine.RunUntil(() => Btn("Buy") != null, 1));
            UIBonusPanel jump = Btn("Buy").GetComponentInParent<UIBonusPanel>();
            // With 60 coins the Jump booster costs 50. One buy makes 2, the granted one plus one,
            // and leaves 10 coins, shown at once. A second buy with 10 coins changes nothing.
            Assert.Equal("Jump", jump.bonus.bonusName);
            Assert.Equal("50", jump.costText.text);
            Assert.True(Btn("Buy").Click());
            Assert.Equal(2, PlayerPrefs.GetInt("Jump"));
            Assert.Equal("2", jump.countText.text);
            Assert.Equal(10, PlayerPrefs.GetInt("collectedCoins"));
            Assert.Equal("10", UpperPanelScript.instance.coinsText.text);
            Assert.True(Btn("Buy").Click());
            Assert.Equal(2, PlayerPrefs.GetInt("Jump"));
            Assert.Equal(10, PlayerPrefs.GetInt("collectedCoins"));

            Assert.True(Btn("Close").Click());
            Assert.True(Btn("FreeCoins").Click());
            // The free-coins button adds 100, saved within 0.5 s and shown within 2 s.
            Assert.True(Engine.RunUntil(() => PlayerPrefs.GetInt("collectedCoins") == 110, 0.5f));
            Assert.True(Engine.RunUntil(() => UpperPanelScript.instance.coinsText.text == "110", 2));
        }

        [Fact]
        public void UpgradeProgress_CarriesExpOverSeveralLevels_AndLevelsPastTheTableNeedItsLastEntry()
        {
            Play.Start("Menu", 7, ("PlayerLevel", 4), ("giveExp", 207));
            PlayerPrefs.SetFloat("Exp", 195);
            UpperPanelScript upper = Object.FindObjectOfType<UpperPanelScript>();
            Engine.Step();
            // 195 + 207 = 402 exp at stored level 4. 200 exp raise it to 5 and another 200 to 6,
            // leaving 2. Levels beyond the table need its last entry of 200, each level pays 100
            // coins (200 in all), and the shown level is the stored one plus one, 7.
            Assert.Equal("195/200", upper.collectedExpText.text);
            Assert.True(Engine.RunUntil(() => !upper.progressAnimator.GetBool("Add"), 4.3f));
            Assert.Equal(6, PlayerPrefs.GetInt("PlayerLevel"));
            Assert.Equal("7", upper.playerLevelText.text);
            Assert.Equal("2/200", upper.collectedExpText.text);
            Assert.Equal(2, PlayerPrefs.GetFloat("Exp"));
            Assert.Equal(200, PlayerPrefs.GetInt("collectedCoins"));
        }

        [Fact]
        public void BoosterChoice_TogglesOneAtATime_AndAnUnownedBoosterCannotBeChosen()
        {
            StartGameManager start = ToStartScreen(7, 4, ("FirstTime", 1), ("Shield", 1), ("Jump", 2));
            // Shield and Jump are owned; Trap is not.
            Assert.True(Engine.RunUntil(() => Btn("Trap") != null, 1));
            UIBonusPanel Panel(string n) { return Btn(n).GetComponentInParent<UIBonusPanel>(); }
            Btn("Shield").Click();
            // activatedBooster holds the booster's index in the list: Shield 0, Jump 2. Choosing
            // one clears the other. A second click on the chosen Jump clears the choice to -1,
            // after which the emergency panel plays Show.
            Assert.Equal(0, start.activatedBooster);
            Btn("Jump").Click();
            Assert.Equal(2, start.activatedBooster);
            Assert.False(Panel("Shield").IsActivated);
            Assert.True(Panel("Jump").IsActivated);
            Assert.Same(Panel("Jump").spriteBoosterActivated, Panel("Jump").buttonImage.sprite);
            Btn("Jump").Click();
            Assert.Equal(-1, start.activatedBooster);
            Assert.False(Panel("Jump").IsActivated);
            Assert.Equal("Show", start.emergencyPanel.CurrentClip);
            // Trap has none owned, so it is not chosen; emergencyOn shows instead, and the count
            // reads 0.
            Btn("Trap").Click();
            Assert.Equal(-1, start.activatedBooster);
            Assert.True(start.emergencyOn.activeSelf);
            Assert.Equal("0", Play.Find<Text>("TrapCount").text);
        }

        [Fact]
        public void Countdown_ShowsMinutesAndSecondsLeft()
        {
            Menu(7, 2);
            // Set after the menu's first frame but before Play. With 61 s the first reading is
            // "01:00", and one second later it is "00:59".
            StartGameManager.instance.secondsBeforeStart = 61;
            Btn("Play").Click();
            Text countdown = StartGameManager.instance.countdownText;
            Assert.True(Engine.RunUntil(() => countdown.text != "", 10));
            Assert.Equal("01:00", countdown.text);
            Engine.Run(1);
            Assert.Equal("00:59", countdown.text);
        }
    }
}
