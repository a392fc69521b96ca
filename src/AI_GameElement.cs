using UnityEngine;

/// <summary>
/// Anything the pool manager creates and recycles: blocks, bonuses and malus.
/// </summary>
public class AI_GameElement : MonoBehaviour
{
    [HideInInspector]
    public int type;
    [HideInInspector]
    public bool spawnedByPoolManager;

    public void ActivateObjectByPoolDuringInit(bool _bActive)
    {
        gameObject.SetActive(_bActive);
    }
}
