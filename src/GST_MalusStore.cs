/*
 * Builds, once at start, a fixed set of random malus combinations for each difficulty level and
 * hands one out on request. ComputeMalusArray splits tMalus into three pools by cell size (1, 2
 * and 3, each with height 0 to 2). For every difficulty it then fills iNbCombinationPerDifficulty
 * arrays, taking from each pool the share set by that difficulty's three ratios. The arrays are
 * stored in blocks, one difficulty after another, and GetMalusListByDifficulty relies on that
 * layout to pick a random entry of the requested level.
 */
using UnityEngine;
using System.Collections.Generic;

public class GST_MalusStore : MonoBehaviour {

    public AdditionnalCollection.MalusStoreArray[] tMalusList;
    public AI_Malus[] tMalus;
    public AdditionnalCollection.DifficultyStore[] fDifficulty;
    public int iNbMalusPerDifficulty;
    public int iNbCombinationPerDifficulty;

    void Start()
    {
        ComputeMalusArray();
    }

    private void ComputeMalusArray()
    {
        // Flat layout: combination i of difficulty n is stored at n * iNbCombinationPerDifficulty
        // + i.
        tMalusList = new AdditionnalCollection.MalusStoreArray[iNbCombinationPerDifficulty * fDifficulty.Length];
        List<AI_Malus> lMalus1X1 = GetMalusByWidthAndHeight(1, 1, 0, 2);
        List<AI_Malus> lMalus2X2 = GetMalusByWidthAndHeight(2, 2, 0, 2);
        List<AI_Malus> lMalus3X3 = GetMalusByWidthAndHeight(3, 3, 0, 2);

        int nbMalus1X1;
        int nbMalus2X2;
        int nbMalus3X3;
        int nbDifferentDifficulty = fDifficulty.Length;
        int idx = 0;
        for (int n = 0; n < nbDifferentDifficulty; ++n)
        {
            // element[0..2] are fractions of iNbMalusPerDifficulty; for example 0.5 with 10 gives
            // 5 size-1 maluses, and flooring can leave the total below iNbMalusPerDifficulty.
            nbMalus1X1 = Mathf.FloorToInt(fDifficulty[n].element[0] * iNbMalusPerDifficulty);
            nbMalus2X2 = Mathf.FloorToInt(fDifficulty[n].element[1] * iNbMalusPerDifficulty);
            nbMalus3X3 = Mathf.FloorToInt(fDifficulty[n].element[2] * iNbMalusPerDifficulty);

            for (int i = 0; i < iNbCombinationPerDifficulty; ++i)
            {
                tMalusList[idx] = new AdditionnalCollection.MalusStoreArray();
                tMalusList[idx].iDifficulty = n;
                tMalusList[idx].malus = new AI_Malus[nbMalus1X1 + nbMalus2X2 + nbMalus3X3];

                int c = 0;
               
                for (int k = 0; k < nbMalus1X1; ++k)
                {
                    // Picks with replacement, so the same malus can appear several times in one
                    // combination.
                    tMalusList[idx].malus[c] = lMalus1X1[Random.Range(0, lMalus1X1.Count)];
                    c++;
                }

                for (int k = 0; k < nbMalus2X2; ++k)
                {
                    tMalusList[idx].malus[c] = lMalus2X2[Random.Range(0, lMalus2X2.Count)];
                    c++;
                }

                for (int k = 0; k < nbMalus3X3; ++k)
                {
                    tMalusList[idx].malus[c] = lMalus3X3[Random.Range(0, lMalus3X3.Count)];
                    c++;
                }

                idx++;
            }
        }
    }

    public AI_Malus[] GetMalusListByDifficulty(int _iDifficulty)
    {
        // Integer Random.Range excludes its max, so the subtracted value is 1..N; with N = 4 and
        // difficulty 2 this gives indices 8..11, exactly that difficulty's block.
        int rdm = ((_iDifficulty + 1) * iNbCombinationPerDifficulty) - Random.Range(1, iNbCombinationPerDifficulty + 1);

        return tMalusList[rdm].malus;
    }

    private List<AI_Malus> GetMalusByWidthAndHeight(int _iCellSizeMin, int _iCellSizeMax, int _iCellHeightMin, int _iCellHeightMax)
    {
        List<AI_Malus> l = new List<AI_Malus>();

        foreach (AI_Malus m in tMalus)
        {
            // Both size and height bounds are inclusive.
            if (m.iCellSize >= _iCellSizeMin && m.iCellSize <= _iCellSizeMax && m.iCellHeight >= _iCellHeightMin && m.iCellHeight <= _iCellHeightMax)
                l.Add(m);
        }

        return l;
    }
}
