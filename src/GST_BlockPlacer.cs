using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lays the track: the intro block at the spawner, then blocks end to end, each with the malus the
/// difficulty asks for, a line of coins and a nono on free cells. Reaching a block frees the
/// oldest one and places a new one ahead.
/// </summary>
public class GST_BlockPlacer : MonoBehaviour
{
    #region Editor Variables
    public GST_DifficultyManager scrptDifficultyManager;
    public GST_MalusStore scrptMalusStore;
    public string sSpawnerTag = "Spawner";
    public int iNbBlocksAhead = 4;
    public float fCellLength = 4f;
    public int iNbFreeCellsAtStart = 2;
    public string sCoinName = "coin";
    public string sNonoName = "nono";
    #endregion

    #region Private Variables
    private List<AI_Block> lBlocks = new List<AI_Block>();
    private Vector3 vNextPosition;
    private Quaternion qNextRotation;
    #endregion

    #region Public Methods
    public void ReInitBlockPlacer()
    {
        CleanBlockPlacer();
        scrptDifficultyManager.ReInit();
        Transform trsfSpawner = GameObject.FindGameObjectWithTag(sSpawnerTag).transform;
        vNextPosition = trsfSpawner.position;
        qNextRotation = trsfSpawner.rotation;
        PlaceBlock(GST_PoolManager.eObjectInPool.BLOCKI);
        for (int iCnt = 0; iCnt < iNbBlocksAhead; ++iCnt)
        {
            PlaceBlock(GST_PoolManager.eObjectInPool.BLOCK);
        }
    }

    /// <summary>
    /// Past the first block, the oldest one is freed and a new one is placed ahead.
    /// </summary>
    public void PlayerReachedBlock(AI_Block _scrptBlock)
    {
        if (lBlocks.IndexOf(_scrptBlock) > 0)
        {
            FreeBlock(lBlocks[0]);
            PlaceBlock(GST_PoolManager.eObjectInPool.BLOCK);
        }
    }

    /// <summary>
    /// Gives an element of a block back to the pool before its block is freed.
    /// </summary>
    public void FreeElement(AI_GameElement _scrptElement)
    {
        _scrptElement.transform.parent = null;
        _scrptElement.gameObject.SetActive(false);
        GetPoolManager().FreeObject(_scrptElement);
    }

    public void CleanBlockPlacer()
    {
        while (lBlocks.Count > 0)
        {
            FreeBlock(lBlocks[0]);
        }
    }
    #endregion

    #region Private Methods
    private GST_PoolManager GetPoolManager()
    {
        return GST_StaticFunctions.GetVariableStore().scrptPoolManager;
    }

    private void PlaceBlock(GST_PoolManager.eObjectInPool _eType)
    {
        AI_Block scrptBlock = (AI_Block)GetPoolManager().GetObject(_eType);
        scrptBlock.transform.position = vNextPosition;
        scrptBlock.transform.rotation = qNextRotation;
        scrptBlock.gameObject.SetActive(true);
        lBlocks.Add(scrptBlock);

        BaseSpline.SplineIterator iterator = GetIterator(scrptBlock.GetSpline(null), float.MaxValue);
        vNextPosition = iterator.GetPosition();

        scrptDifficultyManager.BlockCreated();
        scrptDifficultyManager.UpdateDifficulty();
        int iNbObstacles = scrptDifficultyManager.GetNbObstaclesPerBlock(scrptBlock.blockType);

        int iNbCells = Mathf.FloorToInt(scrptBlock.GetSpline(null).Spline.Length / fCellLength);
        bool[,] tbUsed = new bool[scrptBlock.Lanes.Length, iNbCells];
        if (iNbObstacles > 0)
        {
            PlaceMalus(scrptBlock, tbUsed, iNbObstacles);
        }
        PlaceBonuses(scrptBlock, tbUsed);
    }

