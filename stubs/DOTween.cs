// Stand-in for DOTween (Demigiant): Transform tweens, advanced every frame by a kept-alive runner behaviour.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public abstract class Tween
	{
		internal object target;
		internal float duration, delay, elapsedDelay, position;
		internal int loops = 1, completedLoops;
		internal LoopType loopType = LoopType.Restart;
		internal Ease ease = Ease.OutQuad;
		internal bool relative, started, playing = true, killed;
		internal TweenCallback onStart, onUpdate, onStepComplete, onComplete;
		private Action begin;            // reads the start values
		private Action<float> apply;     // sets the value for an eased progress

		internal void Setup(object target, float duration, Action begin, Action<float> apply)
		{
			this.target = target;
			this.duration = duration;
			this.begin = begin;
			this.apply = apply;
		}

		internal bool TargetGone { get { return target is UnityEngine.Object o && o == null; } }

		internal void Startup()
		{
			if (started) return;
			started = true;
			begin();
		}

		// f = time fraction of the current loop; Yoyo plays odd loops backwards.
		internal void Apply(float f, int loopIndex)
		{
			if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) f = 1f - f;
			apply(DOTween.Evaluate(ease, f));
		}
	}

	public abstract class Tweener : Tween { }

	internal sealed class ShortcutTweener : Tweener { }

	// The runner: one DontDestroyOnLoad object made on first use.
	internal class DOTweenComponent : MonoBehaviour
	{
		void Update() { DOTween.Step(Time.deltaTime); }
	}

	public class DOTween
	{
		private static readonly List<Tween> tweens = new List<Tween>();
		private static DOTweenComponent runner;

		internal static T Add<T>(T t) where T : Tween
		{
			if (runner == null)
			{
				var go = new GameObject("[DOTween]");
				runner = go.AddComponent<DOTweenComponent>();
				UnityEngine.Object.DontDestroyOnLoad(go);
			}
			tweens.Add(t);
			return t;
		}

		/// <summary>
		/// Only tweens whose target is this object count, and paused ones do not, unlike DOTween,
		/// which also matches ids and by default counts paused tweens.
		/// </summary>
		public static bool IsTweening(object targetOrId)
		{
			foreach (Tween t in tweens)
				if (!t.killed && t.playing && ReferenceEquals(t.target, targetOrId) && !t.TargetGone) return true;
			return false;
		}

		public static int TogglePause(object targetOrId) { return Each(targetOrId, t => { t.playing = !t.playing; return true; }); }
		internal static int Pause(object target) { return Each(target, t => { if (!t.playing) return false; t.playing = false; return true; }); }
		internal static int Play(object target) { return Each(target, t => { if (t.playing) return false; t.playing = true; return true; }); }
		internal static int Kill(object target, bool complete)
		{
			return Each(target, t => { if (complete) Complete(t); t.killed = true; return true; });
		}

		private static int Each(object target, Func<Tween, bool> act)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
				if (!t.killed && ReferenceEquals(t.target, target) && act(t)) n++;
			return n;
		}

		// As DOTween: an infinitely looping tween has no end, so completing it does nothing.
		private static void Complete(Tween t)
		{
			if (t.loops == -1 || t.TargetGone) return;
			try
			{
				t.Startup();
				t.completedLoops = t.loops;
				t.Apply(1f, t.loops - 1);
			}
			catch (Exception e) { Host.PrintException(e); }
			t.killed = true;
			Call(t.onUpdate);
			Call(t.onComplete);
		}

		internal static void Step(float dt)
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (t.killed) continue;
				if (t.TargetGone) { t.killed = true; continue; }
				if (!t.playing) continue;
				try { Advance(t, dt); }
				catch (Exception e) { Host.PrintException(e); t.killed = true; }
			}
			tweens.RemoveAll(t => t.killed);
		}

		private static void Advance(Tween t, float dt)
		{
			if (t.elapsedDelay < t.delay)
			{
				t.elapsedDelay += dt;
				if (t.elapsedDelay < t.delay) return;
				dt = t.elapsedDelay - t.delay;
			}
			if (!t.started)
			{
				t.Startup();
				Call(t.onStart);
				if (t.killed) return;
			}
			t.position += dt;
			int steps = 0;
			if (t.duration > 0f)
				while (t.position >= t.duration && (t.loops < 0 || t.completedLoops + steps < t.loops)) { t.position -= t.duration; steps++; }
			if (t.duration <= 0f || (t.loops >= 0 && t.completedLoops + steps >= t.loops))
			{
				t.completedLoops = Math.Max(1, t.loops);
				t.Apply(1f, t.completedLoops - 1);
				t.killed = true;
				Call(t.onUpdate);
				Call(t.onStepComplete);
				Call(t.onComplete);
				return;
			}
			t.completedLoops += steps;
			t.Apply(t.position / t.duration, t.completedLoops);
			Call(t.onUpdate);
			for (int i = 0; i < steps && !t.killed; i++) Call(t.onStepComplete);
		}

		private static void Call(TweenCallback cb)
		{
			if (cb == null) return;
			try { cb(); } catch (Exception e) { Host.PrintException(e); }
		}

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InQuad: return t * t;
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
				case Ease.OutBack:
					const float s = 1.70158f;
					t -= 1f;
					return t * t * ((s + 1f) * t + s) + 1f;
				default: return -t * (t - 2f);   // OutQuad, DOTween's default
			}
		}
	}

	public enum Ease
	{
		Linear = 1,
		InQuad = 5,
		OutQuad = 6,   // the default ease
		InOutQuad = 7,
		OutBack = 27,
	}

	public enum LoopType
	{
		Restart = 0,
		Yoyo = 1,
	}

	public enum RotateMode
	{
		Fast = 0,
		FastBeyond360 = 1,
		LocalAxisAdd = 3,
	}

	public enum PathType
	{
		CatmullRom = 1,
	}

	public enum PathMode
	{
		Full3D = 1,
	}

	public static class ShortcutExtensions
	{
		// A Vector3 tween: get/set the value, endFor(start, relative) gives the end value.
		private static Tweener Vec(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, bool, Vector3> endFor)
		{
			var t = new ShortcutTweener();
			Vector3 from = default(Vector3), to = default(Vector3);
			t.Setup(target, duration, () => { from = get(); to = endFor(from, t.relative); }, p => set(from + (to - from) * p));
			return DOTween.Add(t);
		}

		private static Vector3 End(Vector3 from, bool relative, Vector3 end) { return relative ? from + end : end; }

		/// <summary>
		/// snapping is ignored here and in the other move shortcuts, while in DOTween true rounds
		/// the tweened values to whole numbers.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Vec(target, duration, () => target.position, v => target.position = v, (f, r) => End(f, r, endValue));
		}
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Vec(target, duration, () => target.localPosition, v => target.localPosition = v, (f, r) => End(f, r, endValue));
		}
		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Vec(target, duration, () => target.localPosition,
				v => { Vector3 p = target.localPosition; p.x = v.x; target.localPosition = p; },
				(f, r) => new Vector3(r ? f.x + endValue : endValue, f.y, f.z));
		}
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Vec(target, duration, () => target.localPosition,
				v => { Vector3 p = target.localPosition; p.y = v.y; target.localPosition = p; },
				(f, r) => new Vector3(f.x, r ? f.y + endValue : endValue, f.z));
		}
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Vec(target, duration, () => target.localScale, v => target.localScale = v, (f, r) => End(f, r, endValue));
		}
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
		}
		public static Tweener DOScaleZ(this Transform target, float endValue, float duration)
		{
			return Vec(target, duration, () => target.localScale,
				v => { Vector3 s = target.localScale; s.z = v.z; target.localScale = s; },
				(f, r) => new Vector3(f.x, f.y, r ? f.z + endValue : endValue));
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, endValue, duration, mode, false);
		}
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, endValue, duration, mode, true);
		}

		// Start angles are read as Unity reports them (0..360). Fast: the shortest way to the end;
		// FastBeyond360: the full difference; LocalAxisAdd: the value added to the local angles.
		private static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
		{
			bool useLocal = local || mode == RotateMode.LocalAxisAdd;
			return Vec(target, duration,
				() => { Vector3 e = useLocal ? target.localEulerAngles : target.eulerAngles; return new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z)); },
				v => { if (useLocal) target.localEulerAngles = v; else target.eulerAngles = v; },
				(f, r) =>
				{
					if (mode == RotateMode.LocalAxisAdd) return f + endValue;
					Vector3 to = End(f, r, endValue);
					if (mode == RotateMode.FastBeyond360) return to;
					return f + new Vector3(Delta(f.x, to.x), Delta(f.y, to.y), Delta(f.z, to.z));
				});
		}
		private static float Wrap(float a) { a %= 360f; return a < 0f ? a + 360f : a; }
		private static float Delta(float a, float b)
		{
			float d = (b - a) % 360f;
			if (d > 180f) d -= 360f;
			else if (d < -180f) d += 360f;
			return d;
		}

		/// <summary>
		/// gizmoColor is ignored in this stub, while DOTween uses it to draw the path in the
		/// editor.
		/// </summary>
		public static TweenerCore<Vector3, Path, PathOptions> DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution, Color? gizmoColor)
		{
			var t = new TweenerCore<Vector3, Path, PathOptions>();
			Path p = null;
			t.Setup(target, duration, () => p = new Path(target.localPosition, path, resolution, t.relative), f => target.localPosition = p.Point(f));
			return DOTween.Add(t);
		}

		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
		public static int DOPause(this Component target) { return DOTween.Pause(target); }
		public static int DOPlay(this Component target) { return DOTween.Play(target); }
		public static int DOTogglePause(this Component target) { return DOTween.TogglePause(target); }
	}

	public static class TweenSettingsExtensions
	{
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
			return t;
		}
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loopType = loopType;
			return SetLoops(t, loops);
		}
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetRelative<T>(this T t) where T : Tween { return SetRelative(t, true); }
		public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
		{
			if (!t.started) t.relative = isRelative;
			return t;
		}
		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}
}

