/*
 * Holds the enums, the serializable data classes and the string delegate that the game's other
 * scripts share, so no behaviour lives here.
 */
using UnityEngine;

/// <summary>
/// Enums, inspector data classes and delegates shared by the game's scripts.
/// </summary>
public class AdditionnalCollection
{
    #region Enums
    public enum eGesture { Left, Right }
    public enum eTutorialStep { SwitchLeft, SwitchRight, End }
    /// <summary>
    /// Intro is pinned to 0, so Straight is 1; reordering the members would change the value of
    /// every member after Intro.
    /// </summary>
    public enum eBlockType { Intro = 0, Straight }
    public enum eGameState { Preloading, Tutorial, Intro, Play, Pause, LooseAnimation, EndGame }
    public enum eBonusType { Coins, Nonos }
    public enum eBoostType { BillzX2, NoNosX2 }
    #endregion

    #region Inspector data
    /// <summary>
    /// These classes are marked serializable so the inspector can edit them. int2DArray wraps an
    /// int[] because Unity cannot serialize an array of arrays directly.
    /// </summary>
    [System.Serializable]
    public class int2DArray
    {
        public int[] element;
    }

    [System.Serializable]
    public class DifficultyByBlockDistance
    {
        public int iNbBlock;
        public int iDifficulty;
    }

    [System.Serializable]
    public class MalusStoreArray
    {
        public int iDifficulty;
        public AI_Malus[] malus;
    }

    [System.Serializable]
    public class DifficultyStore
    {
        public float[] element;
    }

    [System.Serializable]
    public class HighScore
    {
        public string sId;
        public string sName;
        public string sScore;
        public string sRank;
        public string sScoreType;
        public Color bgColor;
        public Color labelColor;
    }
    #endregion

    #region Delegates
    public delegate void EventHandlerString(string _sValue);
    #endregion
}
