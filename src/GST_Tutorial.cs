using UnityEngine;

/// <summary>
/// Follows the tutorial's trigger steps; reaching the last one ends the tutorial.
/// </summary>
public class GST_Tutorial : MonoBehaviour
{
    #region Public Methods
    public void InitTutorial()
    {
        Debug.Log("Tutorial started");
    }

    public void PlayerReachAStep(AI_TutorialStep _scrptStep)
    {
        if (_scrptStep.tutorialStep == AdditionnalCollection.eTutorialStep.End)
        {
            GST_StaticFunctions.GetGameManager().TutorialEnded();
        }
    }

    public void PlayerExitAStep(AI_TutorialStep _scrptStep)
    {
        Debug.Log("Tutorial step passed : " + _scrptStep.tutorialStep);
    }
    #endregion
}
