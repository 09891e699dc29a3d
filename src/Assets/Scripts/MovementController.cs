/*
 * Base controller for one side. It owns the list of that side's live pieces, places them on the
 * board from a 32-slot template, animates moves and attacks over time while it is this side's
 * turn, and reports victory through MainManager. RemovePiece lets the removed piece's behaviour
 * check for a win, and OnEndMove lets a piece's behaviour check for a win once its move finishes.
 * OnStartTurn clears the per-turn flags. AIController overrides Setup, UpdatePawns, OnEndMove and
 * OnStartTurn to add automatic play.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovementController : MonoBehaviour
{
    /// <summary>
    /// 0 is the top side and 1 the bottom side. It sets the tile offset, the direction pieces face
    /// and the row a Drone aims for.
    /// </summary>
    public int index;
    public MovementController enemy;

    public List<PieceController> boardPieces = new List<PieceController>();

    public virtual void Setup(BoardPiece[] pieces, int startingIndex)
    {
        RemovePieces();
        index = startingIndex;
        // Side 1 maps slot i to tile i (0–31), while side 0 adds 32 (tiles 32–63). For example,
        // slot 5 of side 0 lands on tile 37. Null slots are skipped by AddPiece.
        for (int i = 0; i < pieces.Length; i++)
            AddPiece(pieces[i], i + (1 - startingIndex) * 32);
    }
    public void RemovePieces()
    {
        // The loop runs backwards because RemovePiece deletes entries from boardPieces during the
        // loop.
        for (int i = boardPieces.Count - 1; i >= 0; i--)
            RemovePiece(boardPieces[i]);
    }
    public void AddPiece(BoardPiece _p, int x, int y)
    {
        // Uses the same x + y * height tile index as ChessBoard.
        AddPiece(_p, x + y * ChessBoard.refer.height);
    }

    public void AddPiece(BoardPiece _p, int i)
    {
        if (_p != null)
        {
            PieceController pcont = Instantiate(_p.instPrefab).GetComponent<PieceController>();
            boardPieces.Add(pcont);
            // Hit points are reset from the piece's original data each time a piece is created.
            pcont.hitPoints = pcont.original.hitPoints;
            pcont.owner = this;
            // Bottom pieces face +z and top pieces face -z; UpdatePawns restores these same
            // facings after a move.
            if (index == 1)
                pcont.transform.rotation = Quaternion.LookRotation(Vector3.forward);
            else
                pcont.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
            ChessBoard.SetPiece(pcont, i);
        }
    }

    public virtual void RemovePiece(PieceController _p)
    {
        // The behaviour is read before the piece is removed and destroyed, and it is used after
        // that.
        AIBehaviour ai = _p.original.behaviour;
        boardPieces.Remove(_p);
        Destroy(_p.gameObject);

        // When the last piece goes, the enemy wins. The removed piece's behaviour still runs its
        // own check afterwards, so Win can be reached twice.
        if (boardPieces.Count == 0)
            enemy.Win();
        ai.VictoryCondition(this);
    }

    public void Win()
    {
        // This side's index is passed as the winner.
        MainManager.refer.GameOver(index);
    }

    public virtual void UpdatePawns()
    {
        foreach (PieceController pawn in boardPieces)
        {
            if (pawn.moving)
            {
                Transform trans = pawn.transform;
                // i is the move's progress from 0 to 1 and can go past 1 on the final frame. For
                // example, a start of 2.0, a duration of 0.5 and a time of 2.25 give 0.5.
                float i = (Time.time - pawn.startTime) / pawn.duration;
                // Jumping pieces follow a quadratic Bezier curve built from nested lerps through
                // jumpPeak, while other pieces move in a straight line. Vector3.Lerp clamps i, so
                // a piece never overshoots newPos.
                if (!pawn.original.canJump)
                    trans.position = Vector3.Lerp(pawn.lastPos, pawn.newPos, i);
                else
                    trans.position = Vector3.Lerp(Vector3.Lerp(pawn.lastPos, pawn.jumpPeak, i), Vector3.Lerp(pawn.jumpPeak, pawn.newPos, i), i);
                // Once the duration has passed, the piece snaps to its side's facing, its sound
                // stops and OnEndMove runs.
                if (pawn.startTime + pawn.duration < Time.time)
                {
                    if (pawn.original.rotateWhileMoving)
                    {
                        if (index == 1)
                            trans.rotation = Quaternion.LookRotation(Vector3.forward);
                        else
                            trans.rotation = Quaternion.LookRotation(-Vector3.forward);
                    }
                    pawn.src.Stop();
                    OnEndMove(pawn);
                }
                else
                {
                    if (pawn.original.rotateWhileMoving)
                    {
                        // For the first 80% of the move the piece turns toward its direction of
                        // travel. In the last 20% it blends back to its side's facing, with t = (i
                        // - 0.8) / 0.2; for example, i = 0.9 gives t = 0.5.
                        if (i < 0.8f)
                        {
                            trans.rotation = Quaternion.Lerp(trans.rotation, Quaternion.LookRotation(pawn.newPos - pawn.lastPos), Time.deltaTime);
                        }
                        else
                        {
                            if (index == 1)
                                trans.rotation = Quaternion.Lerp(trans.rotation, Quaternion.LookRotation(Vector3.forward), (i - 0.8f) / 0.2f);
                            else
                                trans.rotation = Quaternion.Lerp(trans.rotation, Quaternion.LookRotation(-Vector3.forward), (i - 0.8f) / 0.2f);
                        }
                    }
                    // The move sound is restarted whenever it has stopped, so it plays for the
                    // whole move.
                    if (!pawn.src.isPlaying)
                    {
                        pawn.src.clip = pawn.original.moveSound;
                        pawn.src.Play();
                    }
                }
            }
            else if (pawn.attacking)
            {
                float i = (Time.time - pawn.startTime) / pawn.duration;
                // A targeted attack deals its damage only after the full duration, then hides the
                // projectile and sets finishedAttack.
                if (pawn.attackTarget != null)
                {
                    // Until then, the projectile's second point extends over the first half of the
                    // attack, since Clamp(i * 2) reaches 1 at i = 0.5. Its direction is negated
                    // for side 0.
                    if (i > 1)
                    {
                        pawn.attacking = false;
                        pawn.Attack(pawn.attackTarget);
                        pawn.projectile.gameObject.SetActive(false);
                        pawn.finishedAttack = true;
                    }
                    else
                        pawn.projectile.SetPosition(1, (pawn.newPos - pawn.lastPos) * Mathf.Clamp(i * 2, 0.0f, 1.0f) * ((index == 1) ? 1 : -1));
                }
                else
                {
                    // The area effect grows from 1 to 12 over the first half and shrinks back over
                    // the second half. For example, i = 0.25 and i = 0.75 both give 6.5.
                    if(i > 0.5f)
                        pawn.aoe.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 12, (1f-i)*2f);
                    else
                        pawn.aoe.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 12, i * 2f);
                    // Area damage is applied once, the first frame after i passes 0.25;
                    // finishedAttack stops it from repeating.
                    if (i > 0.25f && !pawn.finishedAttack)
                    {
                        pawn.Attack();
                        pawn.finishedAttack = true;
                    }
                    if (i > 1)
                    {
                        pawn.attacking = false;
                        pawn.aoe.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    protected virtual void OnEndMove(PieceController pawn)
    {
        // moving is cleared before the victory check, so a win found there happens with the piece
        // already at rest.
        pawn.moving = false;
        pawn.original.behaviour.VictoryCondition(pawn);
    }

    public virtual void OnStartTurn()
    {
        foreach (PieceController pawn in boardPieces)
        {
            // Every piece gets its move and its attack back at the start of its side's turn.
            pawn.moved = false;
            pawn.attacked = false;
        }
    }

    public virtual void OnEndTurn()
    {

    }

}
