// The host's part: layers, the scenes in build order, the prefabs and the Resources, as a Unity project holds them.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Host
    {
        public const int CharLayer = 8, RadarLayer = 9, HoseLayer = 10, FieldLayer = 11, ItemLayer = 12;
        public static readonly string[] SceneNames = { "Splash", "Menu", "Level", "FirstScene" };

        /// <summary>A clean engine with the project's layers, scenes, prefabs and Resources registered.</summary>
        public static void Setup()
        {
            Engine.Reset();
            LayerMask.SetLayerName(0, "Default");
            LayerMask.SetLayerName(5, "UI");
            LayerMask.SetLayerName(CharLayer, "Char");
            LayerMask.SetLayerName(RadarLayer, "Radar");
            LayerMask.SetLayerName(HoseLayer, "Hose");
            LayerMask.SetLayerName(FieldLayer, "Field");
            LayerMask.SetLayerName(ItemLayer, "Items");
            // Only characters touch anything: radars, hose ends, the field and items see characters alone.
            for (int a = 0; a < 32; a++)
                for (int b = 0; b < 32; b++)
                    Physics2D.IgnoreLayerCollision(a, b, a != CharLayer && b != CharLayer);
            SceneManager.Register("Splash", SplashScene.Build);
            SceneManager.Register("Menu", MenuScene.Build);
            SceneManager.Register("Level", LevelScene.Build);
            SceneManager.Register("FirstScene", LeaderBoardScene.Build);
            Engine.Build(() => Prefabs.Build(Engine.PrefabRoot.transform));
            Engine.Build(() => MenuScene.BuildPrefabs(Engine.PrefabRoot.transform));
            LeaderBoardHost.Start();
        }

        /// <summary>A data file shipped with the game (src/Resources), copied beside the program.</summary>
        public static string DataFile(string relative)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", relative));
        }
    }
}
