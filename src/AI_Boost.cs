using UnityEngine;

/// <summary>
/// A boost definition: its server id and what it doubles.
/// </summary>
public class AI_Boost : MonoBehaviour
{
    public string sId;
    public AdditionnalCollection.eBoostType boostType;
}
