/*
 * Holds one board piece's runtime state and works out which tiles it can move to or attack, using
 * the move and attack patterns in `original`, with the vertical step mirrored for any owner whose
 * index isn't 1. Move and StartAttack record a start time, start and end positions and a duration,
 * and set the moving or attacking flags. StartAttack with a target aims the projectile; without
 * one it opens the area effect, but only if an enemy is in reach. Attack deals damage to one
 * enemy, or to every enemy that possibleAttacks finds. PlayDialogue limits voice lines through one
 * static timestamp shared by all pieces.
 */
using UnityEngine;
using System.Collections.Generic;

public class PieceController : MonoBehaviour
{
    public int hitPoints;
    public BoardPiece original;
    public BoardTile curTile;
    public MovementController owner;
    public bool moved;
    public bool attacked;
    public LineRenderer projectile;
    public Transform aoe;

    public AudioSource src;
    public ParticleSystem[] particles;

    [HideInInspector]
    public bool moving = false;
    [HideInInspector]
    public bool attacking = false;
    [HideInInspector]
    public bool finishedAttack = false;
    [HideInInspector]
    public float startTime = 0;
    [HideInInspector]
    public float duration;

    [HideInInspector]
    public Vector3 lastPos;
    [HideInInspector]
    public Vector3 jumpPeak;
    [HideInInspector]
    public Vector3 newPos;
    [HideInInspector]
    public PieceController attackTarget;

    /// <summary>
    /// Shared by all pieces: no new voice line starts before this time, so one piece's line is
    /// never cut off by another's.
    /// </summary>
    static float lastDialog;

	public void Move (BoardTile tile)
    {
        moved = true;
        startTime = Time.time;
        moving = true;
        lastPos = transform.position;
        newPos = tile.transform.position;
        // Travel time grows with distance and shrinks with speed, e.g. a distance of 6 at
        // movementSpeed 2 gives 6 / 6 = 1 second.
        duration = Vector3.Distance(lastPos, newPos) / (original.movementSpeed * 3);

        // The old tile is cleared before the new one is set, so moving onto the current tile still
        // leaves it occupied.
        curTile.piece = null;
        curTile = tile;
        curTile.piece = this;


        if (original.canJump)
        {
            // The arc peaks a third of the way along the path, 4 units above it.
            jumpPeak = Vector3.Lerp(lastPos, newPos, 0.33f) + Vector3.up * 4;
        }

        PlayDialogue(1);
    }

    public void PlayDialogue(int index)
    {
        // Random.Range with int arguments returns 0 to 9, so only 7, 8 or 9 pass the check below:
        // roughly a 30% chance once the cooldown has run out.
        int sayIt = Random.Range(0, 10);
        AudioSource dialogueSrc = MainManager.refer.dialogueSrc;
        if (Time.time > lastDialog && sayIt > 6)
        {            
            // An index other than 0 to 2 leaves the clip from the previous call in place, and that
            // clip plays again.
            switch (index)
            {
                case 0:
                    dialogueSrc.clip = original.onSelect;
                    break;
                case 1:
                    dialogueSrc.clip = original.onMove;
                    break;
                case 2:
                    dialogueSrc.clip = original.onAttack;
                    break;
            }            
            if(dialogueSrc.clip != null)
            {
                lastDialog = Time.time + dialogueSrc.clip.length;
                dialogueSrc.Play();
            }
        }
    }

    public void StartAttack(PieceController enemy)
    {
        startTime = Time.time;
        attacked = true;

        // A named target means an aimed shot lasting 0.8 seconds; the projectile's end point is
        // reset to zero before it starts.
        if(enemy != null)
        {
            projectile.gameObject.SetActive(true);
            attackTarget = enemy;

            newPos = enemy.transform.position;
            lastPos = transform.position;

            finishedAttack = false;
            attacked = true;
            attacking = true;
            duration = 0.8f;
            src.clip = original.attackSound;
            src.Play();
            
            projectile.SetPosition(1, Vector3.zero);
        }
        else
        {
            // With no target, the area attack only starts if some enemy is in range; otherwise the
            // attack counts as finished at once.
            if(possibleAttacks().Count > 0)
            {
                aoe.localScale = Vector3.one;
                duration = 2;
                src.clip = original.attackSound;
                src.Play();
                finishedAttack = false;
                attacking = true;
                aoe.gameObject.SetActive(true);
            }
            else
            {
                finishedAttack = true;
                attacking = false;
            }
        }

        PlayDialogue(2);
    }

