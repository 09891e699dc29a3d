/*
 * Runs the match and is reached by other scripts through the static refer. The mode methods decide
 * which controllers fill the two players slots, link each side to the other as enemy, and load
 * either a fixed level or a randomly generated board through one of the two Reset overloads. The
 * static turnPlayer picks whose UpdatePawns runs in each LateUpdate. OnEndTurn flips turnPlayer
 * between the two OnEndTurn and OnStartTurn calls. Explode replays pooled explosion effects with a
 * random sound, and GameOver shows the winner and decides whether a next level is offered.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainManager : MonoBehaviour
{
    // 1 == bottom
    // 0 == top
    public static int turnPlayer = 1;

    public ChessBoard boardManager;
    public Material norm;
    public Material movPrev;
    public Material atkPrev;

    /// <summary>
    /// Set in Start. Explode, BoardTile.SetMaterial and MovementController.Win all go through it,
    /// so none of them can run before Start.
    /// </summary>
    public static MainManager refer;

    public BoardTemplate currentBoardTemp;
    public BoardTemplate[] levels;

    public static bool gameOver = false;
    public Text victoryText;

    public GameObject nextLevelButton;

    public ParticleSystem explosionPrefab;
    /// <summary>
    /// A ring of ten trackers built in Start; curParticle holds the index of the most recently used
    /// one.
    /// </summary>
    private static ParticleTracker[] particlePool;
    public class ParticleTracker
    {
        public ParticleSystem system;
        public float endTime;
        public AudioSource src;
    }
    public AudioSource dialogueSrc;
    public AudioClip[] explosionClips;
    private static int curParticle;

    private int currentLevel;

    /// <summary>
    /// Slot 1 is switched between the human controller and ais[1] by the mode methods; slot 0 is
    /// never reassigned in this class.
    /// </summary>
    public MovementController[] players = new MovementController[2];
    public PlayerController player;
    public AIController[] ais;
    public BoardTemplate randomMap;

    public void PlayerVsAI()
    {
        // The outgoing AI's pieces are destroyed first, because Reset only sets up the two
        // controllers in players and would leave them on the board.
        ais[1].RemovePieces();
        ais[1].gameObject.SetActive(false);
        player.gameObject.SetActive(true);
        players[1] = player;

        // The enemy links are reset after slot 1 changes, because RemovePiece and the victory
        // checks reach the winning side through enemy.
        players[0].enemy = players[1];
        players[1].enemy = players[0];
        // Reset(0) also sets currentLevel to 0, which restarts the fixed level sequence.
        Reset(0);
    }

    public void AIVsAI()
    {
        player.RemovePieces();
        player.gameObject.SetActive(false);

        players[1] = ais[1];
        players[0].gameObject.SetActive(true);

        players[0].enemy = players[1];
        players[1].enemy = players[0];

        // Both sides get random AI layouts with a budget of 30. Side 0 gets its command unit in
        // slots 24–31 and side 1 in slots 0–7.
        randomMap.RandomizeAI(randomMap.players[0], 30, 0);
        randomMap.RandomizeAI(randomMap.players[1], 30, 1);
        Reset(randomMap);
    }

    public void PlayerVsAIRandomCampaign()
    {
        // Holding levels.Length here makes NextLevel generate another random board each time, and
        // because the value is not -1, GameOver still offers the next-level button.
        currentLevel = levels.Length;
        ais[1].RemovePieces();
        ais[1].gameObject.SetActive(false);
        player.gameObject.SetActive(true);
        players[1] = player;

        players[0].enemy = players[1];
        players[1].enemy = players[0];
        randomMap.RandomizeAI(randomMap.players[0], 30, 0);
        // The human side is filled only in slots 0–15 from playerShips, and it gets no command
        // unit.
        randomMap.RandomizePlayer(randomMap.players[1], 30);
        Reset(randomMap);
    }

    public void PlayerVsAIRandom()
    {
        // A value of -1 makes GameOver hide the next-level button for this mode.
        currentLevel = -1;
        ais[1].RemovePieces();
        ais[1].gameObject.SetActive(false);
        player.gameObject.SetActive(true);
        players[1] = player;

        players[0].enemy = players[1];
        players[1].enemy = players[0];
        randomMap.RandomizeAI(randomMap.players[0], 30, 0);
        randomMap.RandomizeAI(randomMap.players[1], 30, 1);
        Reset(randomMap);
    }

    private void Start()
    {
        refer = this;
        // Fresh PlayerField objects give the random generators something to write into, since
        // players is hidden from the inspector.
        randomMap.players = new BoardTemplate.PlayerField[2];
        randomMap.players[0] = new BoardTemplate.PlayerField();
        randomMap.players[1] = new BoardTemplate.PlayerField();
        curParticle = 0;
        particlePool = new ParticleTracker[10];
        for (int i = 0; i < particlePool.Length; i++)
        {
            particlePool[i] = new ParticleTracker();
            // Each effect is created once here and then only moved and replayed by Explode.
            particlePool[i].system = Instantiate(explosionPrefab.gameObject).GetComponent<ParticleSystem>();
            particlePool[i].src = particlePool[i].system.GetComponent<AudioSource>();
            particlePool[i].endTime = 0f;
            particlePool[i].system.transform.SetParent(transform);
        }
        // The board must be set up before StartOver, because Setup assigns ChessBoard.refer, which
        // SetPiece uses while pieces are placed.
        boardManager.Setup();
        StartOver();
    }

    public static void Explode(Vector3 pos, float _size)
    {
        // The index advances before use and wraps at 10, so calls use slots 1, 2, …, 9, 0, 1 and
        // so on. The eleventh call reuses the first slot even if it is still playing.
        curParticle++;
        if (curParticle == particlePool.Length)
            curParticle = 0;
        ParticleSystem ps = particlePool[curParticle].system;
        ps.gameObject.SetActive(true);
        ps.transform.position = pos;
        ps.Clear();
        ps.Play();

        // endTime is set to now plus the chosen clip's length, so LateUpdate hides the effect once
        // its sound is over.
        AudioClip clip = refer.explosionClips[Random.Range(0, refer.explosionClips.Length)];
        particlePool[curParticle].src.clip = clip;
        particlePool[curParticle].src.Play();
        particlePool[curParticle].endTime = Time.time + clip.length;

        ParticleSystem.MainModule main = ps.main;
        main.startSize = _size;
        // Speed falls as size grows: a size of 0.5 gives 0.48, and a size of 2 gives 0.12.
        main.startSpeed = 0.24f / _size;
    }

    public void NextLevel()
    {
        // With three levels, level 1 moves to level 2. Level 2, or the random campaign value 3,
        // leads to another random campaign board.
        if (currentLevel < levels.Length - 1)
            Reset(currentLevel + 1);
        else
            PlayerVsAIRandomCampaign();
    }

    public void StartOver()
    {
        Reset(0);
    }

    private void LateUpdate()
    {
        for (int i = 0; i < particlePool.Length; i++)
        {
            // An effect is deactivated once the current time passes its endTime, which is 0 for
            // slots that have never been used.
            if (Time.time > particlePool[i].endTime)
                particlePool[i].system.gameObject.SetActive(false);
        }

        // Only the side whose turn it is animates pieces and, if it is an AI, acts. After a game
        // over, no side updates.
        if (!gameOver)
            players[turnPlayer].UpdatePawns();
    }

    public void EndTurn()
    {
        // This method acts only during side 1's turn and checks the pieces of the human
        // controller.
        if (turnPlayer == 1)
        {
            bool allDone = true;
            foreach (PieceController pawn in player.boardPieces)
            {
                // The turn is held open while any piece has attacking, moved and attacked all set;
                // otherwise the turn passes.
                if (pawn.attacking && pawn.moved && pawn.attacked)
                {
                    allDone = false;
                    break;
                }
            }
            if (allDone)
                OnEndTurn();
        }
    }

    public void OnEndTurn()
    {
        players[turnPlayer].OnEndTurn();
        // 1 - turnPlayer swaps 0 and 1, so the new side's OnStartTurn always follows the old
        // side's OnEndTurn.
        turnPlayer = 1 - turnPlayer;
        players[turnPlayer].OnStartTurn();
    }

    public void GameOver(int winner)
    {
        gameOver = true;
        victoryText.gameObject.SetActive(true);
        // winner is a side index, so winner 1 shows "Player 1" and winner 0 shows "Player 2".
        victoryText.text = "Player " + (2 - winner) + " wins!";
        player.UnPreview();
        // The button is shown only when side 1 wins, the human controller is active and
        // currentLevel is not -1.
        if (winner == 0 || !player.gameObject.activeSelf || currentLevel == -1)
            nextLevelButton.SetActive(false);
        else
            nextLevelButton.SetActive(true);
    }

    /// <summary>
    /// Reset game and load a level
    /// </summary>
    /// <param name="level"></param>
    public void Reset(int level)
    {
        player.UnPreview();
        currentLevel = level;
        // level must be a valid index into levels; NextLevel makes sure it never passes
        // levels.Length here.
        currentBoardTemp = levels[currentLevel];

        // Each controller's Setup removes its old pieces before placing the template's slots for
        // that side.
        for (int i = 0; i < 2; i++)
            players[i].Setup(currentBoardTemp.players[i].pieces, i);
        victoryText.gameObject.SetActive(false);
        nextLevelButton.SetActive(false);
        turnPlayer = 1;
        gameOver = false;
    }

    /// <summary>
    /// Reset the game with a new board
    /// </summary>
    /// <param name="_temp"></param>
    public void Reset(BoardTemplate _temp)
    {
        player.UnPreview();
        // Unlike Reset(int), this leaves currentLevel as the caller set it, and that value
        // controls NextLevel and the next-level button.
        currentBoardTemp = _temp;

        for (int i = 0; i < 2; i++)
            players[i].Setup(currentBoardTemp.players[i].pieces, i);
        victoryText.gameObject.SetActive(false);
        nextLevelButton.SetActive(false);
        turnPlayer = 1;
        gameOver = false;
    }

    public void Quit()
    {
        Application.Quit();
    }
}
