// Stand-in for DOTween (DG.Tweening): tweens, sequences and transform shortcuts, interpolated over Time.deltaTime by a hidden driver.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    /// <summary>
    /// Only seven of DOTween's easings are here; code naming any other Ease value will not build
    /// against this stub.
    /// </summary>
    public enum Ease { Linear, InSine, InOutSine, InQuad, OutQuad, OutBounce, OutElastic }
    /// <summary>
    /// LoopType.Incremental, which DOTween has, is absent here.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// DOTween's Late and Manual update types are absent, so only the normal and fixed frame loops
    /// drive tweens.
    /// </summary>
    public enum UpdateType { Normal, Fixed }

    public abstract class Tween
    {
        public object id;
        internal object target;
        internal float duration, elapsed;
        internal int loops = 1, curLoop;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal UpdateType updateType;
        internal bool active = true, started, completed, nested, relative;
        internal TweenCallback onComplete;

        // Frame steps of 1/60 s add up to just under round times; positions this close to an end count as reached.
        internal const float Eps = 1e-4f;
        internal float Full => loops < 0 ? float.PositiveInfinity : duration * loops;


        internal void Loops(int n, LoopType type) { loops = n == 0 ? 1 : n; loopType = type; }

        internal virtual void Startup() { }
        internal void Rewind() { started = completed = false; curLoop = 0; }
        internal abstract void Evaluate(float p);
        internal virtual bool TargetGone() => target is UnityEngine.Object o && o == null;

        // Sets the tween to a time within its whole span (all loops) and fires its completion when the end is reached.
        internal void Goto(float pos)
        {
            if (!started) { started = true; Startup(); }
            if (pos > Full - Eps) pos = Full;
            int loop; float local;
            if (duration <= 0) { loop = Math.Max(loops, 1) - 1; local = 0; }
            else
            {
                loop = (int)(pos / duration); local = pos - loop * duration;
                if (loops >= 0 && loop >= loops) { loop = loops - 1; local = duration; }
            }
            while (curLoop < loop) { Apply(curLoop, duration); curLoop++; NewLoop(); if (!active) return; }
            curLoop = loop;
            Apply(loop, local);
            if (active && !completed && loops >= 0 && pos >= Full)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }

        void Apply(int loop, float local)
        {
            bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
            Evaluate(back ? duration - local : local);
        }

        internal virtual void NewLoop() { }

        internal static float EaseValue(Ease e, float t)
        {
            switch (e)
            {
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
                case Ease.OutBounce:
                    const float n = 7.5625f, d = 2.75f;
                    if (t < 1f / d) return n * t * t;
                    if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
                    if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
                    t -= 2.625f / d; return n * t * t + 0.984375f;
                default: return t;
            }
        }

        // Called once a frame by the driver for tweens that are not inside a sequence.
        internal void Step(float dt)
        {
            if (completed) return;
            if (TargetGone()) { active = false; return; }
            elapsed += dt;
            if (loops >= 0 && elapsed > Full) elapsed = Full;
            try { Goto(elapsed); }
            catch (Exception e) { Debug.LogWarning("DOTween: tween killed after an error: " + e); active = false; return; }
            if (completed) active = false;
        }
    }

    // The settings are instance methods so that calls reach them without "using DG.Tweening", as some game files write them.
    public abstract class Tweener : Tween
    {
        /// <summary>
        /// Unlike DOTween's generic settings, these return Tweener rather than the caller's own
        /// type, so a chain ending in one of them cannot be stored as a TweenerCore.
        /// </summary>
        public Tweener SetEase(Ease e) { ease = e; return this; }
        public Tweener SetLoops(int n, LoopType type = LoopType.Restart) { Loops(n, type); return this; }
        public Tweener SetUpdate(UpdateType type) { updateType = type; return this; }
        public Tweener SetRelative() { relative = true; return this; }
        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }
    }

    public sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly T endValue;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> sub;
        T start, change;

        internal TweenerCore(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> sub, object target)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration;
            this.lerp = lerp; this.sub = sub; this.target = target;
            DOTween.Add(this);
        }

        internal override void Startup() { start = getter(); change = relative ? endValue : sub(endValue, start); }

        internal override void Evaluate(float p)
        {
            if (TargetGone()) return;
            setter(lerp(start, change, EaseValue(ease, duration > 0 ? p / duration : 1f)));
        }
    }

    public sealed class Sequence : Tween
    {
        class Item { public float at; public Tween tween; public TweenCallback cb; }
        readonly List<Item> items = new List<Item>();
        float lastAppendAt, lastP = -1f;

        internal Sequence() { DOTween.Add(this); }

        void Add(Item it)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].at > it.at) i--;
            items.Insert(i, it);
        }

        Sequence Put(float at, Tween t)
        {
            t.nested = true;
            if (t.loops < 0) t.loops = 1;
            Add(new Item { at = at, tween = t });
            duration = Math.Max(duration, at + t.Full);
            return this;
        }

        public Sequence Append(Tween t) { lastAppendAt = duration; return Put(duration, t); }
        public Sequence Join(Tween t) => Put(lastAppendAt, t);
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) { Add(new Item { at = duration, cb = callback }); return this; }
        public Sequence SetLoops(int n, LoopType type = LoopType.Restart) { Loops(n, type); return this; }
        public Sequence SetId(object v) { id = v; return this; }
        public Sequence SetUpdate(UpdateType type) { updateType = type; return this; }
        public Sequence OnComplete(TweenCallback action) { onComplete = action; return this; }

        internal override void NewLoop()
        {
            if (loopType == LoopType.Yoyo) return;
            for (int i = items.Count - 1; i >= 0; i--)
                if (items[i].tween != null && items[i].tween.started) { items[i].tween.Goto(0); items[i].tween.Rewind(); }
            lastP = -1f;
        }

        internal override void Evaluate(float p)
        {
            bool forward = p >= lastP;
            for (int k = 0; k < items.Count && active; k++)
            {
                var it = items[forward ? k : items.Count - 1 - k];
                if (it.cb != null)
                {
                    if (forward ? (it.at > lastP && it.at <= p + Eps) : (it.at >= p - Eps && it.at < lastP)) it.cb();
                }
                else if (it.at <= p + Eps || it.tween.started)
                {
                    it.tween.Goto(Mathf.Clamp(p - it.at, 0f, it.tween.Full));
                }
            }
            lastP = p;
        }
    }

    // as in DOTween, the control methods are extensions that take a null tween without complaint
    public static class TweenExtensions
    {
        public static bool IsPlaying(this Tween t) => t != null && t.active && !t.completed;

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete && t.loops >= 0 && !t.completed) t.Goto(t.Full);
            t.active = false;
        }

        /// <summary>
        /// Returns the tween and does nothing else; in DOTween, Play resumes a paused tween, and
        /// nothing in this stub can pause one.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween => t;
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenDriver driver;

        internal static void Add(Tween t)
        {
            if (driver == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenDriver>();
            }
            tweens.Add(t);
        }

        internal static void Update(UpdateType type, float dt)
        {
            foreach (var t in tweens.ToArray())
                if (t.active && !t.nested && t.updateType == type) t.Step(dt);
            tweens.RemoveAll(t => !t.active || t.nested);
        }

        public static Sequence Sequence() => new Sequence();

        public static TweenerCore<float> To(Func<float> getter, Action<float> setter, float endValue, float duration) => To(getter, setter, endValue, duration, null);

        public static TweenerCore<int> To(Func<int> getter, Action<int> setter, int endValue, float duration)
            => new TweenerCore<int>(getter, setter, endValue, duration, (s, c, e) => (int)Math.Round(s + c * e), (a, b) => a - b, null);

        internal static TweenerCore<float> To(Func<float> getter, Action<float> setter, float endValue, float duration, object target)
            => new TweenerCore<float>(getter, setter, endValue, duration, (s, c, e) => s + c * e, (a, b) => a - b, target);

        internal static TweenerCore<Vector3> To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, object target, Func<Vector3, Vector3, Vector3> sub = null)
            => new TweenerCore<Vector3>(getter, setter, endValue, duration, (s, c, e) => s + c * e, sub ?? ((a, b) => a - b), target);

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && !t.nested && (Equals(t.id, targetOrId) || Equals(t.target, targetOrId))) { t.Kill(complete); n++; }
            return n;
        }
    }

    public class DOTweenDriver : MonoBehaviour
    {
        void FixedUpdate() { DOTween.Update(UpdateType.Fixed, Time.deltaTime); }
        void Update() { DOTween.Update(UpdateType.Normal, Time.deltaTime); }
    }

    public static class ShortcutExtensions
    {
        static TweenerCore<float> Axis(Transform tr, int axis, float end, float d) => DOTween.To(() =>
        {
            var p = tr.localPosition; return axis == 0 ? p.x : axis == 1 ? p.y : p.z;
        }, x =>
        {
            var p = tr.localPosition;
            if (axis == 0) p.x = x; else if (axis == 1) p.y = x; else p.z = x;
            tr.localPosition = p;
        }, end, d, tr);

        /// <summary>
        /// The snapping flag is ignored here and in DOMove and DOLocalMove; DOTween rounds the
        /// moved values to whole numbers when it is true.
        /// </summary>
        public static TweenerCore<float> DOLocalMoveX(this Transform tr, float endValue, float duration, bool snapping = false) => Axis(tr, 0, endValue, duration);
        public static TweenerCore<float> DOLocalMoveY(this Transform tr, float endValue, float duration, bool snapping = false) => Axis(tr, 1, endValue, duration);
        public static TweenerCore<float> DOLocalMoveZ(this Transform tr, float endValue, float duration, bool snapping = false) => Axis(tr, 2, endValue, duration);

        public static TweenerCore<Vector3> DOMove(this Transform tr, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.To(() => tr.position, v => tr.position = v, endValue, duration, tr);
        public static TweenerCore<Vector3> DOLocalMove(this Transform tr, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.To(() => tr.localPosition, v => tr.localPosition = v, endValue, duration, tr);
        public static TweenerCore<Vector3> DOScale(this Transform tr, Vector3 endValue, float duration)
            => DOTween.To(() => tr.localScale, v => tr.localScale = v, endValue, duration, tr);
        public static TweenerCore<Vector3> DOScale(this Transform tr, float endValue, float duration) => tr.DOScale(Vector3.one * endValue, duration);

        // Each axis turns the short way round, as RotateMode.Fast does.
        public static TweenerCore<Vector3> DOLocalRotate(this Transform tr, Vector3 endValue, float duration)
            => DOTween.To(() => tr.localEulerAngles, v => tr.localEulerAngles = v, endValue, duration, tr,
                (e, s) => new Vector3(Mathf.DeltaAngle(s.x, e.x), Mathf.DeltaAngle(s.y, e.y), Mathf.DeltaAngle(s.z, e.z)));

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
