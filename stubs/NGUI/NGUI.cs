// Stand-in for the NGUI library: widgets keep their values, layout helpers place them, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A behaviour that measures real time between its updates, whatever Time.timeScale is.</summary>
public class IgnoreTimeScale : MonoBehaviour
{
    protected float realTimeDelta;
    private float fLastRealTime = -1f;

    protected float UpdateRealTimeDelta()
    {
        float fNow = Time.realtimeSinceStartup;
        realTimeDelta = fLastRealTime < 0 ? 0 : fNow - fLastRealTime;
        fLastRealTime = fNow;
        return realTimeDelta;
    }
}

public class UIRoot : MonoBehaviour
{
    public GameObject scrptAtlas;
    public GameObject scrptFont;
    public GameObject scrptFont2;
}

public class UIPanel : MonoBehaviour
{
    public bool widgetsAreStatic;
    public int depth;
}

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
}

/// <summary>Lays its active children out in a column, cellHeight apart.</summary>
public class UIGrid : MonoBehaviour
{
    public float cellHeight = 40f;

    public void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = new Vector3(0f, -i * cellHeight, 0f);
            i++;
        }
    }
}

public class UIDraggablePanel : MonoBehaviour
{
    /// <summary>The bounds of the active widgets below the panel, each a box of its world scale.</summary>
    public Bounds bounds
    {
        get
        {
            bool bFirst = true;
            Bounds b = new Bounds(transform.position, Vector3.zero);
            foreach (UIWidget w in gameObject.GetComponentsInChildren<UIWidget>())
            {
                if (!w.gameObject.activeInHierarchy) continue;
                Bounds bWidget = new Bounds(w.transform.position, w.transform.lossyScale);
                if (bFirst) b = bWidget; else b.Encapsulate(bWidget);
                bFirst = false;
            }
            return b;
        }
    }
}

/// <summary>Setting a new selection sends functionName with the item to eventReceiver.</summary>
public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();
    public GameObject eventReceiver;
    public string functionName = "OnSelectionChange";
    private string sSelection;

    public string selection
    {
        get { return sSelection; }
        set
        {
            if (value == sSelection) return;
            sSelection = value;
            if (eventReceiver != null) eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public class UIDragPanelContents : MonoBehaviour
{
    public UIDraggablePanel draggablePanel;
}

public class UICheckbox : MonoBehaviour
{
    public bool isChecked;
}

public class UIInput : MonoBehaviour
{
    public string text = string.Empty;
}

/// <summary>A click sends functionName, with this button's object, to target.</summary>
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    void OnClick()
    {
        if (target != null) target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public static class NGUITools
{
    public static void SetActive(GameObject _go, bool _bActive)
    {
        _go.SetActive(_bActive);
    }
}
