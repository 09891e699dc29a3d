/*
 * Plays LaserChess through Program.Do and Program.Screen, so each step is a typed line followed by
 * frames, and each check reads the printed board or the game's objects. Later tests call rule
 * methods on pieces, behaviours and the random map directly. The game keeps state in statics
 * (Engine's object list, Time, Input, MainManager.turnPlayer and gameOver), so parallel test runs
 * are turned off and tests run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The jobs of LaserChess, played through the console host on the scene that example/ builds,
// then the rules that they rest on.
public class GameTests
{
    /// <summary>
    /// xUnit builds a new GameTests for each test, so every test starts from a freshly loaded scene
    /// that Program.Start has already run one frame on.
    /// </summary>
    readonly MainManager game = Program.Start();

    /// <summary>
    /// Each line goes through Program.Do, which then runs frames until pieces are still and the
    /// game is over or the human is to move, for at most 60 s of game time.
    /// </summary>
    void Play(params string[] lines)
    {
        foreach (string line in lines)
            Program.Do(game, line);
    }

    string Screen => Program.Screen(game);

    /// <summary>
    /// Keeps the header and rows 7 to 0 and drops the unit panel, victory text and button lines, so
    /// two boards can be compared.
    /// </summary>
    string Board => string.Join("\n", Screen.Split('\n').Take(9));

    // The printed cell of column x, row y.
    string Cell(int x, int y) => Screen.Split('\n')[8 - y].Split(' ', StringSplitOptions.RemoveEmptyEntries)[x + 1];

    /// <summary>
    /// First throws if no piece has that name.
    /// </summary>
    BoardPiece Asset(string name) => game.randomMap.playerShips.Concat(game.randomMap.aiShips).Append(game.randomMap.commandUnit).First(p => p.name == name);

    static int Cost(MovementController side) => side.boardPieces.Sum(p => p.original.cost);

    /// <summary>
    /// players[0] is the top, lower-case side; taking its command unit away ends the game in the
    /// bottom side's favour.
    /// </summary>
    void DestroyTopCommandUnit() => game.players[0].RemovePiece(game.players[0].boardPieces.First(p => p.original.behaviour is CommandUnit));

    /// <summary>
    /// '*' would be a move preview and "HP:" the unit panel.
    /// </summary>
    void AssertNothingSelected()
    {
        Assert.True(game.player.selectedPiece == null);
        Assert.DoesNotContain("*", Screen);
        Assert.DoesNotContain("HP:", Screen);
    }

    [Fact]
    public void StartLoadsLevelOneWithTheHumanToMove()
    {
        // Upper-case pieces of the bottom side sit on rows 0 and 1 and lower-case ones on rows 6
        // and 7, each with its HP after the three letters.
        Assert.Equal(new[] { "JUM2", "TAN4", "JUM2", "GRU2", "dro2", "dre5", "com5" },
            new[] { Cell(1, 0), Cell(3, 0), Cell(6, 0), Cell(4, 1), Cell(6, 6), Cell(3, 7), Cell(4, 7) });
        Assert.Equal(7, game.player.boardPieces.Count);
        Assert.Equal(6, game.players[0].boardPieces.Count);
        // Start's frames settled with the human to move, so turnPlayer 1 is the human side.
        Assert.Equal(1, MainManager.turnPlayer);
        Assert.False(MainManager.gameOver);
    }

    [Fact]
    public void ClickingAnOwnPieceShowsItsMovesAndItsPanel()
    {
        Play("click 1 1");
        // Only the three tiles one step away are lit; (1, 3), two steps up, stays '.'.
        Assert.Equal(new[] { "*", "*", "*", "." }, new[] { Cell(0, 1), Cell(2, 1), Cell(1, 2), Cell(1, 3) });
        Assert.Contains("Moves one tile straight, shoots diagonally at any range.\nAttack: 1\nHP: 2\n", Screen);
    }

    [Fact]
    public void MovingAPieceShowsItsTargetsOrFiresItsBlast()
    {
        // Two drones are put next to (2, 2), where the jumper at (1, 0) will land.
        game.players[0].AddPiece(Asset("Drone"), 3, 2);
        game.players[0].AddPiece(Asset("Drone"), 2, 3);
        Play("click 1 0");
        Input.mousePosition = new Vector3(2, 2, 0);
        // Frames are run directly, bypassing Do's settling loop. The mouse is pressed only in the
        // first frame, so the jump is caught mid-air.
        for (int i = 0; i < 5; i++)
            Engine.Frame(1f / 30, i == 0);
        Assert.True(ChessBoard.GetPiece(2, 2).transform.position.y > 0.5f);
        // An empty line lets the jump finish; the two drones beside the landing tile are gone.
        Play("");
        Assert.Equal(new[] { "JUM2", ".", "." }, new[] { Cell(2, 2), Cell(3, 2), Cell(2, 3) });

        Play("click 1 1", "click 1 2");
        Assert.Equal(new[] { ".", "GRU2", "!dro2" }, new[] { Cell(1, 1), Cell(1, 2), Cell(5, 6) });
        // The count started at 6, rose to 8 with the two drones and is back to 6, so moving the
        // grunt and lighting its target removed nothing.
        Assert.Equal(6, game.players[0].boardPieces.Count);
    }

    [Fact]
    public void AttackingTakesHitPointsAndDestroysAtZero()
    {
        // The third click attacks the lit drone, taking its HP from 2 to 1.
        Play("click 1 1", "click 1 2", "click 5 6");
        Assert.Equal("dro1", Cell(5, 6));
        Assert.True(ChessBoard.GetPiece(5, 6).particles[0].gameObject.activeSelf);

        // The tank at (3, 0) moves to (2, 1), which lights the drone at (2, 6) as a target.
        Play("click 3 0", "click 2 1");
        Assert.Equal("!dro2", Cell(2, 6));
        Play("click 2 6");
        Assert.Equal(".", Cell(2, 6));
        Assert.Equal(5, game.players[0].boardPieces.Count);
    }

    [Fact]
    public void ClickingOffTheBoardOrOnAnUnlitTileDeselects()
    {
        // Column 9 is off the 8 by 8 board; (5, 5) is an empty tile that was not lit.
        Play("click 1 1", "click 9 9");
        AssertNothingSelected();
        Play("click 1 1", "click 5 5");
        AssertNothingSelected();
    }

    [Fact]
    public void EndTurnWaitsForTheAttackThenTheAIPlays()
    {
        Play("click 1 1", "click 1 2");
        // The attack is started and EndTurn called with no frames between, so the turn is not
        // passed while the attack runs and the drone is still on the board.
        game.player.selectedPiece.StartAttack(ChessBoard.GetPiece(5, 6));
        game.EndTurn();
        Assert.Equal(1, MainManager.turnPlayer);
        Assert.True(ChessBoard.GetPiece(5, 6) != null);

        // The empty line lets the attack end; EndTurn then lets the AI play until the human is to
        // move again, and the top drones have stepped from row 6 to row 5.
        Play("", "EndTurn");
        Assert.Equal(1, MainManager.turnPlayer);
        Assert.Equal(new[] { "dro", "dro", "dro", "dro" }, new[] { Cell(1, 5), Cell(2, 5), Cell(5, 5), Cell(6, 5) }.Select(c => c.Substring(0, 3)));
        Assert.All(game.players[0].boardPieces, p => Assert.True(p.moved));
        Assert.All(game.player.boardPieces, p => Assert.False(p.moved));
    }

    [Fact]
    public void GameOverNamesTheWinnerAndStopsPlay()
    {
        DestroyTopCommandUnit();
        Assert.Contains("Player 1 wins!\n[Next level]", Screen);
        // After the game is over a click selects nothing.
        Play("click 1 1");
        AssertNothingSelected();

        Play("StartOver");
        game.players[0].AddPiece(Asset("Drone"), 0, 1);
        Play("EndTurn");
        // With the added drone, the AI's turn brings a piece to (0, 0) and the top side wins, and
        // no next-level button is shown.
        Assert.Equal("dro2", Cell(0, 0));
        Assert.Contains("Player 2 wins!", Screen);
        Assert.DoesNotContain("[Next level]", Screen);
    }

    [Fact]
    public void NextLevelGoesToLevelTwoThenToRandomCampaignMaps()
    {
        // The button is hidden, so Do prints its usage line and returns without invoking NextLevel
        // or running frames.
        Play("NextLevel");
        Assert.Equal(".", Cell(4, 0));
        DestroyTopCommandUnit();
        Play("NextLevel");
        Assert.Equal(new[] { "TAN4", "TAN4", "dre5", "dre5" }, new[] { Cell(3, 0), Cell(4, 0), Cell(1, 7), Cell(6, 7) });
        // After level two, each win leads to a random map whose top army costs 30 and whose human
        // pieces all come from playerShips.
        for (int map = 0; map < 2; map++)
        {
            DestroyTopCommandUnit();
            Play("NextLevel");
            Assert.Equal(30, Cost(game.players[0]));
            Assert.All(game.player.boardPieces, p => Assert.Contains(p.original, game.randomMap.playerShips));
        }
    }

    [Fact]
    public void StartOverLoadsLevelOneCleanlyMidTurnAndAfterALoss()
    {
        string levelOne = Board;
        Play("click 1 1", "click 1 2", "EndTurn");
        // The second EndTurn is called directly and only 20 frames are run, so StartOver arrives
        // in the middle of the AI's turn.
        game.EndTurn();
        for (int i = 0; i < 20; i++)
            Engine.Frame(1f / 30, false);
        Assert.Equal(0, MainManager.turnPlayer);
        Play("StartOver");
        Assert.Equal(levelOne, Board);

        // A copy is iterated while pieces are removed from the same side.
        foreach (PieceController piece in game.player.boardPieces.ToArray())
            game.player.RemovePiece(piece);
        Assert.Contains("Player 2 wins!", Screen);
        Play("StartOver");
        Assert.Equal(levelOne, Board);
        Assert.DoesNotContain("wins", Screen);
        Assert.DoesNotContain("[Next level]", Screen);
    }

    [Fact]
    public void PlayerVsAIPutsTheHumanBackAgainstTheTopAI()
    {
        string levelOne = Board;
        Play("AIVsAI", "PlayerVsAI");
        Assert.Equal(levelOne, Board);
        Assert.Same(game.player, game.players[1]);
        Assert.False(game.ais[1].gameObject.activeSelf);
        Play("click 1 1");
        Assert.Equal("*", Cell(1, 2));
    }

    [Fact]
    public void AIVsAIPlaysRandomArmiesToAWinner()
    {
        Play("AIVsAI");
        Assert.False(game.player.gameObject.activeSelf);
        Assert.All(game.randomMap.players, side => Assert.Equal(30, side.pieces.Where(p => p != null).Sum(p => p.cost)));
        // At most 20 empty lines, each up to 60 s of game time.
        for (int i = 0; i < 20 && !MainManager.gameOver; i++)
            Play("");
        Assert.Matches("Player [12] wins!", Screen);
        Assert.DoesNotContain("[Next level]", Screen);
    }

    [Fact]
    public void RandomBattleGivesTheHumanARandomAIArmyAndNoNextLevel()
    {
        Play("PlayerVsAIRandom");
        Assert.Same(game.player, game.players[MainManager.turnPlayer]);
        Assert.Equal(30, Cost(game.player));
        Assert.Contains(game.player.boardPieces, p => p.original.behaviour is CommandUnit && p.curTile.y == 0);
        DestroyTopCommandUnit();
        Assert.Contains("Player 1 wins!", Screen);
        Assert.DoesNotContain("[Next level]", Screen);
    }

    [Fact]
    public void RandomCampaignPitsARandomHumanArmyAgainstARandomAIArmy()
    {
        Play("PlayerVsAIRandomCampaign");
        Assert.Same(game.player, game.players[MainManager.turnPlayer]);
        Assert.All(game.player.boardPieces, p => Assert.True(p.curTile.y <= 1 && game.randomMap.playerShips.Contains(p.original)));
        Assert.Equal(30, Cost(game.players[0]));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        // Quit raises Application.quitting, so Main's loop ends before it reads the click and
        // prints no second screen.
        Console.SetIn(new StringReader("Quit\nclick 1 1\n"));
        Program.Main();
        Console.SetOut(console);
        // Only the screen printed at start carries the column header.
        Assert.Single(Regex.Matches(output.ToString(), "   0    1"));
    }

    [Fact]
    public void MovesAndTargetsStopAtTheFirstPieceAndTheTopSideMovesDown()
    {
        game.players[0].AddPiece(Asset("Drone"), 2, 1);
        game.players[0].AddPiece(Asset("Drone"), 1, 2);
        PieceController tank = ChessBoard.GetPiece(3, 0);
        // The tank's row moves stop before the jumpers at (1, 0) and (6, 0).
        Assert.Equal(new[] { "2 0", "4 0", "5 0" }, tank.possibleMoves().Select(t => t.x + " " + t.y).OrderBy(t => t));
        Assert.Equal(new[] { "2 1" }, tank.possibleAttacks().Select(t => t.x + " " + t.y));
        // The top piece at (1, 6) moves toward row 0.
        Assert.Equal(new[] { "1 5" }, ChessBoard.GetPiece(1, 6).possibleMoves().Select(t => t.x + " " + t.y));
    }

    [Fact]
    public void TheAIHandlesDronesFirstAndItsCommandUnitLast()
    {
        game.Reset(1);
        int[] priorities = game.players[0].boardPieces.Select(p => p.original.behaviour.priority).ToArray();
        // The top side's pieces are ordered by rising priority, with the command unit last.
        Assert.Equal(priorities.OrderBy(p => p), priorities);
        Assert.IsType<CommandUnit>(game.players[0].boardPieces.Last().original.behaviour);
    }

    [Fact]
    public void TheDreadnoughtClosesInOnTheNearestEnemyAndTheCommandUnitKeepsAway()
    {
        game.player.RemovePieces();
        game.players[0].RemovePieces();
        game.player.AddPiece(Asset("Grunt"), 2, 2);
        game.player.AddPiece(Asset("Tank"), 7, 0);
        game.players[0].AddPiece(Asset("Dreadnought"), 5, 5);
        game.players[0].AddPiece(Asset("Command Unit"), 1, 4);
        // Each behaviour's Move is called directly, with no frames run, against the two human
        // pieces.
        foreach (PieceController piece in game.players[0].boardPieces)
            piece.original.behaviour.Move(piece, game.player.boardPieces);
        Assert.Equal("dre5", Cell(4, 4));
        Assert.Equal("com5", Cell(0, 4));
    }

    [Fact]
    public void RandomArmiesSpendTheirBudgetOnTheirOwnRows()
    {
        BoardTemplate map = game.randomMap;
        var field = new BoardTemplate.PlayerField();
        for (int index = 0; index < 2; index++)
        {
            map.RandomizeAI(field, 30, index);
            Assert.Equal(30, field.pieces.Where(p => p != null).Sum(p => p.cost));
            Assert.Single(field.pieces, p => p == map.commandUnit);
            // field.pieces holds 8 slots per row, so index / 8 is the row: row 0 for index 1, row
            // 3 for index 0.
            Assert.Equal(index == 1 ? 0 : 3, Array.FindIndex(field.pieces, p => p == map.commandUnit) / 8);
        }
        map.RandomizePlayer(field, 30);
        // Of the 32 slots, the human army may use only the first 16, the first two rows.
        int[] placed = Enumerable.Range(0, 32).Where(i => field.pieces[i] != null).ToArray();
        Assert.All(placed, i => Assert.True(i < 16 && map.playerShips.Contains(field.pieces[i])));
        Assert.InRange(placed.Sum(i => field.pieces[i].cost), 1, 30);
    }
}
