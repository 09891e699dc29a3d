/*
 * Static access to the single board: tiles in a flat array, range checks, lookups and placing a
 * piece on a tile. Setup must run before any of these, because it assigns refer and resets every
 * tile to the normal material.
 */
using UnityEngine;

public class ChessBoard : MonoBehaviour
{
    public static ChessBoard refer;
    [HideInInspector]
    public BoardTile[] tiles;
    public int width = 8, height = 8;

    public static bool isInRange(int x, int y)
    {
        return !(x < 0 || x >= refer.width || y < 0 || y >= refer.height);
    }

    public static BoardTile GetTile(Vector2 _pos)
    {
        return GetTile((int)_pos.x, (int)_pos.y);
    }
    public static BoardTile GetTile(int x, int y)
    {
        // The row stride is height, so on the default 8x8 board (3, 2) maps to index 19.
        if (isInRange(x, y))
            return refer.tiles[x + y * refer.height];
        return null;
    }
    public static PieceController GetPiece(int x, int y)
    {
        // Coordinates outside the board give null and do not throw.
        if (isInRange(x, y))
            return refer.tiles[x + y * refer.height].piece;
        return null;
    }

    public static void SetPiece(PieceController _pcont, int x, int y)
    {
        SetPiece(_pcont, x + y * refer.height);
    }

    /// <summary>
    /// There is no range check here, so i must be a valid tile index.
    /// </summary>
    public static void SetPiece(PieceController _pcont, int i)
    {
        // Only the target tile is written; the piece's old tile keeps its reference unless the
        // caller clears it.
        refer.tiles[i].piece = _pcont;
        _pcont.curTile = refer.tiles[i];
        _pcont.transform.position = refer.tiles[i].transform.position;
        // Placed pieces become children of the board object.
        _pcont.transform.SetParent(refer.transform);
    }

    public void Setup()
    {
        refer = this;

        for (int i = 0; i < tiles.Length; i++)
        {
            tiles[i].SetMaterial(0);
        }
    }
}
