/*
 * Default AI for a piece type, stored as an asset. Move picks a random reachable tile and Attack
 * picks a random target, or starts an area attack when the piece needs no target. The two
 * VictoryCondition hooks do nothing here; MovementController calls them after a piece is removed
 * or finishes a move. AIController calls Move for each unmoved piece in turn and Attack right
 * after that piece's move ends, handling lower priority values first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "AI behaviour", menuName = "LaserChess/AI behaviour", order = 1)]
public class AIBehaviour : ScriptableObject
{
    public int priority;
    public virtual void Move(PieceController pawn, List<PieceController> enemies)
    {
        // When no move is possible, moved is still set so that AIController can move on to the
        // next piece.
        List<BoardTile> pMoves = pawn.possibleMoves();
        if (pMoves.Count > 0)
            pawn.Move(pMoves[Random.Range(0, pMoves.Count)]);
        else
            pawn.moved = true;
    }
    public virtual void Attack(PieceController pawn, List<PieceController> enemies)
    {
        // With no attack tiles, nothing starts, but attacked is still set below.
        List<BoardTile> pAtks = pawn.possibleAttacks();
        if (pAtks.Count > 0)
        {
            // Pieces that need a target hit a random piece on an attack tile. Other pieces start
            // an area attack with a null target, which UpdatePawns handles through its aoe path.
            if (pawn.original.needsAttackTarget)
            {
                if (pAtks.Count > 0)
                    pawn.StartAttack(pAtks[Random.Range(0, pAtks.Count)].piece);
            }
            else
                pawn.StartAttack(null);
        }
        pawn.attacked = true;
    }
    public virtual void VictoryCondition(PieceController pawn) { }
    public virtual void VictoryCondition(MovementController owner) { }
}
