/*
 * Computer side. Setup sorts its pieces by behaviour priority, and OnStartTurn queues every piece
 * in toHandle. Each frame, UpdatePawns takes one piece off the queue, asks its behaviour to move
 * and keeps that piece until it has moved and no move or attack animation is running. OnEndMove
 * starts the behaviour's attack as soon as the move ends. When the queue and current piece are
 * both empty, the turn is passed through MainManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIController : MovementController
{
    /// <summary>
    /// The piece being handled; null means the next queued piece is taken.
    /// </summary>
    private PieceController currentPawn;
    public List<PieceController> toHandle = new List<PieceController>();

    public override void Setup(BoardPiece[] pieces, int startingIndex)
    {
        base.Setup(pieces, startingIndex);
        PieceController temp = null;
        // A bubble sort into ascending priority order. A pair is swapped only when both behaviours
        // are set, so a piece with no behaviour stays in place.
        for (int j = 0; j < boardPieces.Count; j++)
            for (int i = 0; i < boardPieces.Count - 1; i++)
            {
                AIBehaviour a1 = boardPieces[i].original.behaviour, a2 = boardPieces[i + 1].original.behaviour;
                if (a1 != null && a2 != null)
                {
                    if (a1.priority > a2.priority)
                    {
                        temp = boardPieces[i + 1];
                        boardPieces[i + 1] = boardPieces[i];
                        boardPieces[i] = temp;
                    }
                }
            }
    }

    public override void UpdatePawns()
    {
        base.UpdatePawns();
        // With nothing left to handle, the turn ends and the method returns right away.
        if (currentPawn == null)
        {
            if (toHandle.Count > 0)
            {
                currentPawn = toHandle[0];
                toHandle.RemoveAt(0);
            }
            else
            {
                MainManager.refer.OnEndTurn();
                return;
            }
        }
        if (currentPawn != null)
        {
            AIBehaviour b = currentPawn.original.behaviour;
            if (b != null)
            {
                // Move is called while moved is false, and the piece is released once it has moved
                // and is neither moving nor attacking.
                if (!currentPawn.moved)
                {
                    b.Move(currentPawn, enemy.boardPieces);
                }
                else if (!currentPawn.moving && !currentPawn.attacking)
                    currentPawn = null;
            }
            else
            {
                // Pieces without a behaviour are skipped.
                toHandle.Remove(currentPawn);
                currentPawn = null;
            }
        }
    }

    protected override void OnEndMove(PieceController pawn)
    {
        base.OnEndMove(pawn);
        // The attack runs from the piece's new tile, straight after its move finishes.
        pawn.original.behaviour.Attack(pawn, enemy.boardPieces);
    }

    public override void OnStartTurn()
    {
        base.OnStartTurn();
        // The queue is filled after the base class clears moved and attacked, in the sorted order
        // from Setup.
        toHandle.AddRange(boardPieces);
    }
}
