// Replacement for the Bezier spline helper: cubic Bezier segments walked by distance.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Control points in local space: 3n+1 points make n cubic segments; two points make a straight line.</summary>
public class BezierSplineComponent : MonoBehaviour
{
    public Vector3[] tControlPoints = new Vector3[0];
    private BaseSpline spline;

    public BaseSpline Spline
    {
        get
        {
            if (spline == null || spline.tPoints != tControlPoints) spline = new BaseSpline(tControlPoints);
            return spline;
        }
    }
}

public class BaseSpline
{
    private const int iSamplesPerSegment = 16;
    internal readonly Vector3[] tPoints;
    private readonly List<Vector3> lSamples = new List<Vector3>();
    private readonly List<float> lDistances = new List<float>();

    public BaseSpline(Vector3[] _tPoints)
    {
        tPoints = _tPoints;
        Vector3[] t = _tPoints.Length == 2
            ? new[] { _tPoints[0], Vector3.Lerp(_tPoints[0], _tPoints[1], 1f / 3), Vector3.Lerp(_tPoints[0], _tPoints[1], 2f / 3), _tPoints[1] }
            : _tPoints;
        if (t.Length > 0) Add(t[0]);
        for (int iSeg = 0; iSeg + 3 < t.Length; iSeg += 3)
        {
            for (int i = 1; i <= iSamplesPerSegment; i++)
            {
                float u = (float)i / iSamplesPerSegment, v = 1 - u;
                Add(v * v * v * t[iSeg] + 3 * v * v * u * t[iSeg + 1] + 3 * v * u * u * t[iSeg + 2] + u * u * u * t[iSeg + 3]);
            }
        }
    }

    private void Add(Vector3 _v)
    {
        lDistances.Add(lSamples.Count == 0 ? 0 : lDistances[lDistances.Count - 1] + Vector3.Distance(lSamples[lSamples.Count - 1], _v));
        lSamples.Add(_v);
    }

    public float Length { get { return lDistances.Count == 0 ? 0 : lDistances[lDistances.Count - 1]; } }

    public SplineIterator GetIterator()
    {
        return new SplineIterator(this);
    }

    /// <summary>A point on the spline at a distance from its start, in the world space of a transform.</summary>
    public class SplineIterator
    {
        private readonly BaseSpline spline;
        private Transform trsf;
        private float fOffset;

        public SplineIterator(BaseSpline _spline)
        {
            spline = _spline;
        }

        public void SetTransform(Transform _trsf)
        {
            trsf = _trsf;
        }

        /// <summary>Distance from the start, kept between 0 and the length.</summary>
        public void SetOffset(float _fDistance)
        {
            fOffset = Mathf.Clamp(_fDistance, 0, spline.Length);
        }

        public Vector3 GetPosition()
        {
            List<float> lD = spline.lDistances;
            int i = lD.BinarySearch(fOffset);
            if (i < 0) i = ~i;
            Vector3 vLocal;
            if (i <= 0) vLocal = spline.lSamples.Count > 0 ? spline.lSamples[0] : Vector3.zero;
            else if (i >= lD.Count) vLocal = spline.lSamples[lD.Count - 1];
            else vLocal = Vector3.Lerp(spline.lSamples[i - 1], spline.lSamples[i], (fOffset - lD[i - 1]) / (lD[i] - lD[i - 1]));
            return trsf == null ? vLocal : trsf.TransformPoint(vLocal);
        }
    }
}
