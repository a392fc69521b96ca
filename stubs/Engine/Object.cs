// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    public class Object
    {
        private string sName;
        internal bool bDestroyed;

        public virtual string name { get { return sName; } set { sName = value; } }

        /// <summary>Not null and not destroyed.</summary>
        public static implicit operator bool(Object _o)
        {
            return !ReferenceEquals(_o, null) && !_o.bDestroyed;
        }

        /// <summary>Deep copy of the object's hierarchy; references inside the copy point at the copy.</summary>
        public static T Instantiate<T>(T _original) where T : Object
        {
            return Cloner.Clone(_original);
        }

        public static void Destroy(Object _o)
        {
            if (_o) PlayerLoop.lToDestroy.Add(_o);
        }

        /// <summary>
        /// Empty body, so it does nothing here, while Unity keeps the object alive across scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object _o)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        /// <summary>The components of that type on active objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.lAll.Where(go => go.activeInHierarchy).SelectMany(go => go.lComponents.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> lAll = new List<GameObject>();
        internal readonly List<Component> lComponents = new List<Component>();
        internal bool bActiveSelf = true;
        public string tag = "Untagged";

        public GameObject(string _sName)
        {
            name = _sName;
            Transform trsf = new Transform();
            trsf.goOwner = this;
            lComponents.Add(trsf);
            lAll.Add(this);
        }

        public Transform transform { get { return (Transform)lComponents[0]; } }
        public bool activeSelf { get { return bActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return bActiveSelf && !bDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool _b)
        {
            if (_b == bActiveSelf) return;
            bool bWasActive = activeInHierarchy;
            bActiveSelf = _b;
            PlayerLoop.ActiveChanged(this, bWasActive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type _type)
        {
            Component c = (Component)Activator.CreateInstance(_type, true);
            c.goOwner = this;
            lComponents.Add(c);
            if (activeInHierarchy) PlayerLoop.Awaken(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            return lComponents.Where(c => !c.bDestroyed).OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            List<T> l = new List<T>(lComponents.Where(c => !c.bDestroyed).OfType<T>());
            foreach (Transform child in transform) l.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return l.ToArray();
        }

        /// <summary>Calls the method of that name, of any visibility, taking no parameter or the value, on every MonoBehaviour.</summary>
        public void SendMessage(string _sMethod, object _value = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver)
        {
            bool bReceived = false;
            foreach (MonoBehaviour b in lComponents.OfType<MonoBehaviour>().ToArray())
            {
                bReceived |= PlayerLoop.Call(b, _sMethod, _value, true);
            }
            if (!bReceived && _options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + _sMethod + " has no receiver on " + name);
            }
        }

        /// <summary>The active object of that name.</summary>
        public static GameObject Find(string _sName)
        {
            // Matches the whole name only; Unity's Find also accepts a slash-separated path
            // through the hierarchy.
            return lAll.FirstOrDefault(go => go.name == _sName && go.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string _sTag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return lAll.FirstOrDefault(go => go.tag == _sTag && go.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject goOwner;

        public GameObject gameObject { get { return goOwner; } }
        public Transform transform { get { return goOwner.transform; } }
        public override string name { get { return goOwner.name; } set { goOwner.name = value; } }

        public T GetComponent<T>() where T : class
        {
            return goOwner.GetComponent<T>();
        }

        public void SendMessage(string _sMethod, object _value = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver)
        {
            goOwner.SendMessage(_sMethod, _value, _options);
        }

        internal Component CopyRaw()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        private bool bEnabled = true;

        public bool enabled
        {
            get { return bEnabled; }
            set
            {
                if (value == bEnabled) return;
                bEnabled = value;
                if (this is MonoBehaviour b && gameObject.activeInHierarchy && b.bAwoken)
                {
                    PlayerLoop.Call(b, value ? "OnEnable" : "OnDisable", null, false);
                }
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float fWaitUntil;
        internal WWW wwwWait;
        internal Coroutine coWait;
        internal bool bDone;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool bAwoken;
        internal bool bStarted;

        public Coroutine StartCoroutine(IEnumerator _routine)
        {
            Coroutine co = new Coroutine { owner = this };
            co.stack.Push(_routine);
            PlayerLoop.lCoroutines.Add(co);
            PlayerLoop.StepCoroutine(co);
            return co;
        }

        public Coroutine StartCoroutine(string _sMethod)
        {
            MethodInfo m = PlayerLoop.FindMethods(GetType(), _sMethod).First(mi => mi.GetParameters().Length == 0);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in PlayerLoop.lCoroutines.Where(c => c.owner == this)) co.bDone = true;
        }

        public void Invoke(string _sMethod, float _fSeconds)
        {
            PlayerLoop.lInvokes.Add(new PlayerLoop.Invocation { owner = this, sMethod = _sMethod, fTime = Time.time + _fSeconds });
        }
    }

    /// <summary>Copies a GameObject hierarchy with its components, as Instantiate does.</summary>
    internal static class Cloner
    {
        public static T Clone<T>(T _original) where T : Object
        {
            GameObject goSrc = _original as GameObject ?? ((Component)(object)_original).gameObject;
            Dictionary<Object, Object> dMap = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject goCopy = CopyTree(goSrc, null, dMap);
            goCopy.name = goSrc.name + "(Clone)";
            foreach (Object o in dMap.Values.ToArray())
            {
                if (o is Component c && !(c is Transform)) FixFields(c, dMap);
            }
            PlayerLoop.Activated(goCopy);
            return (T)dMap[_original];
        }

        private static GameObject CopyTree(GameObject _goSrc, Transform _trsfParent, Dictionary<Object, Object> _dMap)
        {
            GameObject goCopy = new GameObject(_goSrc.name) { tag = _goSrc.tag, bActiveSelf = _goSrc.bActiveSelf };
            _dMap[_goSrc] = goCopy;
            Transform trsf = goCopy.transform;
            trsf.localPosition = _goSrc.transform.localPosition;
            trsf.localRotation = _goSrc.transform.localRotation;
            trsf.localScale = _goSrc.transform.localScale;
            trsf.SetParentRaw(_trsfParent);
            _dMap[_goSrc.transform] = trsf;
            foreach (Component c in _goSrc.lComponents.Skip(1).Where(c => !c.bDestroyed))
            {
                Component cCopy = c.CopyRaw();
                cCopy.goOwner = goCopy;
                if (cCopy is MonoBehaviour b) { b.bAwoken = false; b.bStarted = false; }
                goCopy.lComponents.Add(cCopy);
                _dMap[c] = cCopy;
            }
            foreach (Transform child in _goSrc.transform) CopyTree(child.gameObject, trsf, _dMap);
            return goCopy;
        }

        private static void FixFields(Component _c, Dictionary<Object, Object> _dMap)
        {
            for (Type t = _c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(_c);
                    if (v is Delegate) f.SetValue(_c, null);
                    else if (v is Object o && _dMap.TryGetValue(o, out Object oCopy)) f.SetValue(_c, oCopy);
                    else if (v is Array a)
                    {
                        Array aCopy = (Array)a.Clone();
                        for (int i = 0; i < aCopy.Length; i++) aCopy.SetValue(Map(aCopy.GetValue(i), _dMap), i);
                        f.SetValue(_c, aCopy);
                    }
                    else if (v is IList l && v.GetType().IsGenericType)
                    {
                        IList lCopy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object item in l) lCopy.Add(Map(item, _dMap));
                        f.SetValue(_c, lCopy);
                    }
                }
            }
        }

        private static object Map(object _v, Dictionary<Object, Object> _dMap)
        {
            return _v is Object o && _dMap.TryGetValue(o, out Object oCopy) ? oCopy : _v;
        }
    }
}
