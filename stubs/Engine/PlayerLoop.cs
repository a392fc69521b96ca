// Stand-in for the Unity engine's frame loop: callbacks, coroutines, Invoke, trigger checks and destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal class Invocation
        {
            public MonoBehaviour owner;
            public string sMethod;
            public float fTime;
        }

        internal static readonly List<Object> lToDestroy = new List<Object>();
        internal static readonly List<Coroutine> lCoroutines = new List<Coroutine>();
        internal static readonly List<Invocation> lInvokes = new List<Invocation>();
        private static readonly List<Action> lLater = new List<Action>();
        private static HashSet<(Collider, Collider)> hsOverlaps = new HashSet<(Collider, Collider)>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> dMethods = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>Exceptions thrown by callbacks: printed, and the loop goes on.</summary>
        public static readonly List<Exception> lErrors = new List<Exception>();

        /// <summary>Runs on the game's thread at the start of the next frame.</summary>
        internal static void Later(Action _action)
        {
            lock (lLater) lLater.Add(_action);
        }

        /// <summary>One frame: Start, Update, coroutines and Invokes, LateUpdate, trigger checks, then destroys.</summary>
        public static void Step()
        {
            Time.Advance();
            Input.BeginFrame();
            Action[] tLater;
            lock (lLater) { tLater = lLater.ToArray(); lLater.Clear(); }
            foreach (Action a in tLater) Guard(a);

            MonoBehaviour[] tBehaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour b in tBehaviours.Where(b => !b.bStarted))
            {
                if (!Runs(b)) continue;
                b.bStarted = true;
                Call(b, "Start", null, false);
            }
            foreach (MonoBehaviour b in tBehaviours) if (Runs(b)) Call(b, "Update", null, false);

            foreach (Coroutine co in lCoroutines.ToArray()) if (Ready(co)) StepCoroutine(co);
            lCoroutines.RemoveAll(co => co.bDone);
            foreach (Invocation inv in lInvokes.Where(i => i.fTime <= Time.time).ToArray())
            {
                lInvokes.Remove(inv);
                if (inv.owner) Call(inv.owner, inv.sMethod, null, false);
            }

            foreach (MonoBehaviour b in tBehaviours) if (Runs(b)) Call(b, "LateUpdate", null, false);
            // Trigger messages come here, after LateUpdate, and need no Rigidbody; Unity detects
            // triggers in its physics step and sends them only when one of the two objects has a
            // Rigidbody.
            CheckTriggers();
            DestroyPending();
        }

        /// <summary>Back to an empty world at time 0, for tests.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.lAll) go.bDestroyed = true;
            GameObject.lAll.Clear();
            lToDestroy.Clear();
            lCoroutines.Clear();
            lInvokes.Clear();
            lock (lLater) lLater.Clear();
            hsOverlaps.Clear();
            lErrors.Clear();
            Time.Reset();
            Input.BeginFrame();
            Input.BeginFrame();
            Application.bQuitRequested = false;
        }

        private static bool Runs(MonoBehaviour _b)
        {
            return _b.bAwoken && !_b.bDestroyed && _b.enabled && _b.gameObject.activeInHierarchy;
        }

        /// <summary>Awakens or deactivates the object when a change of its own or its parent's state changed whether it is active.</summary>
        internal static void ActiveChanged(GameObject _go, bool _bWasActive)
        {
            bool bActive = _go.activeInHierarchy;
            if (bActive && !_bWasActive) Activated(_go);
            else if (!bActive && _bWasActive) Deactivated(_go);
        }

        internal static void Activated(GameObject _go)
        {
            if (!_go.activeInHierarchy) return;
            foreach (Component c in _go.lComponents.ToArray()) Awaken(c);
            foreach (Transform child in _go.transform)
            {
                if (child.gameObject.activeSelf) Activated(child.gameObject);
            }
        }

        internal static void Awaken(Component _c)
        {
            if (!(_c is MonoBehaviour b) || b.bDestroyed) return;
            if (!b.bAwoken)
            {
                b.bAwoken = true;
                Call(b, "Awake", null, false);
            }
            if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable", null, false);
        }

        internal static void Deactivated(GameObject _go)
        {
            foreach (MonoBehaviour b in _go.lComponents.OfType<MonoBehaviour>().ToArray())
            {
                b.StopAllCoroutines();
                if (b.bAwoken && b.enabled) Call(b, "OnDisable", null, false);
            }
            foreach (Transform child in _go.transform)
            {
                if (child.gameObject.activeSelf) Deactivated(child.gameObject);
            }
        }

        internal static MethodInfo[] FindMethods(Type _type, string _sName)
        {
            if (!dMethods.TryGetValue((_type, _sName), out MethodInfo[] tMethods))
            {
                List<MethodInfo> l = new List<MethodInfo>();
                for (Type t = _type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    l.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == _sName && m.GetParameters().Length <= 1 && l.All(o => o.GetBaseDefinition() != m.GetBaseDefinition())));
                }
                tMethods = l.ToArray();
                dMethods[(_type, _sName)] = tMethods;
            }
            return tMethods;
        }

        /// <summary>Calls the named method with the value when it takes one, else with none; false when there is none.</summary>
        internal static bool Call(MonoBehaviour _b, string _sMethod, object _value, bool _bWithValue)
        {
            MethodInfo[] tMethods = FindMethods(_b.GetType(), _sMethod);
            MethodInfo m = tMethods.FirstOrDefault(mi => _bWithValue && mi.GetParameters().Length == 1 && Accepts(mi.GetParameters()[0].ParameterType, _value))
                           ?? tMethods.FirstOrDefault(mi => mi.GetParameters().Length == 0);
            if (m == null) return false;
            Guard(() =>
            {
                object result = m.Invoke(_b, m.GetParameters().Length == 1 ? new[] { _value } : null);
                if (result is IEnumerator routine) _b.StartCoroutine(routine);
            });
            return true;
        }

        private static bool Accepts(Type _type, object _value)
        {
            return _value == null ? !_type.IsValueType : _type.IsInstanceOfType(_value);
        }

        private static void Guard(Action _action)
        {
            try
            {
                _action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                lErrors.Add(inner);
                Debug.LogError(inner.ToString());
            }
        }

        private static bool Ready(Coroutine _co)
        {
            if (_co.bDone || !_co.owner) return false;
            if (_co.wwwWait != null) return _co.wwwWait.isDone;
            if (_co.coWait != null) return _co.coWait.bDone;
            return Time.time >= _co.fWaitUntil;
        }

        internal static void StepCoroutine(Coroutine _co)
        {
            _co.wwwWait = null;
            _co.coWait = null;
            Guard(() =>
            {
                while (_co.stack.Count > 0)
                {
                    IEnumerator routine = _co.stack.Peek();
                    if (!routine.MoveNext())
                    {
                        _co.stack.Pop();
                        continue;
                    }
                    object current = routine.Current;
                    if (current is IEnumerator nested)
                    {
                        _co.stack.Push(nested);
                        continue;
                    }
                    // Any value other than a WaitForSeconds, a WWW or a Coroutine resumes on the
                    // next frame, after Update, so a yield such as WaitForEndOfFrame, which Unity
                    // resumes later in the same frame, waits a full frame here.
                    _co.fWaitUntil = current is WaitForSeconds wait ? Time.time + wait.fSeconds : Time.time;
                    _co.wwwWait = current as WWW;
                    _co.coWait = current as Coroutine;
                    return;
                }
                _co.bDone = true;
            });
            if (_co.stack.Count == 0) _co.bDone = true;
        }

        /// <summary>
        /// Overlap is judged only by Bounds.Intersects on each enabled collider's WorldBounds, not
        /// by the collider shapes that Unity tests.
        /// </summary>
        private static void CheckTriggers()
        {
            List<Collider> lColliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList();
            Bounds[] tBounds = lColliders.Select(c => c.WorldBounds()).ToArray();
            HashSet<(Collider, Collider)> hsNow = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < lColliders.Count; i++)
            {
                for (int j = i + 1; j < lColliders.Count; j++)
                {
                    Collider a = lColliders[i], b = lColliders[j];
                    if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || !tBounds[i].Intersects(tBounds[j])) continue;
                    (Collider, Collider) pair = a.iId < b.iId ? (a, b) : (b, a);
                    hsNow.Add(pair);
                    if (!hsOverlaps.Contains(pair)) SendPair(pair, "OnTriggerEnter");
                }
            }
            foreach ((Collider, Collider) pair in hsOverlaps.Where(p => !hsNow.Contains(p) && lColliders.Contains(p.Item1) && lColliders.Contains(p.Item2)).ToArray())
            {
                SendPair(pair, "OnTriggerExit");
            }
            hsOverlaps = hsNow;
        }

        private static void SendPair((Collider, Collider) _pair, string _sMethod)
        {
            foreach (MonoBehaviour b in _pair.Item1.gameObject.lComponents.OfType<MonoBehaviour>().ToArray()) Call(b, _sMethod, _pair.Item2, true);
            foreach (MonoBehaviour b in _pair.Item2.gameObject.lComponents.OfType<MonoBehaviour>().ToArray()) Call(b, _sMethod, _pair.Item1, true);
        }

        /// <summary>
        /// A destroyed behaviour that was awoken, enabled and active gets OnDisable, but OnDestroy
        /// is never called, unlike in Unity, which calls OnDestroy on each awoken MonoBehaviour it
        /// destroys.
        /// </summary>
        private static void DestroyPending()
        {
            Object[] tObjects = lToDestroy.ToArray();
            lToDestroy.Clear();
            foreach (Object o in tObjects)
            {
                if (o is GameObject go)
                {
                    if (go.bDestroyed) continue;
                    if (go.activeInHierarchy) Deactivated(go);
                    go.transform.SetParentRaw(null);
                    DestroyTree(go);
                }
                else if (o is Component c && !c.bDestroyed)
                {
                    if (c is MonoBehaviour b && b.bAwoken && b.enabled && c.gameObject.activeInHierarchy) Call(b, "OnDisable", null, false);
                    c.bDestroyed = true;
                    c.gameObject.lComponents.Remove(c);
                }
            }
        }

        private static void DestroyTree(GameObject _go)
        {
            foreach (Transform child in _go.transform) DestroyTree(child.gameObject);
            _go.bDestroyed = true;
            foreach (Component c in _go.lComponents) c.bDestroyed = true;
            GameObject.lAll.Remove(_go);
        }
    }
}
