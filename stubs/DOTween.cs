// Stand-in for DOTween (DG.Tweening), which can't be had here: the members that Game.cs calls, working.
// Tweens move their transform linearly over the frames' time, driven by one hidden MonoBehaviour as the
// real library does, and fire OnComplete when they end. A tween whose transform is destroyed dies silently.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease
	{
		Linear,
		InBack,
		OutBack,
		InOutBack
	}

	public class Tween
	{
		internal Transform m_target;
		internal bool m_killed;
		private bool m_hasTarget;
		private float m_delay, m_duration, m_elapsed;
		// Called when the tween begins (after its delay): takes the start value, gives the setter for 0..1.
		private Func<Action<float>> m_begin;
		private Action<float> m_apply;
		private Action m_onEnd, m_onComplete;

		internal Tween(Transform target, float duration, Func<Action<float>> begin, Action onEnd = null)
		{
			m_target = target;
			m_hasTarget = target != null;
			m_duration = duration;
			m_begin = begin;
			m_onEnd = onEnd;
			DOTween.Add(this);
		}

		public Tween SetDelay(float delay) { m_delay = delay; return this; }
		public Tween SetEase(Ease ease) { return this; }
		public Tween OnComplete(Action action) { m_onComplete = action; return this; }

		// Advances the tween; true when it has ended.
		internal bool Step(float deltaTime)
		{
			if (m_hasTarget && m_target == null)
			{
				return true;
			}
			m_elapsed += deltaTime;
			if (m_elapsed < m_delay)
			{
				return false;
			}
			float t = m_duration <= 0 ? 1 : Mathf.Min(1, (m_elapsed - m_delay) / m_duration);
			Apply(t);
			if (t < 1)
			{
				return false;
			}
			Complete();
			return true;
		}

		internal void Apply(float t)
		{
			if (m_apply == null)
			{
				m_apply = m_begin();
			}
			m_apply(t);
		}

		internal void Complete()
		{
			m_killed = true;
			if (m_onEnd != null) m_onEnd();
			if (m_onComplete != null) m_onComplete();
		}
	}

	public static class DOTween
	{
		private static List<Tween> s_tweens = new List<Tween>();
		private static DOTweenComponent s_driver;

		internal static void Add(Tween tween)
		{
			if (s_driver == null)
			{
				s_driver = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
			}
			s_tweens.Add(tween);
		}

		public static int TotalPlayingTweens()
		{
			return s_tweens.Count(t => !t.m_killed);
		}

		internal static void Update(float deltaTime)
		{
			foreach (Tween tween in s_tweens.ToList())
			{
				if (!tween.m_killed && tween.Step(deltaTime))
				{
					tween.m_killed = true;
				}
			}
			s_tweens.RemoveAll(t => t.m_killed);
		}

		internal static void Kill(Transform target, bool complete)
		{
			foreach (Tween tween in s_tweens.Where(t => t.m_target == target && !t.m_killed).ToList())
			{
				tween.m_killed = true;
				if (complete)
				{
					tween.Apply(1);
					tween.Complete();
				}
			}
		}
	}

	public class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			DOTween.Update(Time.deltaTime);
		}
	}

	public static class DOVirtual
	{
		// The callback runs when the delay ends; an OnComplete chained on the call runs after it.
		public static Tween DelayedCall(float delay, Action callback, bool ignoreTimeScale = true)
		{
			return new Tween(null, delay, () => t => { }, callback);
		}
	}

	public static class ShortcutExtensions
	{
		private static Tween To(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
		{
			return new Tween(target, duration, () =>
			{
				Vector3 start = get();
				return t => set(Vector3.Lerp(start, end, t));
			});
		}

		public static Tween DOScale(this Transform target, float endValue, float duration)
		{
			return To(target, duration, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue));
		}

		public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return To(target, duration, () => target.position, v => target.position = v, endValue);
		}

		public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return To(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
		}

		public static Tween DORotate(this Transform target, Vector3 endValue, float duration)
		{
			return To(target, duration, () => target.eulerAngles, v => target.eulerAngles = v, endValue);
		}

		// Shakes the local position by the punch and ends back where it began.
		public static Tween DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
		{
			return new Tween(target, duration, () =>
			{
				Vector3 start = target.localPosition;
				return t => target.localPosition = start + punch * (Mathf.Sin(Mathf.PI * t) * (1 - t));
			});
		}

		public static void DOKill(this Transform target, bool complete = false)
		{
			DOTween.Kill(target, complete);
		}
	}
}
