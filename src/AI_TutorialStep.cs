/*
 * Reports to the tutorial controller, passing itself, whenever any collider enters or leaves this
 * trigger.
 */
using UnityEngine;

public class AI_TutorialStep : MonoBehaviour
{
    public AdditionnalCollection.eTutorialStep tutorialStep;
    private GST_Tutorial scrptTutorial;

    void Start()
    {
        scrptTutorial = GST_StaticFunctions.GetVariableStore().scrptTutorial;
    }

    void OnTriggerEnter(Collider other)
    {
        scrptTutorial.PlayerReachAStep(this);
    }

    void OnTriggerExit(Collider other)
    {
        scrptTutorial.PlayerExitAStep(this);
    }
}
