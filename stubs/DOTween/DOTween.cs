// Stand-in for DOTween (DG.Tweening): tweens and sequences that interpolate over the engine's simulated time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// Only these six eases exist here, far fewer than DOTween offers.
	/// </summary>
	public enum Ease { Linear, OutQuad, InOutSine, OutCubic, InOutCubic, OutCirc }

	public enum LoopType { Restart, Yoyo, Incremental }

	/// <summary>
	/// A tween runs after its delay for duration * loops seconds of scaled time. Position is the time
	/// spent past the delay; Goto renders that position.
	/// </summary>
	public abstract class Tween
	{
		internal float delay, elapsedDelay, duration, position;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool started, completed, killed;
		internal Sequence parent;
		internal TweenCallback onComplete, onUpdate;

		internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

		internal Tween() { DOTween.Add(this); }

		internal void Advance(float dt)
		{
			if (elapsedDelay < delay)
			{
				elapsedDelay += dt;
				if (elapsedDelay < delay) return;
				dt = elapsedDelay - delay;
			}
			Goto(position + dt);
		}

		internal void Goto(float to)
		{
			if (killed) return;
			float full = FullDuration;
			if (to > full) to = full;
			if (to < 0f) to = 0f;
			if (completed && to >= full) return;
			if (!started) { started = true; Startup(); }
			position = to;
			int loop = 0;
			float local = duration;
			if (duration > 0f)
			{
				loop = (int)(to / duration);
				local = to - loop * duration;
				if (to >= full) { loop = loops - 1; local = duration; }
			}
			else if (loops > 0)
				loop = loops - 1;
			Render(loop, local);
			if (killed) return;
			if (onUpdate != null) onUpdate();
			if (to >= full && !completed)
			{
				completed = true;
				if (onComplete != null) onComplete();
				// A finished top-level tween is always killed, as DOTween does by default; there
				// is no SetAutoKill in this stub to keep it for replay.
				if (parent == null) Kill();
			}
		}

		internal abstract void Startup();
		internal abstract void Render(int loop, float local);

		/// <summary>Stops the tween where it stands; OnComplete does not fire.</summary>
		public void Kill()
		{
			if (killed) return;
			killed = true;
			DOTween.active.Remove(this);
			Sequence s = this as Sequence;
			if (s != null) s.KillChildren();
		}

		internal float Eased(float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
				case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
				case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
				case Ease.OutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
				default: return t * (2f - t);
			}
		}
	}

	/// <summary>A tween of one value from where it stands when the tween starts to an end value.</summary>
	public class Tweener : Tween
	{
		Action _startup;
		Action<float, int> _apply;
		internal object target;

		internal Tweener(object target, float duration, Action startup, Action<float, int> apply)
		{
			this.target = target;
			this.duration = duration;
			_startup = startup;
			_apply = apply;
		}

		internal override void Startup() { _startup(); }

		internal override void Render(int loop, float local)
		{
			float t = duration > 0f ? local / duration : 1f;
			if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
			// A tween whose target was destroyed ends quietly.
			UnityEngine.Object obj = target as UnityEngine.Object;
			if (target != null && obj == null) { Kill(); return; }
			try { _apply(Eased(t), loopType == LoopType.Incremental ? loop : 0); }
			catch (Exception) { Kill(); }
		}
	}

	public class Sequence : Tween
	{
		List<Tween> _children = new List<Tween>();
		List<float> _starts = new List<float>();
		float _lastInsert;

		internal Sequence() { }

		public Sequence Append(Tween t) { return Insert(duration, t); }

		public Sequence Join(Tween t) { return Insert(_lastInsert, t); }

		public Sequence AppendInterval(float interval) { duration += interval; return this; }

		Sequence Insert(float at, Tween t)
		{
			DOTween.active.Remove(t);
			t.parent = this;
			_lastInsert = at;
			// A nested tween's delay becomes part of its place in the sequence; infinite loops play once.
			at += t.delay;
			t.delay = t.elapsedDelay = 0f;
			if (t.loops < 0) t.loops = 1;
			_children.Add(t);
			_starts.Add(at);
			duration = Math.Max(duration, at + t.FullDuration);
			return this;
		}

		internal override void Startup() { }

		internal override void Render(int loop, float local)
		{
			for (int i = 0; i < _children.Count && !killed; i++)
			{
				Tween t = _children[i];
				// At the sequence's end every child stands at its own end (no rounding short of it).
				if (local >= duration) t.Goto(t.FullDuration);
				else if (local >= _starts[i] || t.started) t.Goto(local - _starts[i]);
			}
		}

		internal void KillChildren() { foreach (Tween t in _children) t.killed = true; }
	}

	public static class DOTween
	{
		internal static List<Tween> active = new List<Tween>();
		static bool _hooked;

		internal static void Add(Tween t)
		{
			if (!_hooked)
			{
				_hooked = true;
				HostEnvironment.Tick += Update;
				Engine.Resetting += () => active.Clear();
			}
			active.Add(t);
		}

		static void Update()
		{
			// Every tween advances by scaled Time.deltaTime once per tick; this stub has no
			// SetUpdate, so DOTween's late, fixed and timescale-independent updates do not exist
			// here.
			float dt = Time.deltaTime;
			foreach (Tween t in active.ToArray())
			{
				if (t.killed) continue;
				// A callback that throws is reported like any script error and the other tweens go on.
				try { t.Advance(dt); }
				catch (Exception e) { Engine.LogException(e); }
			}
		}

		public static Sequence Sequence() { return new Sequence(); }

		public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			float start = 0f;
			return new Tweener(null, duration, () => start = getter(), (e, loop) => setter(start + (endValue - start) * (e + loop)));
		}

		internal static Tweener To(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
		{
			Vector3 start = Vector3.zero;
			return new Tweener(target, duration, () => start = getter(), (e, loop) => setter(start + (endValue - start) * (e + loop)));
		}

		internal static Tweener ToAxis(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			Tweener t = To(getter, setter, endValue, duration);
			t.target = target;
			return t;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			if (!t.started) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; }
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = delay; return t; }

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMoveY(this Transform target, float endValue, float duration)
		{
			return DOTween.ToAxis(target, () => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return DOTween.ToAxis(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.To(target, () => target.localPosition, v => target.localPosition = snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(target, () => target.localScale, v => target.localScale = v, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		/// <summary>
		/// Shakes the camera's position around where it stood, ending back there. The offsets follow a
		/// fixed pattern (no random draws), fading with time when fadeOut is set.
		/// </summary>
		public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
		{
			Transform trans = target.transform;
			Vector3 start = Vector3.zero;
			// randomness is ignored and the shake stays in the x-y plane, whereas DOTween picks a
			// random direction within randomness degrees for each shake.
			float shakes = Math.Max(1, vibrato);
			Tweener t = new Tweener(target, duration, () => start = trans.position, (e, loop) => {
				float k = e >= 1f ? 0f : strength * (fadeOut ? 1f - e : 1f);
				float a = e * shakes * 2f * Mathf.PI;
				trans.position = start + new Vector3(Mathf.Sin(a * 1.3f), Mathf.Cos(a * 1.7f), 0f) * k;
			});
			t.ease = Ease.Linear;
			return t;
		}
	}
}
