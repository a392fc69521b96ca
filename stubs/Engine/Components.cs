// Stand-in for the Unity engine's built-in components and yield instructions: Camera, colliders, GUIText, audio, WWW, WaitForSeconds.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float farClipPlane = 1000f;
        public float[] layerCullDistances = new float[32];

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }
    }

    public class Collider : Component
    {
        private static int iNextId;
        internal readonly int iId = ++iNextId;
        public bool enabled = true;
        public bool isTrigger;

        internal virtual Bounds WorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }
    }

    /// <summary>An axis-aligned box around the transform's position, scaled by the transform.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBounds()
        {
            Vector3 vSize = Vector3.Scale(transform.lossyScale, size);
            return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(vSize.x), Math.Abs(vSize.y), Math.Abs(vSize.z)));
        }
    }

    public class GUIText : Behaviour
    {
        public string text;
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Prints each sound it is asked to play.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip _clip, float _fVolume)
        {
            Console.WriteLine("Sound " + _clip.name + " volume " + _fVolume);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float fSeconds;

        public WaitForSeconds(float _fSeconds)
        {
            fSeconds = _fSeconds;
        }
    }

    /// <summary>A GET request through HttpClient; a coroutine yielding it waits until it is done.</summary>
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        private readonly Task<string> task;
        public readonly string url;

        public WWW(string _sUrl)
        {
            url = _sUrl;
            task = client.GetStringAsync(_sUrl);
        }

        public bool isDone { get { return task.IsCompleted; } }
        public string error { get { return task.IsCompleted && !task.IsCompletedSuccessfully ? task.Exception?.GetBaseException().Message ?? "cancelled" : null; } }
        public string text { get { return task.IsCompletedSuccessfully ? task.Result : string.Empty; } }
    }
}
