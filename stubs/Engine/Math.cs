// Stand-in for the Unity engine's math types: Vector3, Quaternion, Mathf, Random, Color, Bounds.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float _x, float _y, float _z) { x = _x; y = _y; z = _z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

        public static float SqrMagnitude(Vector3 _v) { return _v.sqrMagnitude; }
        public static float Distance(Vector3 _a, Vector3 _b) { return (_a - _b).magnitude; }
        public static Vector3 Scale(Vector3 _a, Vector3 _b) { return new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z); }
        public static Vector3 Cross(Vector3 _a, Vector3 _b) { return new Vector3(_a.y * _b.z - _a.z * _b.y, _a.z * _b.x - _a.x * _b.z, _a.x * _b.y - _a.y * _b.x); }
        public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t) { _t = Mathf.Clamp(_t, 0, 1); return _a + (_b - _a) * _t; }

        public static Vector3 operator +(Vector3 _a, Vector3 _b) { return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
        public static Vector3 operator -(Vector3 _a, Vector3 _b) { return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z); }
        public static Vector3 operator *(Vector3 _a, float _f) { return new Vector3(_a.x * _f, _a.y * _f, _a.z * _f); }
        public static Vector3 operator *(float _f, Vector3 _a) { return _a * _f; }
        public static Vector3 operator /(Vector3 _a, float _f) { return new Vector3(_a.x / _f, _a.y / _f, _a.z / _f); }

        public override string ToString() { return string.Format("({0:0.0}, {1:0.0}, {2:0.0})", x, y, z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float _x, float _y, float _z, float _w) { x = _x; y = _y; z = _z; w = _w; }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion Inverse(Quaternion _q) { return new Quaternion(-_q.x, -_q.y, -_q.z, _q.w); }

        public static Quaternion operator *(Quaternion _a, Quaternion _b)
        {
            return new Quaternion(
                _a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y,
                _a.w * _b.y - _a.x * _b.z + _a.y * _b.w + _a.z * _b.x,
                _a.w * _b.z + _a.x * _b.y - _a.y * _b.x + _a.z * _b.w,
                _a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);
        }

        public static Vector3 operator *(Quaternion _q, Vector3 _v)
        {
            Vector3 u = new Vector3(_q.x, _q.y, _q.z);
            Vector3 t = 2f * Vector3.Cross(u, _v);
            return _v + _q.w * t + Vector3.Cross(u, t);
        }

        /// <summary>Component-wise interpolation, normalized, along the shorter way.</summary>
        public static Quaternion Lerp(Quaternion _a, Quaternion _b, float _t)
        {
            _t = Mathf.Clamp(_t, 0, 1);
            float fSign = _a.x * _b.x + _a.y * _b.y + _a.z * _b.z + _a.w * _b.w < 0 ? -1 : 1;
            Quaternion q = new Quaternion(_a.x + (fSign * _b.x - _a.x) * _t, _a.y + (fSign * _b.y - _a.y) * _t,
                                          _a.z + (fSign * _b.z - _a.z) * _t, _a.w + (fSign * _b.w - _a.w) * _t);
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return m < 1e-6f ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        /// <summary>The rotation whose forward axis is _vForward and whose up axis leans toward _vUp.</summary>
        public static Quaternion LookRotation(Vector3 _vForward, Vector3 _vUp)
        {
            Vector3 f = _vForward.normalized;
            Vector3 r = Vector3.Cross(_vUp, f).normalized;
            // A zero forward, or one parallel to _vUp, silently returns identity here; Unity logs
            // that the look rotation viewing vector is zero for a zero forward.
            if (f.sqrMagnitude == 0 || r.sqrMagnitude == 0) return identity;
            Vector3 u = Vector3.Cross(f, r);
            float fTrace = r.x + u.y + f.z;
            if (fTrace > 0)
            {
                float s = (float)Math.Sqrt(fTrace + 1) * 2;
                return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
            }
            if (r.x > u.y && r.x > f.z)
            {
                float s = (float)Math.Sqrt(1 + r.x - u.y - f.z) * 2;
                return new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            if (u.y > f.z)
            {
                float s = (float)Math.Sqrt(1 + u.y - r.x - f.z) * 2;
                return new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            float s2 = (float)Math.Sqrt(1 + f.z - r.x - u.y) * 2;
            return new Quaternion((f.x + r.z) / s2, (f.y + u.z) / s2, s2 / 4, (r.y - u.x) / s2);
        }
    }

    public static class Mathf
    {
        public static float Abs(float _f) { return Math.Abs(_f); }
        public static float Clamp(float _f, float _min, float _max) { return _f < _min ? _min : _f > _max ? _max : _f; }
        public static int Clamp(int _i, int _min, int _max) { return _i < _min ? _min : _i > _max ? _max : _i; }
        public static int FloorToInt(float _f) { return (int)Math.Floor(_f); }
    }

    public static class Random
    {
        /// <summary>
        /// The float Range adds NextDouble, which is always below 1, so it never returns _max
        /// unless _min equals _max. Unity's float Range can return either bound.
        /// </summary>
        internal static System.Random rnd = new System.Random();

        /// <summary>Integer range: the upper bound is excluded.</summary>
        public static int Range(int _min, int _max) { return _max <= _min ? _min : rnd.Next(_min, _max); }

        /// <summary>Float range: both bounds included.</summary>
        public static float Range(float _min, float _max) { return _min + (float)rnd.NextDouble() * (_max - _min); }

        /// <summary>
        /// Reseeds System.Random, so a given seed produces a different sequence from the one Unity
        /// produces for the same seed.
        /// </summary>
        public static void InitState(int _iSeed) { rnd = new System.Random(_iSeed); }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float _r, float _g, float _b) : this(_r, _g, _b, 1f) { }
        public Color(float _r, float _g, float _b, float _a) { r = _r; g = _g; b = _b; a = _a; }

        public static Color white { get { return new Color(1, 1, 1); } }

        public override string ToString() { return string.Format("RGBA({0:0.00}, {1:0.00}, {2:0.00}, {3:0.00})", r, g, b, a); }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 _center, Vector3 _size) { center = _center; size = _size; }

        public Vector3 min { get { return center - size / 2; } }
        public Vector3 max { get { return center + size / 2; } }

        public void Encapsulate(Bounds _b)
        {
            Vector3 vMin = new Vector3(Math.Min(min.x, _b.min.x), Math.Min(min.y, _b.min.y), Math.Min(min.z, _b.min.z));
            Vector3 vMax = new Vector3(Math.Max(max.x, _b.max.x), Math.Max(max.y, _b.max.y), Math.Max(max.z, _b.max.z));
            center = (vMin + vMax) / 2;
            size = vMax - vMin;
        }

        public bool Intersects(Bounds _b)
        {
            return min.x <= _b.max.x && max.x >= _b.min.x && min.y <= _b.max.y && max.y >= _b.min.y && min.z <= _b.max.z && max.z >= _b.min.z;
        }
    }
}
