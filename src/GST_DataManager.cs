/*
 * Keeps the player's billz and nonos in memory and in EncryptedPlayerPrefs, and every setter
 * writes both at once. It also holds the boosts bought for the next run, the current play id, and
 * the achievement and IAP data as received from the server. UpdateDataFromLocal loads the counters
 * from prefs, NewProfil resets everything, and SetGameData replaces billz, nonos and boosts from a
 * server reply. The high-score and tournament requests only pass through to the network manager
 * with the caller's callback.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The player's data: billz and nonos (kept in the encrypted prefs), the boosts bought for the next
/// run, the current play id, and the achievements and IAP items sent by the server.
/// </summary>
public class GST_DataManager : MonoBehaviour
{
    #region Editor Variables
    /// <summary>
    /// Every boost the game knows. SetGameData keeps only the server ids that match an sId here and
    /// silently drops the rest.
    /// </summary>
    public AI_Boost[] tBoosts;
    #endregion

    #region Public Variables
    [HideInInspector]
    public string sCurGameId;
    #endregion

    #region Private Variables
    private int iBillz;
    private int iNbNonos;
    private List<AI_Boost> lBoughtBoosts = new List<AI_Boost>();
    private JsonData dataGameAchievements;
    private JsonData dataUserAchievements;
    private JsonData dataIAPItems;
    #endregion

    #region Local Data
    public void UpdateDataFromLocal()
    {
        // A default of 0 gives a fresh profile. These keys must match the ones written by SetBillz
        // and SetNbNonos.
        iBillz = EncryptedPlayerPrefs.GetInt("iBillz", 0);
        iNbNonos = EncryptedPlayerPrefs.GetInt("iNbNonos", 0);
    }

    public void NewProfil()
    {
        SetBillz(0);
        SetNbNonos(0);
        lBoughtBoosts.Clear();
        // Also forgets the play id, so a run is not reported against a previous game until the
        // server sends a new one.
        sCurGameId = string.Empty;
    }

    public void SetBillz(int _iBillz)
    {
        iBillz = _iBillz;
        EncryptedPlayerPrefs.SetInt("iBillz", iBillz);
    }

    private void SetNbNonos(int _iNbNonos)
    {
        iNbNonos = _iNbNonos;
        EncryptedPlayerPrefs.SetInt("iNbNonos", iNbNonos);
    }

    public int GetNbNonos()
    {
        return iNbNonos;
    }
    #endregion

    #region Server Data
    /// <summary>
    /// Reads data.user_data of a sign-in or end-of-game reply: billz, nonos and bought boosts.
    /// </summary>
    public void SetGameData(JsonData _data)
    {
        JsonData dataUser = _data["data"]["user_data"];
        SetBillz(int.Parse(dataUser["billz"].ToString()));
        SetNbNonos(int.Parse(dataUser["nonos"].ToString()));
        lBoughtBoosts.Clear();
        // Both loops add every match: an id sent twice, or two entries of tBoosts sharing one sId,
        // put duplicates in the list. For example, boosts ["a","a"] yields two items.
        for (int iCnt = 0; iCnt < dataUser["boosts"].Count; ++iCnt)
        {
            foreach (AI_Boost scrptBoost in tBoosts)
            {
                if (scrptBoost.sId == dataUser["boosts"][iCnt].ToString())
                {
                    lBoughtBoosts.Add(scrptBoost);
                }
            }
        }
    }

    public void SetAchievements(JsonData _dataGameAchievements, JsonData _dataUserAchievements)
    {
        dataGameAchievements = _dataGameAchievements;
        dataUserAchievements = _dataUserAchievements;
    }

    public void SetIAPItems(JsonData _dataItems)
    {
        dataIAPItems = _dataItems;
    }

    public void GetHighScores(GameObject _goCallBack, string _sCallBackName, string _sSort)
    {
        GST_StaticFunctions.GetNetworkManager().GetHighScores(_goCallBack, _sCallBackName, _sSort);
    }

    public void GetTournamentData(GameObject _goCallBack, string _sCallBackName)
    {
        GST_StaticFunctions.GetNetworkManager().GetTournamentData(_goCallBack, _sCallBackName);
    }
    #endregion

    #region Boosts
    /// <summary>
    /// The bought boost of that type, or null.
    /// </summary>
    public AI_Boost GetBoost(AdditionnalCollection.eBoostType _boostType)
    {
        // List.Find returns the first match, so with duplicates it still returns only one boost;
        // with no match it returns null.
        return lBoughtBoosts.Find(scrptBoost => scrptBoost.boostType == _boostType);
    }

    public List<AI_Boost> GetAllBoughtBoost()
    {
        // Returns a copy, so a caller can change what it gets without altering the bought boosts.
        return new List<AI_Boost>(lBoughtBoosts);
    }

    public void DeleteAllBoost()
    {
        lBoughtBoosts.Clear();
    }
    #endregion
}
