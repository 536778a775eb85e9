/*
 * Checks a generated level through the game's own singletons. Each test starts a level with
 * Play.Level, optionally with a seed and saved preferences, then drives frames with Engine.Step,
 * Run and RunUntil and reads MapGenerator.Instance, GameManager.Instance and PlayerPrefs. Map
 * tests walk the boolean road grid, where true marks a road cell, with a four-way flood fill. Play
 * tests kill, move or freeze characters and then check standings, awards and the final panel. The
 * Player and Bots helpers read the singletons again on every use, so they follow whatever level is
 * current.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LevelTests
    {
        /// <summary>
        /// Breadth-first flood fill that uses the list as its own queue: each listed cell in turn
        /// adds those of its four side neighbours that are inside the grid, are road and are not
        /// listed yet. The result includes the start cell itself. For roads at (0,0), (0,1) and
        /// (2,2), starting at (0,0) gives two cells, because (2,2) touches neither.
        /// </summary>
        static List<Vector2Int> Reachable(bool[,] map, Vector2Int from)
        {
            List<Vector2Int> seen = new List<Vector2Int> { from };
            for (int i = 0; i < seen.Count; i++)
                foreach (Vector2Int d in new[] { new Vector2Int(0, 1), new Vector2Int(0, -1), new Vector2Int(-1, 0), new Vector2Int(1, 0) })
                {
                    Vector2Int n = seen[i] + d;
                    if (n.x >= 0 && n.y >= 0 && n.x < map.GetLength(0) && n.y < map.GetLength(1) && map[n.x, n.y] && !seen.Contains(n)) seen.Add(n);
                }
            return seen;
        }

        [Fact]
        public void MapGeneratesOneConnectedRoadNetworkWithCharactersOnRoads()
        {
            // Three fixed seeds give three maps, and CheckMap checks each one in full.
            foreach (int seed in new[] { 1, 7, 42 }) CheckMap(seed);
            // minDistance 0, allowed in the inspector, still ends with a map (generated again from the editor's menu).
            MapGenerator map = MapGenerator.Instance;
            // With a zero minimum distance and isEditor set, one MoveNext of the generation
            // coroutine runs on a worker thread with a 30-second limit, so a generation that never
            // finishes fails the test instead of hanging it. isEditor is set back to false right
            // after, and the map must then hold at least one road cell.
            map.minDistance = 0;
            Application.isEditor = true;
            bool done = System.Threading.Tasks.Task.Run(() => map.MapGenerationCoruetine().MoveNext()).Wait(30000);
            Application.isEditor = false;
            Assert.True(done);
            Assert.Contains(true, map.map.Cast<bool>());
        }

        static void CheckMap(int seed)
        {
            Play.Level(seed);
            MapGenerator map = MapGenerator.Instance;
            List<Vector2Int> roads = new List<Vector2Int>();
            for (int x = 0; x < map.mapSize; x++)
                for (int y = 0; y < map.mapSize; y++)
                    if (map.map[x, y]) roads.Add(new Vector2Int(x, y));
            Assert.NotEmpty(roads);
            Assert.Equal(roads.Count, Reachable(map.map, roads[0]).Count);
            List<Charackter> chars = map.SpawnedCharackters;
            Assert.True(chars.Count > 1);
            foreach (Charackter c in chars)
            {
                Vector2Int cell = map.WorldToMapPos(c.transform.position);
                Assert.True(map.map[cell.x, cell.y]);
            }
            Assert.Single(chars, c => c.IsPlayer);
            Assert.Same(chars.Single(c => c.IsPlayer), GameManager.Instance.PlayerController);
        }
    
        static Charackter Player { get { return GameManager.Instance.PlayerController; } }
        /// <summary>
        /// Destroyed characters compare equal to null under Unity's object equality, so killed bots
        /// drop out here. Callers copy the result with ToList to keep one fixed order.
        /// </summary>
        static IEnumerable<Charackter> Bots { get { return MapGenerator.Instance.SpawnedCharackters.Where(c => c != null && !c.IsPlayer); } }

        [Fact]
        public void MapHasBackgroundScenerySpringsAtDeadEndsAndKeepsSpawningLootBoxes()
        {
            Play.Level();
            MapGenerator map = MapGenerator.Instance;
            Assert.NotNull(map.BackRenderer);
            // At least one sprite under the map's parent must use one of the pack's background
            // sprites.
            Assert.Contains(map.mapParent.GetComponentsInChildren<SpriteRenderer>(), r => map.roadsSpritePack.backObjesct.Any(b => b.sp == r.sprite));
            // A dead end is a road cell with exactly one neighbour as FindNeighbors counts them
            // with true. There must be as many DumperScripts as dead ends, and each must sit on
            // one.
            List<Vector2Int> deadEnds = map.FilledPoints.Where(p => map.FindNeighbors(p, true).Count == 1).ToList();
            DumperScript[] springs = Object.FindObjectsOfType<DumperScript>();
            Assert.Equal(deadEnds.Count, springs.Length);
            Assert.All(springs, s => Assert.Contains(map.WorldToMapPos(s.transform.position), deadEnds));
            Assert.Empty(map.SpawnedLootboxes);
            // Characters are frozen so none reaches a box. After three spawn periods plus 0.1 s
            // exactly three boxes exist, each on a road cell.
            foreach (Charackter c in map.SpawnedCharackters) c.IsCanMove = false;
            Engine.Run(map.spawnFrequency * 3 + 0.1f);
            Assert.Equal(3, map.SpawnedLootboxes.Count);
            Assert.All(map.SpawnedLootboxes, b => Assert.True(map.map[map.WorldToMapPos(b.transform.position).x, map.WorldToMapPos(b.transform.position).y]));
        }

        [Fact]
        public void MatchStartsAtOnceWithSkillFromSavedKills()
        {
            Play.Level(7, ("KillsCount", 7), ("PlayCount", 4));
            // The match does not wait: after one frame all ten characters are counted and can
            // move, and PlayCount rises from 4 to 5.
            Engine.Step();
            Assert.Equal("10/10", Play.Find<Text>("PlayersCount").text);
            Assert.Equal(5, PlayerPrefs.GetInt("PlayCount"));
            // 7 kills between the fools limit (5) and the noob limit (10): 0.4 of the way from 0.2 to 1.
            Assert.Equal(0.52f, GameManager.Instance.IIPower, 3);
            Assert.All(MapGenerator.Instance.SpawnedCharackters, c => Assert.True(c.IsCanMove));
        }

        [Fact]
        public void SkillRampsFromFoolsToFullWithSavedKills()
        {
            Play.Level();
            Engine.Step();
            GameManager gm = GameManager.Instance;
            float[] expected = { 0.2f, 0.2f, 0.36f, 0.84f, 0.84f };
            int[] kills = { 0, 4, 6, 9, 30 };
            for (int i = 0; i < kills.Length; i++)
            {
                // IIPower is reset to 0.84 before each StartGame, so an unchanged 0.84 shows the
                // case left it alone. 0 and 4 kills, below the fools limit of 5, give 0.2. 6 kills
                // give 0.2 + 0.2 × 0.8 = 0.36, and 9 give 0.2 + 0.8 × 0.8 = 0.84. 30 kills, past
                // the noob limit, keep the 0.84.
                gm.IIPower = 0.84f;
                PlayerPrefs.SetInt("KillsCount", kills[i]);
                gm.StartGame();
                Assert.Equal(expected[i], gm.IIPower, 3);
            }
        }

        [Fact]
        public void PlayerWalksTurnsOnlyWhereTheRoadAllowsAndDiesOffTheRoad()
        {
            Play.Level();
            Engine.Step();
            MapGenerator map = MapGenerator.Instance;
            Charackter p = Player;
            Vector3 start = p.transform.position;
            Engine.Run(0.5f);
            // Half a second of walking must cover more than half a unit.
            Assert.True(Vector3.Distance(start, p.transform.position) > 0.5f);
            // Turn left where the cell half a cell ahead has a road on its left; elsewhere the tap does nothing.
            bool LeftOpen()
            {
                Vector2Int ahead = map.WorldToMapPos(p.transform.position + p.transform.up * (map.RoadRend.bounds.size.x / p.moveSpeed) * 0.5f);
                return map.FindNeighbors(ahead).Contains(p.PointAfterRotate(ahead, 90));
            }
            // First wait for a spot where the left is closed and no turn runs: a tap there must
            // not start a turn. Then wait for an open left with the button enabled. The tap there
            // starts a turn that, half a second later, has added 90 degrees to the heading,
            // compared to whole degrees.
            Assert.True(Engine.RunUntil(() => !LeftOpen() && !p.IsRotate, 20));
            Play.Find<Button>("TurnLeft").Click();
            Assert.False(p.IsRotate);
            Assert.True(Engine.RunUntil(() => LeftOpen() && !p.IsRotate && Play.Find<Button>("TurnLeft").interactable, 30));
            float heading = p.transform.eulerAngles.z;
            Play.Find<Button>("TurnLeft").Click();
            Assert.True(p.IsRotate);
            Engine.Run(0.5f);
            Assert.Equal(0, Mathf.DeltaAngle(heading + 90, p.transform.eulerAngles.z), 0);
            // Cell (0,0) must not be road. The player is moved to a point near it, dies on the
            // next frame, is destroyed on the frame after that, and the count drops to 9/10.
            Vector2Int off = new Vector2Int(0, 0);
            Assert.False(map.map[off.x, off.y]);
            p.transform.position = map.PosToWorld(off + new Vector2Int(1, 1)) - new Vector3(1.5f, 1.5f, 0);
            Engine.Step();
            Assert.True(p.IsDeath);
            Engine.Step();
            Assert.True(p == null);
            Assert.Equal("9/10", Play.Find<Text>("PlayersCount").text);
        }

        [Fact]
        public void BotsWalkTurnAndChaseTargetsAlongFoundPaths()
        {
            Play.Level(3);
            Engine.Step();
            List<Charackter> bots = Bots.ToList();
            Dictionary<Charackter, Vector3> start = bots.ToDictionary(b => b, b => b.transform.position);
            HashSet<Charackter> moved = new HashSet<Charackter>(), turned = new HashSet<Charackter>(), chasing = new HashSet<Charackter>();
            Dictionary<Charackter, float> heading = bots.ToDictionary(b => b, b => b.transform.eulerAngles.z);
            // The check never ends the run early, so it watches a full eight seconds. A bot is
            // marked as moved once more than a unit from its start, as turned once its heading
            // differs by over 80 degrees with no turn running, and as chasing while it follows a
            // path toward a character. Every bot must have moved, at least one must have turned
            // and at least one must have chased; bots that die keep their earlier marks.
            Engine.RunUntil(() =>
            {
                foreach (Charackter b in bots.Where(b => b != null))
                {
                    if (Vector3.Distance(start[b], b.transform.position) > 1) moved.Add(b);
                    if (Mathf.Abs(Mathf.DeltaAngle(heading[b], b.transform.eulerAngles.z)) > 80 && !b.IsRotate) turned.Add(b);
                    if (b.Target != null && b.Target.GetComponent<Charackter>() != null && b.FindingPath) chasing.Add(b);
                }
                return false;
            }, 8);
            Assert.Equal(bots.Count, moved.Count);
            Assert.NotEmpty(turned);
            Assert.NotEmpty(chasing);
        }

        [Fact]
        public void PathFinderFindsAWayAlongTheRoads()
        {
            Play.Level();
            MapGenerator map = MapGenerator.Instance;
            Vector2Int from = map.FilledPoints[0], to = map.FilledPoints[map.FilledPoints.Count - 1];
            List<Vector2Int> path = null;
            map.StartCoroutine(map.FindPathCoruetine(from, to, new Vector2Int(-1, -1), found => path = found));
            // The path arrives through the callback. Its index 1 is the start and its last entry
            // is the goal. From index 2 on, every cell is road and one side step from the cell
            // before; entry 0 is not checked.
            Assert.True(Engine.RunUntil(() => path != null, 5));
            Assert.Equal(from, path[1]);
            Assert.Equal(to, path[path.Count - 1]);
            for (int i = 2; i < path.Count; i++)
            {
                Assert.True(map.map[path[i].x, path[i].y]);
                Assert.Equal(1, Mathf.Abs(path[i].x - path[i - 1].x) + Mathf.Abs(path[i].y - path[i - 1].y));
            }
        }

        [Fact]
        public void ForwardDistanceCountsRoadCellsAhead()
        {
            Play.Level();
            MapGenerator map = MapGenerator.Instance;
            Vector2Int dir = new Vector2Int(1, 0);
            // p is a road cell with road on at least its next two cells to the right, and run
            // counts the unbroken road cells after it. The forward distance is one less than that
            // run, is capped by the limit (a limit of 1 gives 1) and is 0 for a zero direction.
            // With roads at x+1 to x+3, run is 3 and the distance is 2.
            Vector2Int p = map.FilledPoints.First(c => map.map[c.x + 1, c.y] && map.map[c.x + 2, c.y]);
            int run = 0;
            while (map.map[p.x + run + 1, p.y]) run++;
            Assert.Equal(run - 1, map.GetForwardDistance(p, dir, 100));
            Assert.Equal(1, map.GetForwardDistance(p, dir, 1));
            Assert.Equal(0, map.GetForwardDistance(p, Vector2Int.zero, 5));
        }
    
        [Fact]
        public void DeathsFillStandingsAndThePlayersPlaceGivesItsAwardAndTheFinalPanel()
        {
            Play.Level();
            Engine.Step();
            GameManager gm = GameManager.Instance;
            List<Charackter> bots = Bots.ToList();
            // Two bots die first, taking places 10 and 9. The first to die fills the bottom row,
            // Row10.
            bots[0].Kill(null);
            bots[1].Kill(null);
            Assert.Equal("8/10", Play.Find<Text>("PlayersCount").text);
            Assert.Equal(bots[0].playerName, GameManager.Instance.finalPanelContainer.Find("Row10").GetComponent<playerUIPanel>().playerName.text);
            // The player pops a bot and is popped fourth: place 7 gives award [6] plus what it gathered.
            bots[2].Blow(Player);
            // Together with the blow above this makes five blows, which pop bots[2] (place 8) and
            // credit the player with one kill, shown in the Score text. bots[4] dies after the
            // player, so the player's award is already fixed.
            for (int i = 0; i < 4; i++) bots[2].Blow(Player);
            Assert.True(bots[2].IsDeath);
            Assert.Equal(1, Player.KilledCount);
            Assert.Equal("1", Play.Find<Text>("Score").text);
            Player.Kill(bots[3]);
            bots[4].Kill(null);
            AwardForPlace award = gm.awardsForPlace[6];
            Assert.Equal(award.exp + gm.expForKill, PlayerPrefs.GetInt("giveExp"));
            Assert.Equal(award.money + gm.moneyForKill, PlayerPrefs.GetInt("giveMoney"));
            // Within the panel delay plus one second the final panel opens. The camera follows the
            // killer, the place reads 7 beside the Lose text, and the shoot button is gone. The
            // Menu button loads the Menu scene on the next frame.
            Assert.True(Engine.RunUntil(() => Play.Find<FinalPanelScript>("FinalPanel") != null, gm.finalPanelDelay + 1));
            Assert.Same(bots[3].transform, FollowCamScript.instance.Target);
            Assert.Equal("7", Play.Find<Text>("Place").text);
            Assert.NotNull(Play.Find<Text>("Lose"));
            Assert.Null(Play.Find<Text>("Win"));
            Assert.Null(Play.Find<Button>("Shoot"));
            Play.Find<Button>("Menu").Click();
            Engine.Step();
            Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void LastOneStandingWinsFirstPlace()
        {
            Play.Level();
            Engine.Step();
            // With every bot killed by no one, the player takes place 1, earns exactly award 0's
            // exp, and can no longer move.
            foreach (Charackter b in Bots.ToList()) b.Kill(null);
            Assert.True(Engine.RunUntil(() => Play.Find<FinalPanelScript>("FinalPanel") != null, 3));
            Assert.Equal("1", Play.Find<Text>("Place").text);
            Assert.NotNull(Play.Find<Text>("Win"));
            Assert.Equal(GameManager.Instance.awardsForPlace[0].exp, PlayerPrefs.GetInt("giveExp"));
            Assert.False(Player.IsCanMove);
        }

        [Fact]
        public void FieldShrinksAndACountdownKillsWhoStaysOutsideUnlessItComesBack()
        {
            Play.Level();
            EnergoFieldScript field = Object.FindObjectOfType<EnergoFieldScript>();
            Engine.Step();
            // The field's size must shrink within one second.
            float size = field.size;
            Engine.Run(1);
            Assert.True(field.size < size);
            Charackter p = Player;
            Transform bars = Play.Find<Transform>("ActiveBonuses");
            Vector3 centre = field.transform.position;
            // The centre is moved so the player lies five units beyond half the field's size,
            // which puts the player outside. One countdown bar then appears, and a second later it
            // is 0.7 to 0.85 full.
            field.transform.position = p.transform.position + Vector3.right * (field.size / 2 + 5);
            Engine.Step();
            Assert.Equal(1, bars.childCount);
            Engine.Run(1);
            Image bar = bars.GetChild(0).GetComponent<ActiveBonusUIScript>().progressBarFilled;
            Assert.InRange(bar.fillAmount, 0.7f, 0.85f);
            // Back inside, a full liveTimeInDeathZone passes without death and the bar is gone.
            // Outside again for that time plus 0.1 s, the player dies.
            field.transform.position = centre;
            Engine.Run(GameManager.Instance.liveTimeInDeathZone);
            Assert.False(p.IsDeath);
            Assert.Equal(0, bars.childCount);
            field.transform.position = p.transform.position + Vector3.right * (field.size / 2 + 5);
            Engine.Run(GameManager.Instance.liveTimeInDeathZone + 0.1f);
            Assert.True(p.IsDeath);
        }

        [Fact]
        public void LeftAloneAMatchEndsByItself()
        {
            Play.Level();
            // The 0.3-second constriction is set before the first frame and the 2-second
            // death-zone limit right after it. With no input the match then ends within 60 seconds
            // of frames and pays some exp.
            Object.FindObjectOfType<EnergoFieldScript>().constrictionTime = 0.3f;
            Engine.Step();
            GameManager.Instance.liveTimeInDeathZone = 2;
            Assert.True(Engine.RunUntil(() => Play.Find<FinalPanelScript>("FinalPanel") != null, 60));
            Assert.True(PlayerPrefs.GetInt("giveExp") > 0);
        }
    }
}
