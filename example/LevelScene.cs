// The level scene (the one MenuScript.loadLEvelName names), built as its scene file would hold it.
using System.Collections.Generic;
using GameCore.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class LevelScene
    {
        public static void Build()
        {
            Camera cam = B.Add<Camera>("Main Camera", null);
            cam.tag = "MainCamera";
            cam.orthographicSize = 7;
            cam.transform.position = new Vector3(0, 0, -10);
            FollowCamScript follow = cam.gameObject.AddComponent<FollowCamScript>();
            follow.offset = new Vector3(0, 0, -10);
            follow.additionalAngle = 0;

            ScinManager scins = B.Add<ScinManager>("ScinManager", null);
            scins.ranks = Prefabs.Ranks;

            EnergoFieldScript field = B.Add<EnergoFieldScript>("EnergoField", null);
            field.constrictionTime = 2;
            field.innerFieldSize = 0.5f;
            field.fieldSprite = B.Sprite("Field", field.transform, 1, 1, 20);
            field.innerFieldSprite = B.Sprite("InnerField", field.transform, 1, 1, 19);
            field.spriteMasc = B.Add<SpriteMask>("Mask", field.transform);
            field.innerCircle = B.Sprite("SafeCircle", field.transform, 1, 1, 18);
            field.innerCircle.tag = "ElectricField";
            field.innerCircle.gameObject.layer = Host.FieldLayer;
            CircleCollider2D safe = field.innerCircle.gameObject.AddComponent<CircleCollider2D>();
            safe.isTrigger = true;
            safe.radius = 0.5f;
            field.size = 1000;

            B.Add<FlyingManager>("FlyingManager", null);
            // The light the characters' blob shadows fall away from, and the touch tracker.
            B.Add<MyLight>("Light", null).transform.rotation = Quaternion.Euler(20, 0, 0);
            B.Add<TouchManager>("TouchManager", null);

            // ---- the gameplay canvas ----
            GameObject level = B.Go("Level");
            Canvas canvas = B.Canvas("GameCanvas");
            // Under the level root, so the gameplay UI hides with the level while the menu holds the drop.
            canvas.transform.SetParent(level.transform, false);
            GameManager gm = B.Add<GameManager>("GameManager", level.transform);
            gm.canvas = canvas;
            RectTransform ui = B.Ui("GameplayUI", canvas.transform);
            gm.gameplayUI = ui.gameObject;
            gm.shootBtn = B.Button("Shoot", ui, "Shoot");
            gm.turnLeftBtn = B.Button("TurnLeft", ui, "<");
            gm.turnRightBtn = B.Button("TurnRight", ui, ">");
            gm.turnLeftBtn.transform.localPosition = new Vector3(-260, -500, 0);
            gm.turnRightBtn.transform.localPosition = new Vector3(260, -500, 0);
            gm.shootBtn.transform.localPosition = new Vector3(0, -500, 0);
            gm.boosterButton = B.Button("Booster", ui);
            gm.bonusUIContainer = B.Ui("Boosters", gm.boosterButton.transform);
            gm.bonusIcon = B.Image("BonusIcon", gm.boosterButton.transform);
            // Halfway through each turn of the icon the roulette's next booster shows; the finish clip ends on the won one
            // (the icon's second event goes through a second relay: both relays would hear the same method name).
            B.Animator(gm.bonusIcon.gameObject, "BonusIcon", B.Clip("Change", 0.25f, false, (0.125f, "Execute")), B.Clip("Finish", 0.3f, false, (0.3f, "Finish")));
            gm.bonusIcon.gameObject.AddComponent<AnimationEvents>().executedEvents.AddPersistentListener(gm, "ChangeRouletSprite");
            gm.bonusIcon.gameObject.AddComponent<FinishEvents>().executedEvents.AddPersistentListener(gm, "ActivateBonus");
            gm.roulettCurve = B.Curve(0, 0.05f, 0.7f, 0.15f, 1, 0.4f);
            gm.rouletTime = 3;
            gm.uiBarrelsContainer = B.Ui("Barrels", ui);
            for (int i = 0; i < 3; i++)
                B.Animator(B.Image("Barrel" + (i + 1), gm.uiBarrelsContainer).gameObject, "Barrel", B.Clip("Full", 0.2f), B.Clip("!Full", 0.2f));
            gm.activeBonusContainer = B.Ui("ActiveBonuses", ui);
            gm.activeBonusPrefab = Prefabs.ActiveBonus;
            gm.killZoneSprite = Sprite.Blank("killZone");
            gm.debuffProgressSprite = Sprite.Blank("debuff");
            gm.playersCountText = B.Text("PlayersCount", ui);
            gm.scoresText = B.Text("Score", ui);
            gm.bubblePrefab = Prefabs.Bubble;
            gm.bubblesCount = 3;
            gm.speedEffect = B.Add<ParticleSystem>("SpeedEffect", cam.transform);
            // The match's opening horn: once, when the camera first frames a fighter on the ground.
            B.Add<CircleCollider2D>("Horn", cam.transform).gameObject.AddComponent<TriggerEvent>().invokeEvent.AddPersistentListener(gm, "PlaySound", B.Sound("horn"));
            gm.liveTimeInDeathZone = 5;
            gm.expForKill = 10;
            gm.moneyForKill = 10;

            FinalPanelScript final = B.Add<FinalPanelScript>("FinalPanel", canvas.transform);
            final.place = B.Text("Place", final.transform);
            final.exp = B.Text("Exp", final.transform);
            final.coins = B.Text("Coins", final.transform);
            final.winText = B.Text("Win", final.transform);
            final.failText = B.Text("Lose", final.transform);
            Localizator labels = final.gameObject.AddComponent<Localizator>();
            labels.lables = new List<Text> { final.winText, final.failText };
            labels.names = new List<string> { "Win", "Lose" };
            gm.finalPanel = final;
            gm.finalPanelContainer = B.Ui("Standings", final.transform);
            gm.awardsForPlace = new AwardForPlace[10];
            for (int i = 0; i < 10; i++)
            {
                gm.awardsForPlace[i] = new AwardForPlace { exp = 100 - i * 10, money = 100 - i * 10 };
                StandingsRow(gm.finalPanelContainer, i);
            }
            B.Button("Menu", final.transform, "Menu").OnClick(gm, "LoadMenu");
            gm.finalTutorialPanel = B.Ui("FinalTutorialPanel", canvas.transform);

            FlashLight flash = B.Add<FlashLight>("Flash", canvas.transform);
            flash.whiteImage = flash.GetComponent<Image>();
            flash.curve = B.Curve(0, 0, 0.5f, 1, 1, 0);
            flash.activeModeOnFinish = false;
            flash.flashTime = 0.6f;
            gm.flashLight = flash;

            AudioManager audio = B.Add<AudioManager>("GameAudio", level.transform);
            audio.audioSourceSounds = B.Add<AudioSource>("Sounds", audio.transform);
            audio.audioSourceMusic = B.Add<AudioSource>("Music", audio.transform);
            audio.gameObject.SetActive(false);
            gm.gameAudioManager = audio;

            TutorialScript tutorial = B.Add<TutorialScript>("Tutorial", canvas.transform);
            tutorial.finger = B.Image("Finger", canvas.transform).transform;
            tutorial.tutorialText = B.Localized(B.Text("TutorialText", tutorial.transform), "TutorialTurn");
            // The text's appear clip opens the tutorial; TutorialScript.Awake hides the text once the tutorial is done.
            B.Animator(tutorial.tutorialText.gameObject, "TutorialText", B.Clip("Appear", 0.2f, false, (0.2f, "Execute"))).runtimeAnimatorController.defaultClip = "Appear";
            tutorial.tutorialText.gameObject.AddComponent<AnimationEvents>().executedEvents.AddPersistentListener(tutorial, "Phase0");

            // ---- the map ----
            MapGenerator map = B.Add<MapGenerator>("MapGenerator", level.transform);
            map.gameManager = gm;
            map.roadsSpritePack = Prefabs.Roads;
            map.mapParent = B.Go("Map", level.transform).transform;
            map.roadPrefab = Prefabs.Road;
            map.backPrefab = Prefabs.Back;
            map.backObjPrefab = Prefabs.BackObject;
            map.trapPrefab = Prefabs.Trap;
            map.dumperPrefab = Prefabs.Dumper;
            map.charackterPrefab = Prefabs.Character;
            map.lootboxPrefab = new[] { Prefabs.BulletsBox, Prefabs.BoostersBox };
            map.isClearMethodUse = true;
            map.mapSize = 20;
            map.minDistance = 3;
            map.enemiesCount = 10;
            map.lootboxCount = 10;
            map.spawnFrequency = 3;
            map.rubbishFilling = 0.3f;
        }

        static void StandingsRow(Transform parent, int index)
        {
            RectTransform r = B.Ui("Row" + (index + 1), parent);
            B.Image("Background", r);
            playerUIPanel row = r.gameObject.AddComponent<playerUIPanel>();
            row.place = B.Text("Place", r);
            row.playerName = B.Text("Name", r);
            row.levelText = B.Text("Level", r);
            row.killedCountText = B.Text("Kills", r);
            row.expForPlaceText = B.Text("Exp", r);
            row.icon = B.Image("Icon", r);
            row.rank = B.Image("Rank", r);
        }
    }
}