namespace DG.Tweening.Core
{
	public class TweenerCore<T1, T2, TPlugOptions> : DG.Tweening.Tweener where TPlugOptions : struct { }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
	// A Catmull-Rom curve from the start position through the waypoints, walked at constant speed.
	public class Path
	{
		private readonly Vector3[] wps;
		private readonly float[] lengths;   // path length at each sample

		internal Path(Vector3 start, Vector3[] points, int resolution, bool relative)
		{
			wps = new Vector3[points.Length + 1];
			wps[0] = start;
			for (int i = 0; i < points.Length; i++) wps[i + 1] = relative ? start + points[i] : points[i];
			int samples = Math.Max(1, (wps.Length - 1) * Math.Max(10, resolution));
			lengths = new float[samples + 1];
			for (int i = 1; i <= samples; i++)
				lengths[i] = lengths[i - 1] + Vector3.Distance(At((i - 1) / (float)samples), At(i / (float)samples));
		}

		private Vector3 At(float u)
		{
			int segs = wps.Length - 1;
			if (segs <= 0) return wps[0];
			int s = Math.Min((int)(u * segs), segs - 1);
			float t = u * segs - s;
			Vector3 p0 = wps[Math.Max(s - 1, 0)], p1 = wps[s], p2 = wps[s + 1], p3 = wps[Math.Min(s + 2, segs)];
			return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
		}

		internal Vector3 Point(float f)
		{
			int samples = lengths.Length - 1;
			float total = lengths[samples];
			if (total <= 0f) return At(Mathf.Clamp01(f));
			float d = Mathf.Clamp01(f) * total;
			int i = Array.BinarySearch(lengths, d);
			if (i >= 0) return At(i / (float)samples);
			i = ~i - 1;
			float seg = lengths[i + 1] - lengths[i];
			float frac = seg > 0f ? (d - lengths[i]) / seg : 0f;
			return At((i + frac) / samples);
		}
	}
}

namespace DG.Tweening.Plugins.Options
{
	public struct PathOptions { }
}
