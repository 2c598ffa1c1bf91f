// Stand-in for the Unity engine's audio, animation, lighting, rendering, cursor and navigation
// components: they keep their state, audio prints one line per Play/Stop, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Print("play", clip);
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Print("play", oneShot);
        }

        public void Stop()
        {
            if (isPlaying)
                Print("stop", clip);
            isPlaying = false;
        }

        void Print(string what, AudioClip played)
        {
            Console.WriteLine("audio " + name + ": " + what + " " + (played == null ? "nothing" : played.name));
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>Host-facing: the last trigger set.</summary>
        public string lastTrigger;

        public void SetTrigger(string name) { lastTrigger = name; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
    }

    public class Animation : Behaviour
    {
        /// <summary>
        /// The body is empty, so nothing plays, while Unity's Animation.Play starts the default
        /// clip.
        /// </summary>
        public void Play()
        {
        }
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }

    public class Light : Behaviour
    {
        public LightShadows shadows = LightShadows.Soft;
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
    }

    public class CharacterController : Component
    {
        public bool enabled = true;
    }

    public enum CursorMode
    {
        Auto
    }

    public static class Cursor
    {
        /// <summary>Host-facing: the texture last set, null for the system cursor.</summary>
        public static Texture2D current;

        /// <summary>
        /// The hotspot and cursor mode are ignored, while in Unity the hotspot sets which pixel of
        /// the texture is the click point.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { current = texture; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        /// <summary>
        /// Always returns true and stores nothing, whereas Unity's SetFloat sets the exposed
        /// parameter and returns false when no exposed parameter has that name.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            return true;
        }
    }
}

namespace UnityEngine.AI
{
    /// <summary>
    /// Walks straight over the ground plane to its destination at its speed, each frame, unless stopped;
    /// there is no navigation mesh, so it is on the mesh while it is enabled.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        private Vector3 target;
        private bool hasPath, stopped;

        public Vector3 destination
        {
            get { return hasPath ? target : transform.position; }
            set
            {
                target = value;
                hasPath = true;
            }
        }

        public bool isOnNavMesh { get { return isActiveAndEnabled; } }

        public float remainingDistance
        {
            get
            {
                if (!hasPath)
                    return 0f;
                Vector3 d = target - transform.position;
                d.y = 0;
                return d.magnitude;
            }
        }

        public void Move(Vector3 offset) { transform.position += offset; }
        public void Stop() { stopped = true; }
        public void Resume() { stopped = false; }

        internal void Step()
        {
            if (destroyed || !isActiveAndEnabled || stopped || !hasPath)
                return;
            Vector3 d = target - transform.position;
            d.y = 0;
            float left = d.magnitude, step = speed * Time.deltaTime;
            if (left < 1e-4f)
                return;
            transform.rotation = Quaternion.LookRotation(d);
            transform.position += d.normalized * Mathf.Min(step, left);
        }
    }
}
