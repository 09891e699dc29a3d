/*
 * Turns left clicks into select, move and attack orders for this player's pieces, and shows the
 * selected piece's stats in a panel. After the base per-frame update, a click raycasts up to 20
 * units, and HandleInput resolves the hit into a tile and a piece. selectedPiece and previewTiles
 * are the shared state: previewTiles holds either move targets (material 1) or attack targets
 * (material 2), and UnPreview resets them to material 0. When a move ends, OnEndMove either
 * highlights attack targets or launches a targetless attack straight away.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MovementController
{
    public PieceController selectedPiece;
    public GameObject unitInfoPanel;
    public Text unitDescription;
    public Text unitAtk;
    public Text unitHp;
    public Image unitPortrait;
    [HideInInspector]
    public List<BoardTile> previewTiles = new List<BoardTile>();

    public override void Setup(BoardPiece[] pieces, int startingIndex)
    {
        base.Setup(pieces, startingIndex);

        // Any selection and highlights left from a previous game are cleared after the base setup.
        if(selectedPiece != null)
        {
            UnPreview();
            selectedPiece = null;
        }
    }

    public override void UpdatePawns()
    {
        base.UpdatePawns();

        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit, 20))
            {
                HandleInput(hit);
            }                
        } 
    }

    void HandleInput(RaycastHit hit)
    {
        // Clicks are ignored while the selected piece is still travelling.
        if(selectedPiece != null)
        {
            if (selectedPiece.moving)
            {
                return;
            }
        }

        PieceController piece = hit.collider.GetComponent<PieceController>();
        BoardTile tile = hit.collider.GetComponent<BoardTile>();

        // Hitting either the tile or the piece's own collider gives the same result, because each
        // is derived from the other.
        if (piece == null && tile != null && tile.piece !=  null)
        {
            piece = tile.piece;
        }

        if (tile == null && piece != null)
        {
            tile = piece.curTile;
        }


        // Pressed neither a tile nor a piece, deselect
        if(tile == null && piece == null)
        {
            if(selectedPiece != null)
            {   
                UnPreview();
                selectedPiece = null;
            }
        }
        else if (selectedPiece != null && !selectedPiece.moved)
        {
            // Selecting another piece, move preview            
            if(piece != null && piece != selectedPiece && piece.owner == this)
            {
                UnPreview();
                PreviewMoves(piece);
            }
            else
            {
                // Trying to move piece
                if (previewTiles.Contains(tile))
                {
                    // The selected piece hasn't moved yet, so previewTiles holds its move targets,
                    // and clicking one of them starts the move.
                    selectedPiece.Move(tile);
                }
                else
                {
                    // Clicking outside the highlighted tiles drops the selection; the UnPreview
                    // below clears the highlights in both cases.
                    selectedPiece = null;
                }
               
                UnPreview();
            }
        }
        else if(piece != null)
        {
            // Our piece
            if (piece.owner == this && !(piece.moved))
            {
                // Do we have something already selected ?
                if (selectedPiece != null)
                {
                    if (!selectedPiece.moved)
                    {
                        // Selecting another piece, move preview
                        UnPreview();
                        PreviewMoves(piece);
                    }
                }
                else
                {
                    PreviewMoves(piece);
                }
            }
            else
            {
                // Attack!                
                if (selectedPiece != null && previewTiles.Contains(tile))
                {
                    // Reaching this branch means either nothing is selected or the selected piece
                    // has already moved, so previewTiles holds attack targets; the clicked tile
                    // must be one of them.
                    selectedPiece.StartAttack(piece);
                    UnPreview();
                    selectedPiece = null;                    
                }
            }
        }
    }

    protected override void OnEndMove(PieceController pawn)
    {
        base.OnEndMove(pawn);

        // Pieces that need a target wait for a click on a highlighted enemy; all others fire their
        // area attack at once.
        if (pawn.original.needsAttackTarget)
        {
            PreviewAttacks(pawn);
        }
        else
        {
            selectedPiece.StartAttack(null);
            selectedPiece = null;
        }
    }

    public void PreviewMoves(PieceController pawn)
    {
        selectedPiece = pawn;

        unitInfoPanel.SetActive(true);
        unitPortrait.sprite = pawn.original.portrait;
        unitAtk.text = "Attack: " + pawn.original.attackPower;
        unitHp.text = "HP: " + pawn.hitPoints;
        unitDescription.text = pawn.original.description;

        // Old highlights are not reset here; callers that switch pieces call UnPreview first.
        previewTiles.Clear();
        pawn.PlayDialogue(0);

        previewTiles.AddRange(pawn.possibleMoves());

        foreach (var item in previewTiles)
        {
            item.SetMaterial(1);
        }
    }

    public void PreviewAttacks(PieceController pawn)
    {
        previewTiles.Clear();

        previewTiles.AddRange(pawn.possibleAttacks());

        foreach (var item in previewTiles)
        {
            item.SetMaterial(2);
        }

        // With no targets, the selection is dropped so the next click is not read as an attack.
        if (previewTiles.Count == 0)
        {
            selectedPiece = null;
        }
    }

    public void UnPreview()
    {
        // The info panel is hidden together with the highlights, because PreviewMoves is the only
        // place that shows it.
        unitInfoPanel.SetActive(false);
        foreach (var item in previewTiles)
        {
            item.SetMaterial(0);
        }

        previewTiles.Clear();
    }

    public override void OnEndTurn()
    {
        // The selection and the highlights are dropped together, so the next turn starts with
        // nothing selected.
        selectedPiece = null;
        UnPreview();
    }

}
