// The LaserChess scene, built in code where Unity would load it: board, camera, behaviours, pieces and their
// prefabs, levels, and the manager and controllers with their fields. Sounds and portraits are blank placeholders.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Unit steps along board x and board y. Piece turns each into a PossibleMove (x, y, 0), and
    /// the board's y is world z (tiles stand at world (x, 0, y)).
    /// </summary>
    static readonly Vector2[] straight = { new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1) };
    static readonly Vector2[] diagonal = { new Vector2(1, 1), new Vector2(1, -1), new Vector2(-1, 1), new Vector2(-1, -1) };
    /// <summary>
    /// All eight neighbours: the four straight steps first, then the four diagonal ones.
    /// </summary>
    static readonly Vector2[] eight = { straight[0], straight[1], straight[2], straight[3], diagonal[0], diagonal[1], diagonal[2], diagonal[3] };
    static readonly Vector2[] knight = { new Vector2(1, 2), new Vector2(2, 1), new Vector2(-1, 2), new Vector2(-2, 1), new Vector2(1, -2), new Vector2(2, -1), new Vector2(-1, -2), new Vector2(-2, -1) };
    /// <summary>
    /// One clip, 0.5 s long, shared by every piece's attack and move sounds and by the explosions.
    /// </summary>
    static readonly AudioClip blank = new AudioClip { name = "blank", length = 0.5f };

    /// <summary>
    /// Builds the whole scene and returns its manager, whose fields the host reads for the screen
    /// and for buttons. UnloadScene goes first so that a second Load starts from an empty scene.
    /// </summary>
    public static MainManager Load()
    {
        Engine.UnloadScene();
        // Sits 10 above the board's centre, so a typed click at (x, y) casts a ray straight down
        // from world (x, 10, y).
        new GameObject("Main camera").AddComponent<Camera>().transform.position = new Vector3(3.5f, 10, 3.5f);
        // The ground spans y -1.5 to -0.5 and a tile spans -0.5 to 0.5. A ray from height 10 meets
        // a tile at distance 9.5 and the ground at 10.5, so the nearest-hit raycast picks the tile
        // wherever there is one. The ground catches clicks off the board, out to 10 units from the
        // centre.
        BoxCollider ground = new GameObject("Ground").AddComponent<BoxCollider>();
        ground.transform.position = new Vector3(3.5f, -1, 3.5f);
        ground.size = new Vector3(20, 1, 20);

        MainManager game = New<MainManager>("Main manager");
        game.norm = new Material { name = "norm" };
        game.movPrev = new Material { name = "movPrev" };
        game.atkPrev = new Material { name = "atkPrev" };
        game.boardManager = New<ChessBoard>("Board");
        game.boardManager.tiles = new BoardTile[64];
        // Tile i sits at x = i % 8, y = i / 8; for example i = 19 gives tile (3, 2). Its unit box
        // covers x 2.5 to 3.5 and y 1.5 to 2.5, so "click 3.2 1.8" lands on it.
        for (int i = 0; i < 64; i++)
        {
            BoardTile tile = New<BoardTile>("Tile");
            tile.x = i % 8;
            tile.y = i / 8;
            tile.transform.position = new Vector3(tile.x, 0, tile.y);
            tile.transform.SetParent(game.boardManager.transform);
            // The host tells move and attack previews apart by comparing this renderer's material
            // with movPrev and atkPrev.
            tile.rend = tile.gameObject.AddComponent<Renderer>();
            tile.gameObject.AddComponent<BoxCollider>();
            game.boardManager.tiles[i] = tile;
        }

        AIBehaviour basic = Behaviour<AIBehaviour>("AI behaviour", 0);
        AIBehaviour drone = Behaviour<Drone>("Drone", 0), dreadnought = Behaviour<Dreadnought>("Dreadnought", 1);
        // Arguments after the behaviour: description, move directions and their range, attack
        // directions and their range (-1 is any range), and whether an attack needs a target.
        BoardPiece grunt = Piece("Grunt", 2, 1, 1, basic, "Moves one tile straight, shoots diagonally at any range.", straight, 1, diagonal, -1, true);
        BoardPiece jumpship = Piece("Jumpship", 2, 2, 2, basic, "Jumps like a knight, then hits every enemy beside it.", knight, 1, straight, 1, false);
        jumpship.canJump = true;
        BoardPiece tank = Piece("Tank", 4, 2, 3, basic, "Moves up to three tiles any way, shoots in eight directions.", eight, 3, eight, -1, true);
        BoardPiece droneShip = Piece("Drone", 2, 1, 1, drone, "Advances one tile, shoots diagonally at any range.", new[] { new Vector2(0, 1) }, 1, diagonal, -1, true);
        BoardPiece dreadnoughtShip = Piece("Dreadnought", 5, 2, 3, dreadnought, "Closes in one tile any way, then hits every enemy beside it.", eight, 1, eight, 1, false);
        // With no attack directions, the Command Unit still gets one PossibleAttack, whose target
        // list is empty.
        BoardPiece commandUnit = Piece("Command Unit", 5, 0, 2, Behaviour<CommandUnit>("CommandUnit", 2), "Slides left or right. Lose it and you lose.", new[] { straight[0], straight[1] }, 1, new Vector2[0], 1, false);

        // Coordinates are (x, row). Rows 0 and 1 hold the bottom side's pieces and rows 6 and 7
        // the top side's; Level sorts them by row.
        game.levels = new[]
        {
            Level((jumpship, 1, 0), (tank, 3, 0), (jumpship, 6, 0), (grunt, 1, 1), (grunt, 3, 1), (grunt, 4, 1), (grunt, 6, 1),
                (droneShip, 1, 6), (droneShip, 2, 6), (droneShip, 5, 6), (droneShip, 6, 6), (dreadnoughtShip, 3, 7), (commandUnit, 4, 7)),
            Level((jumpship, 1, 0), (tank, 3, 0), (tank, 4, 0), (jumpship, 6, 0), (grunt, 0, 1), (grunt, 2, 1), (grunt, 5, 1), (grunt, 7, 1),
                (droneShip, 0, 6), (droneShip, 2, 6), (droneShip, 3, 6), (droneShip, 4, 6), (droneShip, 5, 6), (droneShip, 7, 6),
                (dreadnoughtShip, 1, 7), (dreadnoughtShip, 6, 7), (commandUnit, 3, 7)),
        };
        // Holds only the command unit and the two ship pools. Its players field is not set here.
        game.randomMap = ScriptableObject.CreateInstance<BoardTemplate>();
        game.randomMap.commandUnit = commandUnit;
        game.randomMap.aiShips = new List<BoardPiece> { droneShip, dreadnoughtShip };
        game.randomMap.playerShips = new List<BoardPiece> { grunt, jumpship, tank };

        // Both start hidden. The host prints them only while active, and accepts NextLevel only
        // while the button is shown.
        game.victoryText = Hidden(New<Text>("Victory text"));
        game.nextLevelButton = Hidden(New<Text>("Next level")).gameObject;
        game.explosionPrefab = new GameObject("Explosion").AddComponent<ParticleSystem>();
        game.explosionPrefab.gameObject.AddComponent<AudioSource>();
        game.explosionClips = new[] { blank };
        game.dialogueSrc = game.gameObject.AddComponent<AudioSource>();

        // Only the top AI is active, so frames skip the inactive bottom one. Both are listed in
        // ais.
        AIController top = New<AIController>("AI top"), bottom = Hidden(New<AIController>("AI bottom"));
        game.player = New<PlayerController>("Player");
        game.player.unitInfoPanel = Hidden(New<Image>("Unit panel")).gameObject;
        // The portrait is the panel's own Image component.
        game.player.unitPortrait = game.player.unitInfoPanel.GetComponent<Image>();
        game.player.unitDescription = New<Text>("Description");
        game.player.unitAtk = New<Text>("Attack");
        game.player.unitHp = New<Text>("HP");
        // Index 0 is the top AI and index 1 the human. This matches Level putting rows 0 to 3 in
        // players[1], and the host upper-casing pieces whose owner index is 1.
        game.players = new MovementController[] { top, game.player };
        game.ais = new[] { top, bottom };
        top.enemy = game.player;
        game.player.enemy = top;
        // The bottom AI targets the top AI, as the human does.
        bottom.enemy = top;
        return game;
    }

    static T New<T>(string name) where T : Component, new()
    {
        return new GameObject(name).AddComponent<T>();
    }

    /// <summary>
    /// Deactivates the whole object and hands the component back, so the call can wrap New.
    /// </summary>
    static T Hidden<T>(T component) where T : Component
    {
        component.gameObject.SetActive(false);
        return component;
    }

    /// <summary>
    /// CreateInstance runs OnEnable before the name and priority are set here.
    /// </summary>
    static T Behaviour<T>(string name, int priority) where T : AIBehaviour, new()
    {
        T behaviour = ScriptableObject.CreateInstance<T>();
        behaviour.name = name;
        behaviour.priority = priority;
        return behaviour;
    }

    // moveRange and attackRange: how far along each direction, -1 for any range.
    static BoardPiece Piece(string name, int hitPoints, int attackPower, int cost, AIBehaviour behaviour, string description,
        Vector2[] moves, int moveRange, Vector2[] attacks, int attackRange, bool needsAttackTarget)
    {
        // Every move direction becomes its own PossibleMove with the shared range. All attack
        // directions go into a single PossibleAttack. A Tank, for example, gets eight moves of
        // range 3 and one attack with eight targets of any range.
        BoardPiece piece = ScriptableObject.CreateInstance<BoardPiece>();
        piece.name = name;
        piece.hitPoints = hitPoints;
        piece.attackPower = attackPower;
        piece.cost = cost;
        piece.behaviour = behaviour;
        piece.description = description;
        piece.needsAttackTarget = needsAttackTarget;
        piece.attackSound = piece.moveSound = blank;
        piece.portrait = new Sprite { name = name };
        var targets = new List<BoardPiece.PossibleMove>();
        foreach (Vector2 move in moves)
            piece.possibleMoves.Add(new BoardPiece.PossibleMove(new Vector3(move.x, move.y, 0), moveRange));
        foreach (Vector2 attack in attacks)
            targets.Add(new BoardPiece.PossibleMove(new Vector3(attack.x, attack.y, 0), attackRange));
        piece.possibleAttacks.Add(new BoardPiece.PossibleAttack(targets));

        // The prefab stays as an active object in the scene. Its PieceController points back at
        // the asset, and the asset points at the prefab through instPrefab.
        GameObject prefab = new GameObject(name);
        PieceController controller = prefab.AddComponent<PieceController>();
        controller.original = piece;
        controller.src = prefab.AddComponent<AudioSource>();
        controller.projectile = Child<LineRenderer>(prefab, "Laser");
        controller.aoe = Child<Transform>(prefab, "Blast");
        controller.particles = new[] { Child<ParticleSystem>(prefab, "Smoke") };
        piece.instPrefab = prefab;
        return piece;
    }

    static T Child<T>(GameObject parent, string name) where T : Component, new()
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.SetActive(false);
        // Every new GameObject already has a Transform, so asking for Transform returns that one
        // instead of adding a second.
        return child.GetComponent<T>() ?? child.AddComponent<T>();
    }

    // Each placed piece goes to the side whose half of the board it stands on.
    static BoardTemplate Level(params (BoardPiece piece, int x, int y)[] placed)
    {
        BoardTemplate level = ScriptableObject.CreateInstance<BoardTemplate>();
        level.players = new[] { new BoardTemplate.PlayerField(), new BoardTemplate.PlayerField() };
        // The bottom side's rows 0 to 3 map to index x + 8y, and the top side's rows 4 to 7 are
        // shifted down by 32. For example, (grunt, 3, 1) goes to players[1] at 11, and
        // (commandUnit, 4, 7) to players[0] at 28.
        foreach ((BoardPiece piece, int x, int y) in placed)
        {
            if (y < 4)
                level.players[1].pieces[x + 8 * y] = piece;
            else
                level.players[0].pieces[x + 8 * y - 32] = piece;
        }
        return level;
    }
}
