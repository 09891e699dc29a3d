/*
 * Behaviour that moves a piece toward enemies. It uses the same running closest-enemy scan as
 * CommandUnit but keeps the reachable tile nearest that enemy. Attacks and victory hooks come from
 * the base behaviour.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Dreadnought", menuName = "LaserChess/AI Dreadnought", order = 1)]
public class Dreadnought : AIBehaviour
{
    public override void Move(PieceController pawn, List<PieceController> enemies)
    {
        List<BoardTile> pMoves = pawn.possibleMoves();
        if (pMoves.Count > 0)
        {
            if (enemies.Count > 0)
            {
                //Get the tile that will put the pawn closer to the closest target we know about
                PieceController closest = enemies[0];
                BoardTile candidate = pMoves[0];

                foreach (BoardTile tile in pMoves)
                {
                    List<PieceController> enemiesByDistance = enemies.OrderBy(x => Vector3.Distance(x.transform.position, tile.transform.position)).ToList();
                    if (Vector3.Distance(closest.transform.position, pawn.transform.position) > Vector3.Distance(enemiesByDistance[0].transform.position, pawn.transform.position))
                    {
                        closest = enemiesByDistance[0];
                    }
                    // A strict comparison means ties keep the earlier tile. For example, a tile 2
                    // units away replaces a candidate 3 units away.
                    if (Vector3.Distance(closest.transform.position, tile.transform.position) < Vector3.Distance(closest.transform.position, candidate.transform.position))
                    {
                        candidate = tile;
                    }
                }

                pawn.Move(candidate);
            }
            else
            {
                //Choose a random moveable tile
                pawn.Move(pMoves[Random.Range(0, pMoves.Count)]);
            }
        }
        else
            pawn.moved = true;
    }
}
