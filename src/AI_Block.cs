using UnityEngine;

/// <summary>
/// A piece of track: its lanes are the BezierSplineComponent children named Lane0, Lane1 and Lane2.
/// </summary>
public class AI_Block : AI_GameElement
{
    public AdditionnalCollection.eBlockType blockType;
    private BezierSplineComponent[] tLanes;

    public BezierSplineComponent[] Lanes
    {
        get
        {
            if (tLanes == null)
            {
                tLanes = new BezierSplineComponent[3];
                foreach (BezierSplineComponent scrptLane in gameObject.GetComponentsInChildren<BezierSplineComponent>())
                {
                    tLanes[scrptLane.name[scrptLane.name.Length - 1] - '0'] = scrptLane;
                }
            }
            return tLanes;
        }
    }

    /// <summary>
    /// The lane of this block with the same name as the current one, the middle one for none.
    /// </summary>
    public BezierSplineComponent GetSpline(BezierSplineComponent _scrptCur)
    {
        return Lanes[GetLaneIndex(_scrptCur)];
    }

    /// <summary>
    /// The neighbouring lane on the side of the gesture; the current one at an edge.
    /// </summary>
    public BezierSplineComponent SwitchSpline(BezierSplineComponent _scrptCur, AdditionnalCollection.eGesture _gesture)
    {
        int iLane = GetLaneIndex(_scrptCur) + (_gesture == AdditionnalCollection.eGesture.Left ? -1 : 1);
        if (iLane < 0 || iLane >= Lanes.Length)
        {
            return _scrptCur;
        }
        return Lanes[iLane];
    }

    private int GetLaneIndex(BezierSplineComponent _scrptCur)
    {
        for (int iCnt = 0; _scrptCur != null && iCnt < Lanes.Length; ++iCnt)
        {
            if (Lanes[iCnt].name == _scrptCur.name)
            {
                return iCnt;
            }
        }
        return Lanes.Length / 2;
    }
}
