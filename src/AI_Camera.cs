using UnityEngine;

/// <summary>
/// Follows the player from behind and above once the preloading has ended.
/// </summary>
public class AI_Camera : MonoBehaviour
{
    #region Editor Variables
    public Vector3 vOffset = new Vector3(0f, 3f, -6f);
    #endregion

    #region Private Variables
    private Transform trsfTarget;
    private bool bPreLoading;
    #endregion

    #region Public Methods
    public void SetTarget(Transform _trsfTarget)
    {
        trsfTarget = _trsfTarget;
    }

    /// <summary>
    /// Puts the camera straight behind the target.
    /// </summary>
    public void ReInitCamera()
    {
        Follow();
    }

    /// <summary>
    /// The pooled groups would be shown in turn to load them; nothing is drawn here, so the camera
    /// only waits.
    /// </summary>
    public void PreLoading(int _iNbGroups, float _fFieldOfView, float _fTimeBetweenGroups)
    {
        bPreLoading = true;
    }

    public void PreLoadingEnded()
    {
        bPreLoading = false;
    }
    #endregion

    #region Unity Methods
    void LateUpdate()
    {
        if (!bPreLoading)
        {
            Follow();
        }
    }
    #endregion

    #region Private Methods
    private void Follow()
    {
        if (trsfTarget != null)
        {
            transform.position = trsfTarget.position + trsfTarget.rotation * vOffset;
            transform.rotation = Quaternion.LookRotation(trsfTarget.position - transform.position, Vector3.up);
        }
    }
    #endregion
}
