// The "Menu" scene, built as its scene file would hold it: the menu under one root (which StartGameManager
// destroys once the match starts) and the objects that outlive it (leaderboard, players list, analytics, banner).
using System.Collections.Generic;
using GameCore.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class MenuScene
    {
        public static playerUIPanel PlayerRow;
        public static UIBonusPanel BonusPanel;
        static readonly string[] Boosters = { "Shield", "Stealth", "Jump", "Portal", "Trap" };

        /// <summary>The menu's prefabs: a lobby row and a shop booster panel.</summary>
        public static void BuildPrefabs(Transform root)
        {
            RectTransform row = B.Ui("PlayerRow", root);
            PlayerRow = row.gameObject.AddComponent<playerUIPanel>();
            PlayerRow.place = B.Text("Place", row);
            PlayerRow.playerName = B.Text("Name", row);
            PlayerRow.levelText = B.Text("Level", row);
            PlayerRow.icon = B.Image("Icon", row);
            PlayerRow.rank = B.Image("Rank", row);

            RectTransform panel = B.Ui("BonusPanel", root);
            BonusPanel = panel.gameObject.AddComponent<UIBonusPanel>();
            B.Animator(panel.gameObject, "BonusPanel", B.Clip("Select", 0.2f), B.Clip("Buy", 0.3f));
            BonusPanel.nameText = B.Text("Name", panel);
            BonusPanel.descText = B.Text("Desc", panel);
            BonusPanel.countText = B.Text("Count", panel);
            BonusPanel.bonusIcon = B.Ui("Icon", panel);
            B.Image("Placeholder", BonusPanel.bonusIcon);
            BonusPanel.buyButton = B.Button("Buy", panel);
            BonusPanel.costText = B.Text("Cost", BonusPanel.buyButton.transform);
            BonusPanel.buttonImage = BonusPanel.buyButton.image;
        }

        public static void Build()
        {
            GameObject root = B.Go("Menu");
            Camera cam = B.Add<Camera>("Main Camera", root.transform);
            cam.tag = "MainCamera";
            cam.orthographicSize = 7;
            cam.transform.position = new Vector3(0, 0, -10);
            // The sky fills the camera's view.
            SpriteRenderer sky = B.Sprite("Sky", root.transform, 1, 1, -20);
            sky.drawMode = SpriteDrawMode.Tiled;
            sky.gameObject.AddComponent<SpriteFitToCamera>();

            AudioManager audio = B.Add<AudioManager>("Audio", root.transform);
            audio.audioSourceSounds = B.Add<AudioSource>("Sounds", audio.transform);
            audio.audioSourceMusic = B.Add<AudioSource>("Music", audio.transform);
            ScinManager scins = B.Add<ScinManager>("ScinManager", root.transform);
            scins.ranks = Prefabs.Ranks;
            FlyingManager flying = B.Add<FlyingManager>("FlyingManager", root.transform);

            // Screen space - camera: a canvas pixel is 2 * orthographicSize / Screen.height world units, so the
            // flying coins go from world points to the labels.
            Canvas canvas = B.Canvas("Canvas");
            canvas.transform.SetParent(root.transform, false);
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = cam;
            canvas.transform.localScale = Vector3.one * (2 * cam.orthographicSize / Screen.height);
            MenuScript menu = canvas.gameObject.AddComponent<MenuScript>();
            menu.canvas = canvas;
            menu.loadLEvelName = "Level";
            menu.searchPlayersNumber = 20;
            menu.searchDelayRange = new Vector2(0.2f, 1);
            menu.connectPlayerSound = B.Sound("connect");
            menu.coinPrefab = Prefabs.Coin;
            menu.cloudsParticles = B.Add<ParticleSystemRenderer>("Clouds", root.transform);
            menu.mascCloudsMaterial = new Material { name = "CloudsMasked" };
            menu.noMascCloudsMaterial = new Material { name = "Clouds" };
            ShopScript shop = canvas.gameObject.AddComponent<ShopScript>();
            shop.buySound = B.Sound("buy");
            shop.inactiveColor = new Color(0.6f, 0.6f, 0.6f, 1);

            // ---- the upper panel: level, rank, experience, coins ----
            // The safe areas, stretched over the canvas: kept clear of a notch (a share of the screen height, in
            // debug), the top one holding the upper panel, and the bottom one, through it, the lower panel.
            RectTransform topArea = Stretched("TopSafeArea", canvas.transform);
            AdaptIphoneX notch = topArea.gameObject.AddComponent<AdaptIphoneX>();
            notch.monoBrov = 0.04f;
            RectTransform upperRect = B.Ui("UpperPanel", topArea);
            upperRect.anchoredPosition = new Vector2(0, 560);
            menu.upperPanel = PanelAnimator(upperRect.gameObject, "UpperPanel");
            UpperPanelScript upper = upperRect.gameObject.AddComponent<UpperPanelScript>();
            upper.canvas = canvas;
            upper.playerLevelText = B.Text("Level", upperRect);
            upper.playerRank = B.Image("Rank", upperRect);
            upper.collectedExpText = B.Text("Exp", upperRect);
            upper.progressBar = B.Image("ExpBar", upperRect);
            upper.progressBar.type = Image.Type.Filled;
            upper.progressAnimator = B.Animator(upper.progressBar.gameObject, "ExpBar", B.Clip("Add", 0.5f, true), B.Clip("!Add", 0.2f));
            upper.coinsText = B.Text("Coins", upperRect);
            upper.coinsText.transform.localPosition = new Vector3(250, 0, 0);
            upper.coinPrefab = Prefabs.Coin;
            upper.flyingManager = flying;
            upper.addProgressDelay = 0.005f;
            upper.expForLevel = new List<int> { 30, 50, 80, 120, 200 };
            upper.coinsForRanks = new List<int> { 50, 100, 200, 400 };
            upper.newLevelSound = B.Sound("newLevel");
            upper.doubleExpButton = Button("DoubleExp", upperRect, "DoubleExp").OnClick(upper, "DoubleExp").gameObject;
            RectTransform newLevel = B.Ui("NewLevelPanel", canvas.transform);
            upper.newLevelPanel = newLevel;
            B.Localized(B.Text("LevelUp", newLevel), "LevelUp");
            upper.newLevelText = B.Text("NewLevel", newLevel);
            upper.newLevelSprite = B.Image("NewRank", newLevel);
            Button("Ok", newLevel, "Ok").OnClick(newLevel.gameObject, "SetActive", false);
            newLevel.gameObject.SetActive(false);

            // ---- the main panel ----
            RectTransform main = B.Ui("MainPanel", canvas.transform);
            menu.mainPanel = main.gameObject;
            Sounded(Button("Play", main, "Play")).OnClick(menu, "StartGame");
            Button free = Button("FreeCoins", main, null);
            menu.coinsForAdsCountText = B.Text("Label", free.transform);
            Animator jump = B.Animator(free.gameObject, "FreeCoins", B.Clip("Jump", 0.6f, false, (0.3f, "Execute")));
            free.gameObject.AddComponent<AnimationEvents>().executedEvents.AddPersistentListener(menu, "GiveCoins", free.transform);
            free.OnClick(menu, "CoinsForAds", jump);
            // The nick field, and the leaderboard (it outlives the menu) that hears its renames.
            LeaderBoardScene.Board(main);

            RectTransform bottomArea = Stretched("BottomSafeArea", canvas.transform);
            bottomArea.gameObject.AddComponent<AdaptIphoneX>().getInfoFrom = notch;
            RectTransform down = B.Ui("DownPanel", bottomArea);
            down.anchoredPosition = new Vector2(0, -560);
            menu.downPanel = PanelAnimator(down.gameObject, "DownPanel");
            GameObject shopWindow = BuildShop(root, canvas, shop, menu, scins);
            Sounded(Button("Shop", down, "Shop")).OnClick(shopWindow, "SetActive", true).OnClick(main.gameObject, "SetActive", false);

            // ---- options: sound and language ----
            RectTransform optionsRect = B.Ui("OptionsPanel", canvas.transform);
            B.Animator(optionsRect.gameObject, "Options", B.Clip("OpenAndroid", 0.3f), B.Clip("CloseAndroid", 0.3f));
            OptionsPanel options = optionsRect.gameObject.AddComponent<OptionsPanel>();
            Sounded(Button("Options", upperRect, "Options")).OnClick(options, "Switch");
            Button sound = Button("Sound", optionsRect, "Sound");
            AudioButtonScript soundScript = sound.gameObject.AddComponent<AudioButtonScript>();
            soundScript.soundOn = B.Image("SoundOn", sound.transform).gameObject;
            sound.OnClick(soundScript, "SwitchSound");
            Dropdown language = B.Ui("Language", optionsRect).gameObject.AddComponent<Dropdown>();
            language.captionText = B.Text("LanguageName", language.transform, "English");
            language.gameObject.AddComponent<LocalizationSelector>();
            B.Add<ShowVersion>("Version", optionsRect).gameObject.AddComponent<Text>();

            // ---- the lobby ----
            RectTransform lobby = B.Ui("Lobby", canvas.transform);
            menu.connectedPlayersWindow = lobby.gameObject;
            B.Localized(B.Text("Searching", lobby), "Searching");
            menu.connectedText = B.Text("Connected", lobby);
            menu.connectedPlayersScrollRect = B.Ui("Players", lobby).gameObject.AddComponent<ScrollRect>();
            RectTransform content = B.Ui("Content", menu.connectedPlayersScrollRect.transform);
            menu.connectedPlayersScrollRect.content = content;
            menu.connectedPlayersContainer = content;
            menu.connectedPlayerPrefab = PlayerRow;
            RectTransform tips = B.Ui("Tips", lobby);
            TooltipScript tooltip = tips.gameObject.AddComponent<TooltipScript>();
            B.Animator(tips.gameObject, "Tips", B.Clip("Select", 0.3f));
            tooltip.tooltipText = B.Text("Tip", tips);
            tooltip.tipIcon = B.Image("TipIcon", tips);
            tooltip.tooltipKeys = new Tip[3];
            for (int i = 0; i < 3; i++) tooltip.tooltipKeys[i] = new Tip { key = "tip" + (i + 1), sp = Sprite.Blank("tip" + (i + 1)) };
            Button("NextTip", tips, "NextTip").OnClick(tooltip, "NextTip");
            // Saved hidden: MenuScript shows it on Play. Shown at load, its labels would wake in the first language and
            // miss a switch made before Play (UILangText listens only from its Start).
            lobby.gameObject.SetActive(false);

            // ---- the bus: it flies away when the lobby is full, and its clip lets the level in ----
            GameObject bus = B.Sprite("Bus", root.transform, 3, 1.5f, 10).gameObject;
            bus.AddComponent<BusTrooper>();
            menu.busAnimator = B.Animator(bus, "Bus", B.Clip("FlyAway", 1.5f, false, (1.5f, "Execute")));
            bus.AddComponent<AnimationEvents>().executedEvents.AddPersistentListener(menu, "MakeCanLoad");
            // The camera follows the bus over the map.
            CameraFollow follow = cam.gameObject.AddComponent<CameraFollow>();
            follow.followObject = bus.transform;
            follow.moveZ = false;

            BuildStartScreen(root, canvas);

            // ---- what outlives the menu ----
            B.Add<PlayersInGameList>("PlayersInGameList", null);
            B.Add<Analytics>("Analytics", null).gameObject.AddComponent<AnalyticManager>();
            B.Add<DontDestroyMyBanner>("Banner", null);
        }

        static GameObject BuildShop(GameObject root, Canvas canvas, ShopScript shop, MenuScript menu, ScinManager scins)
        {
            RectTransform window = B.Ui("ShopWindow", canvas.transform);
            Button("Close", window, "Close").OnClick(window.gameObject, "SetActive", false).OnClick(menu.mainPanel, "SetActive", true);
            RectTransform skinsPage = B.Ui("SkinsPage", window);
            RectTransform boostersPage = B.Ui("BoostersPage", window);
            RectTransform coinsPage = B.Ui("CoinsPage", window);
            RectTransform[] pages = { skinsPage, boostersPage, coinsPage };
            string[] tabs = { "Skins", "Boosters", "CoinPacks" };
            shop.buttons = new Button[tabs.Length];
            for (int i = 0; i < tabs.Length; i++)
            {
                Button tab = shop.buttons[i] = Sounded(Button(tabs[i], window, tabs[i]));
                tab.OnClick(shop, "ClickButton", tab);
                for (int p = 0; p < pages.Length; p++) tab.OnClick(pages[p].gameObject, "SetActive", p == i);
            }

            // Skins: a character per skin far off-screen, framed by the skins camera.
            Camera skinsCamera = B.Add<Camera>("SkinsCamera", root.transform);
            skinsCamera.orthographicSize = 2;
            ShopScinsScript skinsShop = skinsCamera.gameObject.AddComponent<ShopScinsScript>();
            skinsShop.scinsCamera = skinsCamera;
            skinsShop.scinManager = scins;
            skinsShop.charackterPrefab = Prefabs.Character.GetComponent<Charackter>();
            skinsShop.positionOffset = 0.2f;
            B.Button("PrevSkin", skinsPage, "<").OnClick(skinsShop, "ShowPrevScin");
            B.Button("NextSkin", skinsPage, ">").OnClick(skinsShop, "ShowNextScin");
            skinsShop.buyButton = Sounded(B.Button("BuySkin", skinsPage, "")).OnClick(skinsShop, "BuyScin");
            skinsShop.scinCostText = skinsShop.buyButton.GetComponentInChildren<Text>();
            skinsShop.chooseButton = Sounded(Button("ChooseSkin", skinsPage, "Choose")).OnClick(skinsShop, "ChooseScin");
            skinsShop.inactiveButton = Button("InUse", skinsPage, "InUse");
            skinsShop.inactiveButton.interactable = false;
            skinsShop.IAPButton = Button("PurchaseSkin", skinsPage, "PurchaseSkin");
            IAP skinIap = Iap(skinsShop.IAPButton.gameObject, "golden_skin");
            skinIap.onPurchased.AddPersistentListener(skinsShop, "BuyIAP");
            skinIap.onPurchased.AddPersistentListener(skinsShop, "UpdateScinCostText");
            skinsShop.IAPButton.OnClick(skinIap, "Buy");

            ShopBoostersScript boostersShop = boostersPage.gameObject.AddComponent<ShopBoostersScript>();
            boostersShop.bonusPanel = BonusPanel;
            boostersShop.bonusesContainer = B.Ui("Panels", boostersPage);

            // Coin packs: the sale row on top (bought once; then its other packs join the main grid).
            ShopIAPsScript iaps = coinsPage.gameObject.AddComponent<ShopIAPsScript>();
            shop.IapsSaleContainer = Grid("SaleRow", coinsPage);
            shop.IapsContainer = Grid("Packs", coinsPage);
            IAPScript sale = Pack("Sale", shop.IapsSaleContainer.transform, "sale_pack", 1000, "$1.99");
            sale.onlyOnce = true;
            B.Localized(B.Text("SaleText", sale.transform), "Sale");
            sale.onBuyEvent.AddPersistentListener(sale.gameObject, "SetActive", false);
            sale.iap.onPurchased.AddPersistentListener(skinsShop, "BuyIAP");
            sale.iap.onPurchased.AddPersistentListener(skinsShop, "UpdateScinCostText");
            sale.iap.onPurchased.AddPersistentListener(shop, "SaleBuyed");
            IAPScript big = Pack("Coins3", shop.IapsSaleContainer.transform, "coins_big", 5000, "$4.99");
            shop.containerChildrens = new List<IAPScript> { sale, big };
            IAPScript[] packs = { sale, big, Pack("Coins1", shop.IapsContainer.transform, "coins_small", 500, "$0.99"), Pack("Coins2", shop.IapsContainer.transform, "coins_medium", 1200, "$1.99") };
            iaps.IAPScripts = new DelayedObject[packs.Length];
            for (int i = 0; i < packs.Length; i++) iaps.IAPScripts[i] = new DelayedObject { anim = packs[i].GetComponent<Animator>(), delay = 0.1f };

            boostersPage.gameObject.SetActive(false);
            coinsPage.gameObject.SetActive(false);
            window.gameObject.SetActive(false);
            return window.gameObject;
        }

        static GridScalar Grid(string name, Transform parent)
        {
            RectTransform r = B.Ui(name, parent);
            r.sizeDelta = new Vector2(600, 300);
            r.gameObject.AddComponent<GridLayoutGroup>().constraintCount = 2;
            return r.gameObject.AddComponent<GridScalar>();
        }

        static IAP Iap(GameObject g, string id)
        {
            IAP iap = g.AddComponent<IAP>();
            iap.iapName = id;
            return iap;
        }

        static IAPScript Pack(string name, Transform parent, string id, int coins, string cost)
        {
            RectTransform r = B.Ui(name, parent);
            B.Animator(r.gameObject, name, B.Clip("Appear", 0.3f)).runtimeAnimatorController.defaultClip = "Appear";
            IAPScript pack = r.gameObject.AddComponent<IAPScript>();
            pack.iap = Iap(r.gameObject, id);
            pack.iap.onPurchased.AddPersistentListener(pack, "InvokeBuyEvent");
            pack.giveMoneyCount = coins;
            pack.giveMoneyText = B.Text(name + "Amount", r);
            pack.buyIAPButton = B.Button("Buy" + name, r, cost);
            pack.costText = pack.buyIAPButton.GetComponentInChildren<Text>();
            return pack;
        }

        // The booster chooser and the countdown before the drop, and the flash that hides the switch.
        static void BuildStartScreen(GameObject root, Canvas canvas)
        {
            StartGameManager start = B.Add<StartGameManager>("StartGameManager", canvas.transform);
            start.menu = root;
            RectTransform panel = B.Ui("StartPanel", canvas.transform);
            start.startGamePanel = panel;
            B.Localized(B.Text("ChooseBooster", panel), "ChooseBooster");
            start.countdownText = B.Text("Countdown", panel);
            start.boostersContainer = B.Ui("Boosters", panel);
            foreach (string name in Boosters)
            {
                RectTransform r = B.Ui(name + "Panel", start.boostersContainer);
                UIBonusPanel p = r.gameObject.AddComponent<UIBonusPanel>();
                B.Animator(r.gameObject, "BonusPanel", B.Clip("Select", 0.2f));
                p.buyButton = Button(name, r, name);
                p.buttonImage = p.buyButton.image;
                p.spriteBoosterActivated = Sprite.Blank("boosterOn");
                p.spriteBoosterDisactivated = Sprite.Blank("boosterOff");
                p.bonusIcon = B.Ui("Icon", r);
                p.countText = B.Text(name + "Count", r);
            }
            RectTransform emergency = B.Ui("Emergency", panel);
            start.emergencyPanel = B.Animator(emergency.gameObject, "Emergency", B.Clip("Hide", 0.3f), B.Clip("Show", 0.3f));
            start.emergencyOn = B.Localized(B.Text("TakeBooster", emergency), "TakeBooster").gameObject;
            start.emergencyOff = B.Localized(B.Text("NoBoosters", emergency), "NoBoosters").gameObject;

            FlashLight flash = B.Add<FlashLight>("Flash", canvas.transform);
            flash.whiteImage = flash.GetComponent<Image>();
            flash.whiteImage.color = new Color(1, 1, 1, 0);
            flash.curve = B.Curve(0, 0, 0.5f, 1, 1, 0);
            flash.flashTime = 0.6f;
            start.flash = flash;
        }

        static Animator PanelAnimator(GameObject g, string name)
        {
            Animator a = B.Animator(g, name, B.Clip("Appear", 0.5f), B.Clip("Hide", 0.5f, false, (0.5f, "Disactivate")));
            a.runtimeAnimatorController.defaultClip = "Appear";
            g.AddComponent<Disactivater>();
            return a;
        }

        static RectTransform Stretched(string name, Transform parent)
        {
            RectTransform r = B.Ui(name, parent);
            r.anchorMin = Vector2.zero;
            r.anchorMax = Vector2.one;
            r.sizeDelta = Vector2.zero;
            return r;
        }

        static Button Sounded(Button b)
        {
            b.gameObject.AddComponent<ButtonSound>().clip = B.Sound("click");
            return b;
        }

        /// <summary>A button whose label shows the text of a localization key (none when the key is null).</summary>
        internal static Button Button(string name, Transform parent, string key)
        {
            Button b = B.Button(name, parent, key == null ? null : "");
            if (key != null) B.Localized(b.GetComponentInChildren<Text>(), key);
            return b;
        }

    }
}
