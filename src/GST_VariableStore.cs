using UnityEngine;

/// <summary>
/// The scene's shared references, set in the inspector; the player is set when it is created.
/// </summary>
public class GST_VariableStore : MonoBehaviour
{
    public GST_Tutorial scrptTutorial;
    public GST_InGameMenu scrptInGameMenu;
    public AI_Camera scrptCamera;
    public AI_Player scrptPlayer;
    public GST_BlockPlacer scrptBlockPlacer;
    public GST_PoolManager scrptPoolManager;
}
