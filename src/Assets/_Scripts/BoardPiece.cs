/*
 * Data asset for one piece type: its stats, prefab, sounds, AI behaviour, description and move and
 * attack patterns, each given as end offsets with a move count. Every enabled asset adds itself to
 * the static playerShips list, which is shared by all BoardPiece assets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Board piece", menuName = "LaserChess/Board piece", order = 1)]
[System.Serializable]
public class BoardPiece : ScriptableObject
{
    public int hitPoints = 1;
    public int cost = 1;
    public bool rotateWhileMoving = true;
    public float movementSpeed = 1;
    public int attackPower = 1;
    public GameObject instPrefab;
    public bool canJump;
    public AudioClip attackSound, moveSound, onSelect, onMove, onAttack;
    public AIBehaviour behaviour;
    public Sprite portrait;
    public string description;
    public bool needsAttackTarget;
    
    [System.Serializable]
    public struct PossibleMove
    {
        /// <summary>
        /// The constructor sets this to 1 unless a value is passed.
        /// </summary>
        public int maxMoves;
        public Vector2 endPosition;

        /// <summary>
        /// The Vector3 is stored in a Vector2, so its z value is dropped.
        /// </summary>
        public PossibleMove(Vector3 _ep, int _mm = 1)
        {
            maxMoves = _mm;
            endPosition = _ep;
        }
    }
    [System.Serializable]
    public struct PossibleAttack
    {
        /// <summary>
        /// Each attack pattern holds a list of target offsets.
        /// </summary>
        public List<PossibleMove> targets;

        public PossibleAttack(List<PossibleMove> _t)
        {
            targets = _t;
        }
    }

    public List<PossibleMove> possibleMoves = new List<PossibleMove>();

    public List<PossibleAttack> possibleAttacks = new List<PossibleAttack>();

    /// <summary>
    /// This static list is separate from BoardTemplate's own playerShips list.
    /// </summary>
    public static List<BoardPiece> playerShips = new List<BoardPiece>();

    protected virtual void OnEnable()
    {
        // The Contains check keeps an asset from being listed twice when OnEnable runs again.
        if (!playerShips.Contains(this))
            playerShips.Add(this);
    }
}
