// The leaderboard module's own first scene ("FirstScene", registered after the game's three, so that
// FirstScene.Play's build index 1 is the menu), built as its scene file would hold it; and the leaderboard with its
// nick field, which the menu holds too.
using GameCore.LeaderBoard;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class LeaderBoardScene
    {
        public static void Build()
        {
            Camera cam = Builder.Add<Camera>("Main Camera", null);
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            Canvas canvas = Builder.Canvas("Canvas");
            FirstScene first = canvas.gameObject.AddComponent<FirstScene>();

            RectTransform main = Builder.Ui("pnlMain", canvas.transform);
            first.pnlMain = main.gameObject;
            LeaderBoard board = Board(main);
            MenuScene.Button("Play", main, "Play").OnClick(first, "Play");
            // Beside Play, which waits for opponents first: the menu at once.
            OnButtonLoadScene menu = Builder.Button("Menu", main, "Menu").gameObject.AddComponent<OnButtonLoadScene>();
            menu.levelName = "Menu";
            menu.GetComponent<Button>().OnClick(menu, "LoadLevel");
            // A scene wires a public call with its argument: taps that add to the player's score and set it.
            Builder.Button("AddScore", main, "+10").OnClick(board, "AddScore", 10);
            Builder.Button("SetScore", main, "=100").OnClick(board, "SetScore", 100);

            RectTransform bestsRect = Builder.Ui("pnlBests", canvas.transform);
            first.pnlBests = bestsRect.gameObject;
            BestPlayers bests = bestsRect.gameObject.AddComponent<BestPlayers>();
            bests.parent = Builder.Ui("Places", bestsRect).gameObject;
            bests.places = new Text[bests.countPlaces];
            for (int i = 0; i < bests.places.Length; i++) bests.places[i] = Builder.Text("Place" + (i + 1), bests.parent.transform);
            bests.yourPlace = Builder.Text("YourPlace", bestsRect);
            Builder.Button("Hide", bestsRect, "Hide").OnClick(bests, "Hide");
            Builder.Button("Bests", main, "Bests").OnClick(first.pnlBests, "SetActive", true);
            bestsRect.gameObject.SetActive(false);

            RectTransform loading = Builder.Ui("pnlLoading", canvas.transform);
            first.pnlLoading = loading.gameObject;
            first.lblSearching = Builder.Text("lblSearching", loading);
            loading.gameObject.SetActive(false);
        }

        /// <summary>The nick field with its length caution, the leaderboard's caution label under parent, and the
        /// LeaderBoard with its NickDB, which outlives the scene.</summary>
        public static LeaderBoard Board(Transform parent)
        {
            RectTransform nickRect = Builder.Ui("Nick", parent);
            InputField nickField = nickRect.gameObject.AddComponent<InputField>();
            nickField.textComponent = Builder.Text("Nickname", nickRect);
            NickInputField nick = nickRect.gameObject.AddComponent<NickInputField>();
            nick.inpField = nickField;
            nick.maxChars = 12;
            nick.lblCaution = Builder.Text("NickLimit", nickRect);
            LeaderBoard board = Builder.Add<LeaderBoard>("LeaderBoard", null);
            board.nickDB = board.gameObject.AddComponent<NickDB>();
            board.nickDB.db = new TextAsset(Host.DataFile("NickDB/nicks.txt"));
            board.nick = nick;
            board.lblCaution = Builder.Text("NickCaution", parent);
            nick.validator = board.gameObject;
            return board;
        }
    }
}
