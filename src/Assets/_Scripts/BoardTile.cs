/*
 * One square of the board: its grid coordinates, the piece standing on it, and a renderer whose
 * material SetMaterial switches among the three held by MainManager.
 */
using UnityEngine;

public class BoardTile : MonoBehaviour
{
    public PieceController piece;
    public int x, y;
    public Renderer rend;

    public void SetMaterial(int index)
    {
        // 0 is normal, 1 is move preview and 2 is attack preview; any other value leaves the
        // material unchanged.
        switch (index)
        {
            case 0:
                rend.material = MainManager.refer.norm;
                break;
            case 1:
                rend.material = MainManager.refer.movPrev;
                break;
            case 2:
                rend.material = MainManager.refer.atkPrev;
                break;
        }
    }
}
