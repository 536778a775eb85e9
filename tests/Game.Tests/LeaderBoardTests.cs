// The leaderboard's jobs through the game's own code, against the server's stand-in on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Example;
using GameCore.LeaderBoard;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Server = LeaderBoardServer.Server;

/// <summary>
/// xUnit makes a new instance for each test and disposes it afterwards. Each test therefore gets
/// its own Server, a reset engine and a preferences file of its own.
/// </summary>
public class LeaderBoardTests : IDisposable
{
    readonly Server server = new Server();
    LeaderBoard lb;
    NickInputField nick;
    NickDB nickDB;
    /// <summary>
    /// Never cleared, so Search's running-count check and its wait for found.Count == n hold for
    /// one Search call per test.
    /// </summary>
    readonly List<string> found = new List<string>();

    public LeaderBoardTests()
    {
        Engine.Reset();
        // A fresh temporary file for each test keeps one test's saved names and scores out of the
        // next; Dispose deletes it.
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "lb-" + Guid.NewGuid() + ".txt");
        // The board appends an action and its arguments to this prefix, as GetURLEscapesArguments
        // shows, so every request goes to the Server started here.
        LeaderBoard.url = server.Start() + "multiLeaderboard.php?action=";
    }

    public void Dispose() { server.Stop(); File.Delete(PlayerPrefs.FilePath); }

    // Frames until the condition holds; a frame takes at least a millisecond, as the requests are real.
    static void Until(Func<bool> done, float seconds = 60)
    {
        // A false result from RunUntil fails the test here, so callers need no assertion of their
        // own.
        Assert.True(Engine.RunUntil(() => { if (done()) return true; Thread.Sleep(1); return false; }, seconds));
    }

    // The menu's leaderboard part, as the example's scenes build it: the nick field and the LeaderBoard.
    void Menu()
    {
        // The nick field and name store come from the board built here. Waiting for a non-empty
        // myName puts the starting name in place before a test acts.
        Engine.Build(() => lb = LeaderBoardScene.Board(Builder.Go("Main").transform));
        nick = lb.nick;
        nickDB = lb.nickDB;
        Until(() => lb.myName != "");
    }

    BestPlayers Bests()
    {
        BestPlayers bests = null;
        Engine.Build(() =>
        {
            bests = Builder.Add<BestPlayers>("Bests", null);
            bests.places = new Text[10];
            // Ten place rows and one own-place row are made in the same Build call that adds the
            // component; the top-ten test reads the rows by indices 0 to 9.
            for (int i = 0; i < 10; i++) bests.places[i] = Builder.Text("Place", bests.transform);
            bests.yourPlace = Builder.Text("Yours", bests.transform);
        });
        return bests;
    }

    void Report(string name, int score)
    {
        // Null means the callback has not run yet. The wait ends on either answer, and only
        // success then passes.
        bool? ok = null;
        lb.ReportScore(name, score, b => ok = b);
        Until(() => ok != null);
        Assert.True(ok);
    }

    void Search(int n)
    {
        // Each answer brings a 1-based counter, a name and a level in 1 to 24. The counter is
        // checked against found.Count + 1, so answers must arrive in order.
        lb.SearchOtherPlayers(n, (c, name, level) =>
        {
            Assert.Equal(found.Count + 1, c);
            Assert.InRange(level, 1, 24);
            found.Add(name);
        }, Vector2.zero);
        Until(() => found.Count == n);
    }

    [Fact]
    public void NicknameIsRegisteredTypedAndRenamed()
    {
        Menu();
        string first = lb.myName;
        // With an empty preferences file the board makes a name starting with "Player", saves it
        // under "Nickname" and shows it in the field.
        Assert.StartsWith("Player", first);
        Assert.Equal(first, PlayerPrefs.GetString("Nickname"));
        Assert.Equal(first, nick.inpField.text);

        // Each rename goes to the server, which answers a free name; the caution label tells of a taken one.
        nick.inpField.EndEdit("Bob");
        Until(() => lb.myName == "Bob");
        // Reporting under "Ann" puts that name on the Server, so the rename to "Ann" collides. The
        // Server answers "Ann1", and the caution names both.
        Report("Ann", 1);
        nick.inpField.EndEdit("Ann");
        Until(() => lb.myName != "Bob");
        Assert.Equal("Ann1", PlayerPrefs.GetString("Nickname"));
        Assert.Equal("Name Ann exists. Name changed to Ann1", lb.lblCaution.text);
        Assert.True(lb.lblCaution.gameObject.activeSelf);
        // Both search slots come back as Ann, the one name reported with a score, so results may
        // repeat a name.
        Search(2);
        Assert.Equal(new[] { "Ann", "Ann" }, found);
        // Keys past the limit are dropped, with its caution; a taken name at the limit is played under its free variant.
        Report("Dorothy-Anne", 1);
        // "Dorothy-Annette" has 15 characters and is cut to "Dorothy-Anne" (12), which the Report
        // just took. The field's caution shows at once, and the Server's free "Dorothy-Anne1"
        // becomes the name.
        nick.inpField.EndEdit("Dorothy-Annette");
        Assert.True(nick.lblCaution.gameObject.activeSelf);
        Until(() => PlayerPrefs.GetString("Nickname") == "Dorothy-Anne1");
        Assert.Equal("Dorothy-Anne1", lb.myName);

        // With the server down the typed name stands.
        server.Stop();
        // With no answer from the Server the typed name is kept and saved, and the board's caution
        // is hidden.
        nick.inpField.EndEdit("Cid");
        Until(() => lb.myName == "Cid");
        Assert.Equal("Cid", PlayerPrefs.GetString("Nickname"));
        Assert.False(lb.lblCaution.gameObject.activeSelf);
    }

    [Fact]
    public void OpponentsComeFromTheServer()
    {
        Menu();
        foreach (string name in new[] { "Ann", "Cid", "Dot" }) Report(name, 1);
        // Three names are reported and four asked for, so a slot may repeat a name or hold the
        // player's own. lb.players keeps the names handed out, in order.
        Search(4);
        Assert.All(found, name => Assert.Contains(name, new[] { "Ann", "Cid", "Dot", lb.myName }));
        Assert.Equal(found, lb.players);
    }

    [Fact]
    public void TopTenShowsScoresAndOwnPlace()
    {
        Menu();
        // Scores run from 10 for N1 to 120 for N12, so the top ten go from N12 down to N3. The
        // player, at 0 behind all twelve, is 13th; a row reads the place, the name, two tabs and
        // the score.
        for (int i = 1; i <= 12; i++) Report("N" + i, i * 10);
        BestPlayers bests = Bests();
        Until(() => bests.yourPlace.text != "Connecting to server");
        Assert.Equal("1. N12\t\t120", bests.places[0].text);
        Assert.Equal("10. N3\t\t30", bests.places[9].text);
        Assert.Equal("13. " + lb.myName + "\t\t0", bests.yourPlace.text);
    }

    [Fact]
    public void ScoresReachTheServerAndUnreportedOnesAreReportedAtStart()
    {
        Menu();
        // AddScore adds to the score (5, then 8), and SetScore replaces it (20).
        lb.AddScore(5);
        Until(() => lb.myScore == 5);
        lb.AddScore(3);
        Until(() => lb.myScore == 8);
        lb.SetScore(20);
        Until(() => lb.myScore == 20);

        // An unreported score is sent when FirstScene is built: 20 + 7 gives 27, and the saved
        // value drops to 0.
        PlayerPrefs.SetInt("UnreportedScore", 7);
        Engine.Build(() => Builder.Add<FirstScene>("First", null));
        Until(() => PlayerPrefs.GetInt("UnreportedScore") == 0 && lb.myScore == 27);
    }

    [Fact]
    public void FirstScene_BestsShowsAScoreAddedThere_PlayWaitsForFifteenPlayers()
    {
        Game.Tests.Play.Start("FirstScene");
        lb = LeaderBoard.instance;
        Until(() => lb.myName != "");
        // The AddScore button adds 10. With no other scores on the Server, the player is both the
        // first row and the own place.
        Assert.True(Game.Tests.Play.Find<Button>("AddScore").Click());
        Until(() => lb.myScore == 10);
        Assert.True(Game.Tests.Play.Find<Button>("Bests").Click());
        BestPlayers bests = UnityEngine.Object.FindObjectOfType<BestPlayers>();
        Until(() => bests.yourPlace.text != "Connecting to server");
        Assert.Equal("1. " + lb.myName + "\t\t10", bests.places[0].text);
        Assert.Equal("1. " + lb.myName + "\t\t10", bests.yourPlace.text);

        FirstScene first = UnityEngine.Object.FindObjectOfType<FirstScene>();
        // Play shows only the loading panel. The count starts at 1/16 for the player alone, the
        // scene is still FirstScene at 14/16, and the Menu then loads with the label reading
        // "Starting".
        Assert.True(Game.Tests.Play.Find<Button>("Play").Click());
        Assert.True(first.pnlLoading.activeSelf && !first.pnlMain.activeSelf && !first.pnlBests.activeSelf);
        Assert.Equal("Waiting for other players... \t\t1/16", first.lblSearching.text);
        Until(() => first.lblSearching.text.EndsWith("\t\t14/16"));
        Assert.Equal("FirstScene", SceneManager.GetActiveScene().name);
        Until(() => SceneManager.GetActiveScene().name == "Menu");
        Assert.Equal("Starting", first.lblSearching.text);
    }

    [Fact]
    public void ServerDown()
    {
        // The Server is down and the seed is fixed, so the board takes a name from its local store
        // and saves it. The unreported 7 cannot be sent and is still there at the end.
        server.Stop();
        UnityEngine.Random.InitState(2);
        PlayerPrefs.SetInt("UnreportedScore", 7);
        Menu();
        Assert.True(nickDB.IsContain(lb.myName), lb.myName);
        Assert.Equal(lb.myName, PlayerPrefs.GetString("Nickname"));
        Engine.Build(() => Builder.Add<FirstScene>("First", null));

        Search(3);
        // Offline, the search still fills every slot with a name, and the top-ten panel ends on
        // "Connection problem".
        Assert.All(found, name => Assert.False(string.IsNullOrEmpty(name)));
        BestPlayers bests = Bests();
        Until(() => bests.yourPlace.text == "Connection problem");

        bool? ok = null;
        // A failed report answers false and leaves the score at 0.
        lb.ReportScore(lb.myName, 5, b => ok = b);
        Until(() => ok != null);
        Assert.False(ok);
        Assert.Equal(0, lb.myScore);
        Assert.Equal(7, PlayerPrefs.GetInt("UnreportedScore"));
    }

    [Fact]
    public void GetURLEscapesArguments()
    {
        LeaderBoard board = null;
        Engine.Build(() => board = Builder.Off(Builder.Go("LB")).AddComponent<LeaderBoard>());
        LeaderBoard.url = "http://127.0.0.1:1/lb.php?action=";
        // The action follows "action=", then "&game=Test", then each pair as "&key=value" with the
        // value percent-encoded as UTF-8. A space becomes %20, & %26, = %3D, + %2B, ? %3F and #
        // %23, and the two bytes of Я give %D0%AF.
        Assert.Equal("http://127.0.0.1:1/lb.php?action=top10&game=Test", board.GetURL("top10"));
        Assert.Equal("http://127.0.0.1:1/lb.php?action=change_name&game=Test&old_name=Ann%20Lee%26x%3D1&new_name=%D0%AF%2B%3F%23",
            board.GetURL("change_name", new[,] { { "old_name", "Ann Lee&x=1" }, { "new_name", "Я+?#" } }));
    }
}
