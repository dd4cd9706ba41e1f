/*
 * Picks a seeded random set of seats across the rows and records each chosen seat's position,
 * rotation and row index. Seats are numbered globally in row order, and the occupied flags follow
 * the same numbering so DrawGizmos can colour them. GenerateSpectators runs in Awake and must
 * succeed before the spectator getters are used.
 */
using UnityEngine;

public class SpectatorRenderGroup : MonoBehaviour {

    public int NumSpectators;
    public int NumFlashSources;
    public int Seed;

    public SpectatorRow[] SpectatorRows;

    /// <summary>
    /// Used as the seed only when Seed is 0.
    /// </summary>
    [HideInInspector] public int OverrideSeed;

    public struct SpectatorInfo
    {
        public Vector3      _v3Position;
        public Quaternion   _qRotation;

        public int          _nStadiumRow;
    }

    private SpectatorInfo[] _aSpectatorInfos;
    /// <summary>
    /// One flag per seat over all rows, true where a spectator was placed.
    /// </summary>
    private bool[] _abSpectatorSeats;

    // Use this for initialization
    public void Awake ()
    {
        GenerateSpectators();
    }

    public void DrawGizmos()
    {
        if (SpectatorRows == null || _abSpectatorSeats == null) return;

        int nSpectatorCounter = 0;

        // The counter walks seats in the same row-major order GenerateSpectators uses, so seat k
        // of row r maps to the right flag; green is occupied and red is free.
        for (int nRow = 0; nRow < SpectatorRows.Length; ++nRow)
        {
            for (int nSeat = 0; nSeat < SpectatorRows[nRow].NumSeats && _abSpectatorSeats.Length > 0; ++nSeat)
            {
                Gizmos.color = _abSpectatorSeats[nSpectatorCounter] ? Color.green : Color.red;
                Gizmos.DrawCube(SpectatorRows[nRow].GetSeatPosition(nSeat), Vector3.one * 0.1f);
                ++nSpectatorCounter;
            }
        }
        Gizmos.color = Color.red;
    }

    [HideInInspector]
    public float SpectatorCountAmountModifier = 1.0f;

    public bool GenerateSpectators()
    {
        // The requested count is scaled and rounded: 50 with a modifier of 0.5 gives 25.
        int nNumSpectators = (int)Mathf.Round((float)(NumSpectators) * SpectatorCountAmountModifier);

        if(SpectatorRows == null || nNumSpectators < 0) {
            // On failure the arrays from any earlier call are left as they were.
            return false;
        }

        // Calculate max spectators
        int nMaxSpectators = 0;
        for (int nRow = 0; nRow < SpectatorRows.Length; ++nRow)
        {
            nMaxSpectators += SpectatorRows[nRow].NumSeats;
        }

        // Generate a list of available seats
        System.Collections.Generic.List<int> vAvailableSeats = new System.Collections.Generic.List<int>(nMaxSpectators);

        _abSpectatorSeats = new bool[nMaxSpectators];

        for (int nI = 0; nI < nMaxSpectators; ++nI)
        {
            vAvailableSeats.Add(nI);
            _abSpectatorSeats[nI] = false;
        }

        // Generate spectators
        int nFinalSpectatorNumber = Mathf.Min(nMaxSpectators, nNumSpectators);

        // This sets Unity's global random state, so the same seed and rows repeat the same layout,
        // and other users of UnityEngine.Random are reseeded too.
        Random.seed = (Seed == 0) ? OverrideSeed : Seed;

        _aSpectatorInfos = new SpectatorInfo[nFinalSpectatorNumber];
        for (int nSpectator = 0; nSpectator < nFinalSpectatorNumber; ++nSpectator)
        {
            // Allocate a seat randomly
            int nSeatListIndex = Random.Range(0, vAvailableSeats.Count);
            int nSeat = vAvailableSeats[nSeatListIndex];
            // Removing the chosen entry keeps any seat from being picked twice.
            vAvailableSeats.RemoveAt(nSeatListIndex);

            int nTempLimit = 0;
            // Compute its row and seat using the row data
            for (int j = 0; j < SpectatorRows.Length; j++)
            {
                // Maps the global seat to a row by subtracting earlier rows' sizes: with rows of
                // 10 and 8, seat 13 fails row 0, then becomes seat 3 of row 1 at flag index 13.
                int nTempSeat = nSeat - nTempLimit;
                if (nTempSeat < SpectatorRows[j].NumSeats)
                {
                    _aSpectatorInfos[nSpectator]._v3Position = SpectatorRows[j].GetSeatPosition(nTempSeat);
                    _aSpectatorInfos[nSpectator]._qRotation = SpectatorRows[j].GetSeatRotation(nTempSeat);
                    _aSpectatorInfos[nSpectator]._nStadiumRow = SpectatorRows[j].RowIndex;
                    _abSpectatorSeats[nTempLimit + nTempSeat] = true;
                    break;
                }

                nTempLimit += SpectatorRows[j].NumSeats;
            }
        }

        return true;
    }

    public int GetVisibleSpectatorCount()
    {
        // Throws if GenerateSpectators has never filled the array.
        return _aSpectatorInfos.Length;
    }

    public SpectatorInfo GetVisibleSpectatorInfo(int nIndex)
    {
        return _aSpectatorInfos[nIndex];
    }

}
