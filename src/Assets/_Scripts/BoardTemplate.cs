/*
 * Board layout asset. Each of its two PlayerFields holds 32 slots of pieces, which
 * MovementController.Setup maps to tiles. RandomizeAI and RandomizePlayer replace a field's slots
 * with a random layout bought under a cost budget, from aiShips or playerShips. RandomizeAI places
 * commandUnit first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Board template", menuName = "LaserChess/Board template", order = 1)]
[System.Serializable]
public class BoardTemplate : ScriptableObject
{
    [System.Serializable]
    public class PlayerField
    {
        /// <summary>
        /// A slot index counts tiles within a side's half of the board; Setup adds the side's
        /// offset.
        /// </summary>
        public BoardPiece[] pieces = new BoardPiece[32];
    }

    public BoardPiece commandUnit;
    /// <summary>
    /// Hidden from the inspector; MainManager gives randomMap new fields when play starts.
    /// </summary>
    [HideInInspector]
    public PlayerField[] players = new PlayerField[2];

    public List<BoardPiece> aiShips = new List<BoardPiece>();
    public List<BoardPiece> playerShips = new List<BoardPiece>();

    public void RandomizeAI(PlayerField _field, int _budget, int index)
    {
        int budget = _budget;
        _field.pieces = new BoardPiece[32];
        // Side 1 puts its command unit in slots 0–7 and side 0 in slots 24–31. boardIndex starts
        // at 31 because the commander takes one of the 32 slots.
        int boardIndex = 31, tile = 0, offset = (index == 1) ? 0 : 24;

        tile = Random.Range(offset, 8 + offset);
        BoardPiece currentPiece = commandUnit;
        _field.pieces[tile] = currentPiece;
        // The commander is paid for without a budget check, so the budget can go negative if it
        // costs more than the budget.
        budget -= currentPiece.cost;

        // Random slots that are already taken are retried and not counted. The loop stops after 31
        // placements or when nothing is affordable.
        while (boardIndex > 0)
        {
            tile = Random.Range(0, 32);
            if (_field.pieces[tile] == null)
            {
                currentPiece = aiShips[Random.Range(0, aiShips.Count)];
                bool placed = false;
                // If the random pick costs too much, the first affordable piece in aiShips order,
                // other than the pick, is used. For example, with a budget of 2 and a pick costing
                // 3, from costs [5, 3, 1] the piece costing 1 is chosen.
                if (budget >= currentPiece.cost)
                {
                    _field.pieces[tile] = currentPiece;
                    budget -= currentPiece.cost;
                    placed = true;
                }
                else
                {
                    List<BoardPiece> bPieces = new List<BoardPiece>();
                    bPieces.AddRange(aiShips);
                    bPieces.Remove(currentPiece);
                    while (bPieces.Count > 0)
                    {
                        if (budget >= bPieces[0].cost)
                        {
                            _field.pieces[tile] = bPieces[0];
                            budget -= bPieces[0].cost;
                            placed = true;
                            break;
                        }
                        else
                            bPieces.RemoveAt(0);
                    }
                }
                // When no piece fits the remaining budget, generation stops early and the other
                // slots stay null.
                if (!placed)
                    break;
                boardIndex--;
            }
        }
    }

    public void RandomizePlayer(PlayerField _field, int _budget)
    {
        int budget = _budget;
        _field.pieces = new BoardPiece[32];
        // Only slots 0–15 are filled, up to 16 pieces, with no command unit.
        int boardIndex = 16, tile = 0;

        while (boardIndex > 0)
        {
            // Once all 16 slots are filled, boardIndex reaches 0 and the loop ends, so picking a
            // random slot never runs without end.
            tile = Random.Range(0, 16);
            if (_field.pieces[tile] == null)
            {
                BoardPiece currentPiece = playerShips[Random.Range(0, playerShips.Count)];
                bool placed = false;
                if (budget >= currentPiece.cost)
                {
                    _field.pieces[tile] = currentPiece;
                    budget -= currentPiece.cost;
                    placed = true;
                }
                else
                {
                    List<BoardPiece> bPieces = new List<BoardPiece>();
                    bPieces.AddRange(playerShips);
                    bPieces.Remove(currentPiece);
                    while (bPieces.Count > 0)
                    {
                        if (budget >= bPieces[0].cost)
                        {
                            _field.pieces[tile] = bPieces[0];
                            budget -= bPieces[0].cost;
                            placed = true;
                            break;
                        }
                        else
                            bPieces.RemoveAt(0);
                    }
                }
                if (!placed)
                    break;
                boardIndex--;
            }
        }
    }
}
