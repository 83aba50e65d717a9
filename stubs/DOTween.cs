// Stand-in for DOTween (Demigiant, namespace DG.Tweening) with its Unity and UI shortcut extensions:
// only the members the game's scripts call. Tweens and sequences really run, on scaled time
// (Time.deltaTime, so Time.timeScale 0 freezes them), driven by one hidden runner object "[DOTween]".
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;

// Only here so that `using DG.Tweening.Core.Enums;` compiles: a namespace needs a type to exist in the built library.
namespace DG.Tweening.Core.Enums
{
    static class Namespace { }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // The hidden object that advances every tween once a frame.
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        void Update() { DOTween.Step(Time.deltaTime); }
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only seven curves here, and their numbers differ from those of the real DOTween Ease. The
    /// library's enum starts with Unset and holds many more curves, so an ease that is stored or
    /// cast as an int would pick a different curve.
    /// </summary>
    public enum Ease { Linear, OutQuad, InCubic, OutCubic, OutBack, InOutBack, OutElastic }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast }

    public abstract class Tween
    {
        internal object id;
        internal UnityEngine.Object target;   // the component animated; null for DOTween.To and sequences
        internal bool hasTarget;
        internal float duration;              // one loop
        internal int loops = 1;               // -1 = infinite
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease;
        internal bool relative;
        internal TweenCallback onComplete, onUpdate, onKill;
        internal bool active = true, started, nested;
        internal float elapsed;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        protected abstract void Startup();
        protected abstract void ApplyAt(float pos, int loop);

        // Moves the tween to `total` seconds after its start; true once the last loop has ended.
        internal bool Seek(float total)
        {
            if (!started) { started = true; Startup(); }
            int loop; float pos; bool done = false;
            if (duration <= 0) { done = true; loop = Math.Max(loops, 1) - 1; pos = 0; }
            else if (loops >= 0 && total >= duration * loops) { done = true; loop = loops - 1; pos = duration; }
            else { loop = (int)(total / duration); pos = Math.Min(total - loop * duration, duration); }
            ApplyAt(pos, loop);
            DOTween.Fire(onUpdate);
            return done;
        }

        // Ends the tween: no more updates, OnKill fires.
        internal void Die()
        {
            if (!active) return;
            active = false;
            OnDie();
            DOTween.Fire(onKill);
        }

        internal virtual void OnDie() { }
    }

    public class Tweener : Tween
    {
        internal Action startup;        // reads the start value, works out the end value
        internal Action<float> apply;   // sets the value for an eased fraction (may leave 0..1)

        internal Tweener() { ease = DOTween.defaultEaseType; }

        protected override void Startup() { startup(); }

        protected override void ApplyAt(float pos, int loop)
        {
            float f = duration > 0 ? pos / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1f - f;
            apply(DOTween.Evaluate(ease, f));
        }
    }

    public class Sequence : Tween
    {
        internal sealed class Item { public float at; public Tween tween; public TweenCallback callback; public bool done; }
        internal readonly List<Item> items = new List<Item>();
        int lastLoop = -1;

        internal Sequence() { ease = Ease.Linear; }

        internal bool CanAdd(Tween t)
        {
            if (started) { Debug.LogWarning("DOTween: a Sequence can't be changed once it has started"); return false; }
            if (t != null && (!t.active || t.nested)) { Debug.LogWarning("DOTween: the tween is killed or already in a Sequence"); return false; }
            return true;
        }

        internal void Add(float at, Tween t, TweenCallback cb)
        {
            if (t != null)
            {
                t.nested = true;
                DOTween.tweens.Remove(t);
                if (t.loops < 0) t.loops = 1;   // infinite loops are not allowed inside a Sequence
                duration = Math.Max(duration, at + t.FullDuration);
            }
            else duration = Math.Max(duration, at);
            items.Add(new Item { at = at, tween = t, callback = cb });
        }

        protected override void Startup()
        {
            var sorted = items.OrderBy(i => i.at).ToList();   // stable: same time keeps the order of adding
            items.Clear();
            items.AddRange(sorted);
        }

        // Sequences loop by restarting (Yoyo is not needed by the game).
        protected override void ApplyAt(float pos, int loop)
        {
            if (loop != lastLoop)
            {
                if (lastLoop >= 0) Run(duration);
                lastLoop = loop;
                foreach (var it in items) it.done = false;
            }
            Run(duration > 0 ? DOTween.Evaluate(ease, pos / duration) * duration : 0f);
        }

        // Fires the callbacks and moves the nested tweens up to sequence time `now`.
        void Run(float now)
        {
            foreach (var it in items)
            {
                if (!active) return;   // a callback killed the sequence
                if (it.done || now < it.at) continue;
                if (it.callback != null)
                {
                    it.done = true;
                    if (!DOTween.muteCallbacks) DOTween.Fire(it.callback);
                    continue;
                }
                var t = it.tween;
                if (!t.active || (t.hasTarget && t.target == null)) { t.active = false; it.done = true; continue; }
                bool end;
                try { end = t.Seek(Math.Min(now - it.at, t.FullDuration)); }
                catch (Exception e) { Debug.LogError("DOTween: " + e); t.active = false; it.done = true; continue; }
                if (end) { it.done = true; DOTween.Fire(t.onComplete); }
            }
        }

        internal override void OnDie()
        {
            foreach (var it in items) if (it.tween != null) it.tween.active = false;
        }
    }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        internal static readonly List<Tween> tweens = new List<Tween>();   // top-level tweens, in creation order
        internal static bool muteCallbacks;
        static DOTweenRunner runner;
        static readonly System.Random rng = new System.Random();

        public static Sequence Sequence() { var s = new Sequence(); Register(s); return s; }

        // Counts an int from its current value to `endValue`, passing through every value in between.
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Make<int>(null, () => getter(), x => setter(x), (s, r) => r ? s + endValue : endValue, duration,
                (a, b, e) => (int)Math.Round(a + (b - a) * (double)e));
        }

        // Kills every tween whose id (or target) is `targetOrId`; returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.nested) continue;
                if (Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId)) { t.Kill(complete); n++; }
            }
            return n;
        }

        internal static void Register(Tween t)
        {
            if (runner == null)
            {
                // First use, or the runner was destroyed (the engine's Reset): the old tweens belong to a gone world.
                if ((object)runner != null) tweens.Clear();
                var go = new GameObject("[DOTween]");
                runner = go.AddComponent<DOTweenRunner>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            tweens.Add(t);
        }

        internal static Tweener Make<T>(UnityEngine.Object target, Func<T> get, Action<T> set, Func<T, bool, T> end,
            float duration, Func<T, T, float, T> lerp)
        {
            var tw = new Tweener { duration = duration, target = target, hasTarget = (object)target != null };
            T from = default(T), to = default(T);
            tw.startup = () => { from = get(); to = end(from, tw.relative); };
            tw.apply = e => set(lerp(from, to, e));
            Register(tw);
            return tw;
        }

        // Advances all top-level tweens; tweens made during this step start on the next one.
        internal static void Step(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.nested) continue;
                if (t.hasTarget && t.target == null) { t.active = false; t.OnDie(); continue; }   // target destroyed: silently
                bool done;
                try
                {
                    t.elapsed += dt;
                    if (t.loops < 0 && t.duration > 0) t.elapsed %= 2 * t.duration;   // keeps precision, and the Yoyo parity
                    done = t.Seek(t.elapsed);
                }
                catch (Exception e) { Debug.LogError("DOTween: " + e); t.active = false; t.OnDie(); continue; }
                if (done && t.active) { Fire(t.onComplete); t.Die(); }
            }
            tweens.RemoveAll(t => !t.active || t.nested);
        }

        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogError("DOTween callback: " + e); }
        }

        internal static float Random(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }

        // DOTween's ease curves over a normalised time 0..1 (overshoot 1.70158, elastic period 0.3).
        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1; return t * t * t + 1;
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InOutBack:
                {
                    const float s2 = s * 1.525f;
                    t *= 2;
                    if (t < 1) return 0.5f * (t * t * ((s2 + 1) * t - s2));
                    t -= 2;
                    return 0.5f * (t * t * ((s2 + 1) * t + s2) + 2);
                }
                case Ease.OutElastic:
                {
                    if (t <= 0) return 0;
                    if (t >= 1) return 1;
                    const float p = 0.3f;
                    float s0 = p / (2 * MathF.PI) * MathF.Asin(1 / s);
                    return s * MathF.Pow(2, -10 * t) * MathF.Sin((t - s0) * 2 * MathF.PI / p) + 1;
                }
                default: return -t * (t - 2);   // OutQuad
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && !t.started) t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && !t.started) { t.SetLoops(loops); t.loopType = loopType; }
            return t;
        }

        // The end value becomes an offset from the start value.
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            if (t != null && !t.started) t.relative = isRelative;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween { if (t != null) t.id = id; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { return s.Insert(s.duration, t); }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (t != null && s.CanAdd(t)) s.Add(atPosition, t, null);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { return s.InsertCallback(s.duration, callback); }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (callback != null && s.CanAdd(null)) s.Add(atPosition, null, callback);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s.CanAdd(null)) s.duration += interval;
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            if (!s.CanAdd(null)) return s;
            foreach (var it in s.items) it.at += interval;
            s.duration += interval;
            return s;
        }
    }

    public static class TweenExtensions
    {
        // Stops the tween. OnComplete fires only with complete=true (after jumping to the end); OnKill always.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (t.nested) { Debug.LogWarning("DOTween: a tween inside a Sequence can't be killed on its own"); return; }
            if (complete && t.loops >= 0)
            {
                DOTween.muteCallbacks = true;
                try { t.Seek(t.FullDuration); }
                catch (Exception e) { Debug.LogError("DOTween: " + e); }
                finally { DOTween.muteCallbacks = false; }
                DOTween.Fire(t.onComplete);
            }
            t.Die();
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Snap(Vector3 v, bool snap)
        {
            return snap ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
        }

        static Tweener V3(Component c, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snap = false)
        {
            return DOTween.Make(c, get, set, (s, r) => r ? s + end : end, duration, (a, b, e) => Snap(a + (b - a) * e, snap));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make<float>(target, () => target.localPosition.x,
                x => { var p = target.localPosition; target.localPosition = new Vector3(x, p.y, p.z); },
                (s, r) => r ? s + endValue : endValue, duration,
                (a, b, e) => snapping ? MathF.Round(a + (b - a) * e) : a + (b - a) * e);
        }

        // Euler angles from the current ones; Fast takes the short way round on each axis unless relative.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Func<float, float> wrap = d => { d %= 360; return d > 180 ? d - 360 : d < -180 ? d + 360 : d; };
            return DOTween.Make(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v),
                (s, r) => r ? s + endValue : s + new Vector3(wrap(endValue.x - s.x), wrap(endValue.y - s.y), wrap(endValue.z - s.z)),
                duration, (a, b, e) => a + (b - a) * e);
        }

        // Shakes localPosition in x/y through vibrato points a second, fading out, and ends where it began.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            int count = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[count + 1];
            Vector3 origin = Vector3.zero;
            var tw = new Tweener { duration = duration, target = target, hasTarget = true, ease = Ease.Linear };
            tw.startup = () =>
            {
                origin = target.localPosition;
                float angle = DOTween.Random(0, 360);
                for (int i = 1; i < count; i++)
                {
                    float len = fadeOut ? strength * (count - i) / count : strength;
                    angle = angle - 180 + DOTween.Random(-randomness, randomness);
                    float rad = angle * MathF.PI / 180;
                    points[i] = new Vector3(len * MathF.Cos(rad), len * MathF.Sin(rad), 0);
                }
            };
            tw.apply = e =>
            {
                float x = Math.Clamp(e, 0, 1) * count;
                int i = Math.Min((int)x, count - 1);
                var p = points[i] + (points[i + 1] - points[i]) * (x - i);
                target.localPosition = Snap(origin + p, snapping);
            };
            DOTween.Register(tw);
            return tw;
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v,
                (s, r) => r ? s + endValue : endValue, duration, (a, b, e) =>
                {
                    var v = a + (b - a) * e;
                    return snapping ? new Vector2(MathF.Round(v.x), MathF.Round(v.y)) : v;
                });
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return DOTween.Make(target, () => target.color, c => target.color = c,
                (s, r) => r ? new Color(s.r + endValue.r, s.g + endValue.g, s.b + endValue.b, s.a + endValue.a) : endValue,
                duration, (a, b, e) => new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e));
        }
    }
}