    public void Attack()
    {
        // The list is built once, before the loop, so a kill that removes a piece does not change
        // which tiles are hit.
        foreach (var item in possibleAttacks())
        {
            Attack(item.piece);
        }
    }

    public List<BoardTile> possibleMoves()
    {
        List<BoardTile> tiles = new List<BoardTile>();
        Vector2 pos = new Vector2(curTile.x, curTile.y);

        // Owner index 1 keeps the pattern as written; any other owner flips y, so a forward step
        // such as (0, 1) becomes (0, -1).
        int multiplier = owner.index == 1 ? 1 : -1;
        for (int i = 0; i < original.possibleMoves.Count; i++)
        {
            BoardPiece.PossibleMove move = original.possibleMoves[i];
            // A negative maxMoves means the move repeats, limited only by the board height.
            int times = move.maxMoves >= 0 ? move.maxMoves : ChessBoard.refer.height;

            for (int j = 1; j <= times; j++)
            {
                Vector2 pM = move.endPosition;
                pM.y *= multiplier;
                BoardTile tile = ChessBoard.GetTile(pos + pM * j);
                // An off-board step (null tile) or a tile that is already listed does not end the
                // ray; later steps are still tried.
                if (tile != null && !tiles.Contains(tile))
                {
                    // An occupied tile blocks the ray and is not added, so moves never land on
                    // another piece.
                    if (tile.piece != null && tile.piece != this)
                    {
                        break;
                    }

                    tiles.Add(tile);
                }
            }
        }

        return tiles;
    }

    public List<BoardTile> possibleAttacks()
    {
        List<BoardTile> tiles = new List<BoardTile>();
        Vector2 pos = new Vector2(curTile.x, curTile.y);

        int multiplier = owner.index == 1 ? 1 : -1;
        for (int i = 0; i < original.possibleAttacks.Count; i++)
        {
            BoardPiece.PossibleAttack attack = original.possibleAttacks[i];
            for (int k = 0; k < attack.targets.Count; k++)
            {
                BoardPiece.PossibleMove move = attack.targets[k];

                Vector2 pM = move.endPosition;
                pM.y *= multiplier;

                int times = move.maxMoves >= 0 ? move.maxMoves : ChessBoard.refer.height;

                for (int j = 1; j <= times; j++)
                {
                    BoardTile tile = ChessBoard.GetTile(pos + pM * j);
                    // Empty tiles are passed over; the first occupied tile ends the ray and is
                    // added only if an enemy holds it. A tile that is already listed neither
                    // counts again nor stops the ray.
                    if (tile != null && tile.piece != null &&  !tiles.Contains(tile))
                    {
                        if(tile.piece.owner != owner)
                        {
                            tiles.Add(tile);
                        }
                        break;
                    }
                }
            }
        }

        return tiles;
    }

    public void Attack(PieceController enemy)
    {
        enemy.hitPoints -= original.attackPower;
        if (enemy.hitPoints <= 0)
        {
            MainManager.Explode(enemy.transform.position, 0.17f);
            enemy.owner.RemovePiece(enemy);
        }
        else
        {
            // Smoke grows with the damage taken, e.g. max HP 10 and current HP 6 give an emission
            // rate of 8.
            int em = (enemy.original.hitPoints - enemy.hitPoints) * 2;
            for (int i = 0; i < enemy.particles.Length; i++)
            {
                enemy.particles[i].gameObject.SetActive(true);
                ParticleSystem.EmissionModule mod = enemy.particles[i].emission;
                mod.rateOverTime = em;
            }

            MainManager.Explode(enemy.transform.position, 0.08f);
        }
    }
}
