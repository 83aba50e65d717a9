// Stand-in for Unity's built-in components the scripts use: Camera, Canvas, Animator (placeholder clips with animation
// events), AudioSource (silent), Rigidbody (gravity and impulses), colliders (distance and box overlap tests), ParticleSystem, Animation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public int cullingMask = -1;
        public Color backgroundColor;
        public static Camera main
        {
            get
            {
                var cams = Engine.components.OfType<Camera>().Where(c => !c.destroyed && c.gameObject.activeInHierarchy).ToList();
                return cams.FirstOrDefault(c => c.gameObject.tag == "MainCamera" || c.gameObject.name == "Main Camera") ?? cams.FirstOrDefault()
                       ?? GameObject.Find("Main Camera").GetComponent<Camera>();
            }
        }
        /// <summary>A plain mapping: one world unit is 100 pixels from the camera's position, centred on the screen.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p) { var c = transform.position; return new Vector3((p.x - c.x) * 100 + Screen.width / 2f, (p.y - c.y) * 100 + Screen.height / 2f, p.z - c.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) { var c = transform.position; return new Vector3((s.x - Screen.width / 2f) / 100 + c.x, (s.y - Screen.height / 2f) / 100 + c.y, s.z + c.z); }
    }

    public class Canvas : Behaviour
    {
        Camera cam;
        public Camera worldCamera { get => cam ? cam : Camera.main; set => cam = value; }
    }

    public enum AnimatorUpdateMode { UnscaledTime = 2 }
    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string n) => state == n;
    }

    /// <summary>
    /// Bools, triggers and a current state: a trigger (or Play) enters that state for its placeholder clip (Engine.RegisterClip,
    /// else half a second), else Run while the Run bool is set, else the default state. A clip's event goes by method name
    /// to the components of this object, as Unity sends animation events.
    /// </summary>
    public class Animator : Behaviour
    {
        public string defaultState = "Idle";
        public float speed = 1;
        public AnimatorUpdateMode updateMode;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly List<string> triggers = new List<string>();
        string clipState; float clipTime; bool eventSent;

        public void SetBool(string n, bool v) => bools[n] = v;
        public bool GetBool(string n) => bools.TryGetValue(n, out var v) && v;
        public void SetTrigger(string n) { triggers.Remove(n); triggers.Add(n); }
        public void ResetTrigger(string n) => triggers.Remove(n);
        public void Play(string state) => Enter(state);
        public string CurrentState => clipState ?? (GetBool("Run") ? "Run" : defaultState);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = CurrentState };

        /// <summary>A clip whose event has not come yet is not cut short by a trigger; triggers wait, in the order they were set.</summary>
        bool EventPending() => clipState != null && !eventSent && Engine.clips.TryGetValue(clipState, out var c) && c.method != null;
        void Enter(string state) { clipState = state; clipTime = 0; eventSent = false; }

        internal override void Tick(float dt)
        {
            if (triggers.Count > 0 && !EventPending()) { Enter(triggers[0]); triggers.RemoveAt(0); }
            if (clipState == null) return;
            dt = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : dt) * speed;
            if (dt <= 0) return;
            clipTime += dt;
            Engine.clips.TryGetValue(clipState, out var clip);
            float length = clip?.length ?? 0.5f;
            if (clip?.method != null && !eventSent && clipTime >= clip.at)
            {
                eventSent = true;
                string s = clipState;
                Engine.SendToObject(gameObject, clip.method, clip.arg);
                if (clipState != s) return;
            }
            if (clipTime >= length) clipState = null;
        }
    }

    public class Animation : Behaviour { public void Play() { } }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip c, float v = 1) { }
    }

    public enum ForceMode { Force = 0, Impulse = 1 }
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic, useGravity = true;
        public float mass = 1;
        public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);
        public void AddForce(Vector3 f, ForceMode mode)
        {
            if (isKinematic) return;
            velocity += mode == ForceMode.Impulse ? f / mass : f * Time.fixedDeltaTime / mass;
        }
        internal override void Tick(float dt)
        {
            if (isKinematic) return;
            if (useGravity) velocity += new Vector3(0, -9.81f, 0) * dt;
            transform.position += velocity * dt;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        internal abstract float Radius { get; }
        internal static bool Overlap(Collider a, Collider b)
        {
            if (b is BoxCollider) (a, b) = (b, a);
            Vector3 d = b.transform.position - a.transform.position;
            if (!(a is BoxCollider box)) return d.magnitude <= a.Radius + b.Radius;
            Vector3 h = box.size / 2, o = b is BoxCollider ob ? ob.size / 2 : new Vector3(b.Radius, b.Radius, b.Radius);
            return Math.Abs(d.x) <= h.x + o.x && Math.Abs(d.y) <= h.y + o.y && Math.Abs(d.z) <= h.z + o.z;
        }
    }
    /// <summary>Overlap is a plain distance test between centres against the sum of the radii; a box (axis-aligned, unrotated)
    /// overlaps what comes within its half size plus the other's radius on every axis.</summary>
    public class SphereCollider : Collider { public float radius = 0.5f; internal override float Radius => radius; }
    public class BoxCollider : Collider { public Vector3 size = Vector3.one; internal override float Radius => Math.Max(size.x, size.y) / 2; }
    public class Collider2D : Component { }

    public class ParticleSystem : Component { public void Simulate(float t, bool withChildren, bool restart) { } }
}
