// The console host: does the Unity engine's part for LaserChess. Each typed line is a mouse click on the board,
// a button of the game, or (empty) time running on; then frames run and the screen is printed.
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Program
{
    const float frameTime = 1f / 30;
    static readonly string[] buttons = { "PlayerVsAI", "AIVsAI", "PlayerVsAIRandom", "PlayerVsAIRandomCampaign", "NextLevel", "StartOver", "EndTurn", "Quit" };
    static bool quit;

    public static void Main()
    {
        quit = false;
        Application.quitting += () => quit = true;
        MainManager game = Start();
        Console.Write(Screen(game));
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            Do(game, line);
            if (!quit)
                Console.Write(Screen(game));
        }
    }

    // Loads the scene and plays its first frame, where MainManager starts.
    public static MainManager Start()
    {
        MainManager game = Scene.Load();
        Do(game, "");
        return game;
    }

    // Carries out one typed line, then runs frames until nothing moves or attacks and the game is over or the
    // human is to move, for 60 s of game time at the most.
    public static void Do(MainManager game, string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float x = 0, y = 0;
        bool click = words.Length == 3 && words[0] == "click" && float.TryParse(words[1], out x) && float.TryParse(words[2], out y);
        if (click)
            Input.mousePosition = new Vector3(x, y, 0);
        else if (words.Length == 1 && buttons.Contains(words[0]) && (words[0] != "NextLevel" || game.nextLevelButton.activeSelf))
            typeof(MainManager).GetMethod(words[0]).Invoke(game, null);
        else if (words.Length > 0)
        {
            Console.WriteLine("Type click X Y, an empty line, or one of: " + string.Join(", ", buttons) + " (NextLevel while it is shown).");
            return;
        }
        Engine.Frame(frameTime, click);
        for (float time = 0; time < 60 && !Settled(game); time += frameTime)
            Engine.Frame(frameTime, false);
    }

    static bool Settled(MainManager game)
    {
        return game.players.All(side => side.boardPieces.All(piece => !piece.moving && !piece.attacking))
            && (MainManager.gameOver || game.players[MainManager.turnPlayer] is PlayerController);
    }

    // The board from row 7 down to 0: '.' empty, '*' a move preview, a piece as its name's first three letters
    // (upper case for the bottom side) and its HP, '!' before it on an attack preview; then what the UI shows.
    public static string Screen(MainManager game)
    {
        var screen = new StringBuilder("   0    1    2    3    4    5    6    7\n");
        for (int y = 7; y >= 0; y--)
        {
            screen.Append(y);
            for (int x = 0; x < 8; x++)
            {
                BoardTile tile = ChessBoard.GetTile(x, y);
                PieceController piece = tile.piece;
                string cell = tile.rend.material == game.movPrev ? "*" : ".";
                if (piece != null)
                {
                    cell = piece.original.name.Substring(0, 3) + piece.hitPoints;
                    cell = (tile.rend.material == game.atkPrev ? "!" : "") + (piece.owner.index == 1 ? cell.ToUpper() : cell.ToLower());
                }
                screen.Append(' ').Append(cell.PadLeft(4));
            }
            screen.Append('\n');
        }
        PlayerController player = game.player;
        if (player.unitInfoPanel.activeSelf)
            screen.Append(player.unitDescription.text).Append('\n').Append(player.unitAtk.text).Append('\n').Append(player.unitHp.text).Append('\n');
        if (game.victoryText.gameObject.activeSelf)
            screen.Append(game.victoryText.text).Append('\n');
        if (game.nextLevelButton.activeSelf)
            screen.Append("[Next level]\n");
        return screen.ToString();
    }
}
