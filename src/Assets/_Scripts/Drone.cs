/*
 * Behaviour whose side wins as soon as one of its pieces finishes a move on the far edge row.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Drone", menuName = "LaserChess/AI Drone", order = 1)]
public class Drone : AIBehaviour
{
    public override void VictoryCondition(PieceController pawn)
    {
        // Side 1 aims for row height - 1 and side 0 for row 0; the check runs from OnEndMove after
        // each finished move.
        int y = pawn.owner.index != 1 ? 0 : ChessBoard.refer.height - 1;
        if (pawn.curTile.y == y)
        {
            pawn.owner.Win();
        }
    }
}