    /// <summary>
    /// Takes as many malus as the block asks from a combination of the current difficulty; each
    /// one covers free cells of a lane, and a row always keeps one free lane.
    /// </summary>
    private void PlaceMalus(AI_Block _scrptBlock, bool[,] _tbUsed, int _iNbObstacles)
    {
        AI_Malus[] tMalus = scrptMalusStore.GetMalusListByDifficulty(scrptDifficultyManager.GetGlobaleDifficulty());
        int iPlaced = 0;
        foreach (AI_Malus scrptMalus in tMalus)
        {
            if (iPlaced >= _iNbObstacles)
            {
                break;
            }
            for (int iTry = 0; iTry < 10; ++iTry)
            {
                int iLane = Random.Range(0, _tbUsed.GetLength(0));
                int iCell = Random.Range(iNbFreeCellsAtStart, _tbUsed.GetLength(1) - scrptMalus.iCellSize + 1);
                if (IsFree(_tbUsed, iLane, iCell, scrptMalus.iCellSize))
                {
                    for (int iCnt = iCell; iCnt < iCell + scrptMalus.iCellSize; ++iCnt)
                    {
                        _tbUsed[iLane, iCnt] = true;
                    }
                    AI_GameElement scrptElement = GetPoolManager().GetObject(scrptMalus.name);
                    PlaceElement(_scrptBlock, scrptElement, iLane, (iCell + scrptMalus.iCellSize / 2.0f) * fCellLength);
                    iPlaced++;
                    break;
                }
            }
        }
    }

    private bool IsFree(bool[,] _tbUsed, int _iLane, int _iCell, int _iSize)
    {
        if (_iCell < 0 || _iCell + _iSize > _tbUsed.GetLength(1))
        {
            return false;
        }
        for (int iCnt = _iCell; iCnt < _iCell + _iSize; ++iCnt)
        {
            int iNbUsedInRow = 0;
            for (int iLane = 0; iLane < _tbUsed.GetLength(0); ++iLane)
            {
                iNbUsedInRow += _tbUsed[iLane, iCnt] ? 1 : 0;
            }
            if (_tbUsed[_iLane, iCnt] || iNbUsedInRow + 1 >= _tbUsed.GetLength(0))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A coin on each free cell of one lane, and a nono on a free cell of another.
    /// </summary>
    private void PlaceBonuses(AI_Block _scrptBlock, bool[,] _tbUsed)
    {
        int iCoinLane = Random.Range(0, _tbUsed.GetLength(0));
        int iNonoLane = (iCoinLane + 1) % _tbUsed.GetLength(0);
        bool bNonoPlaced = false;
        for (int iCell = 0; iCell < _tbUsed.GetLength(1); ++iCell)
        {
            if (!_tbUsed[iCoinLane, iCell])
            {
                PlaceElement(_scrptBlock, GetPoolManager().GetObject(sCoinName), iCoinLane, (iCell + 0.5f) * fCellLength);
            }
            if (!bNonoPlaced && iCell >= iNbFreeCellsAtStart && !_tbUsed[iNonoLane, iCell])
            {
                PlaceElement(_scrptBlock, GetPoolManager().GetObject(sNonoName), iNonoLane, (iCell + 0.5f) * fCellLength);
                bNonoPlaced = true;
            }
        }
    }

    private void PlaceElement(AI_Block _scrptBlock, AI_GameElement _scrptElement, int _iLane, float _fDistance)
    {
        _scrptElement.transform.position = GetIterator(_scrptBlock.Lanes[_iLane], _fDistance).GetPosition();
        _scrptElement.transform.rotation = _scrptBlock.transform.rotation;
        _scrptElement.transform.parent = _scrptBlock.transform;
        _scrptElement.gameObject.SetActive(true);
    }

    private BaseSpline.SplineIterator GetIterator(BezierSplineComponent _scrptSpline, float _fDistance)
    {
        BaseSpline.SplineIterator iterator = _scrptSpline.Spline.GetIterator();
        iterator.SetTransform(_scrptSpline.transform);
        iterator.SetOffset(_fDistance);
        return iterator;
    }

    /// <summary>
    /// Frees the block and every element laid on it.
    /// </summary>
    private void FreeBlock(AI_Block _scrptBlock)
    {
        foreach (AI_GameElement scrptElement in _scrptBlock.gameObject.GetComponentsInChildren<AI_GameElement>())
        {
            if (scrptElement != _scrptBlock)
            {
                FreeElement(scrptElement);
            }
        }
        lBlocks.Remove(_scrptBlock);
        _scrptBlock.gameObject.SetActive(false);
        GetPoolManager().FreeObject(_scrptBlock);
    }
    #endregion
}
