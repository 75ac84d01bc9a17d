/*
 * Drives a value over time by ticking a Timer interval, turning elapsed time into progress 0..1,
 * shaping it with a curve and passing the result to a setter. Players can be chained with
 * Then(ITweenPlayer): each link keeps a _next and a shared _head. When one link ends, the next
 * starts with the same fps, loop and direction, or the head restarts if looping. A link counts as
 * playing while its _timer is nonzero, and Play, Complete, Interrupt and IsPlaying all start at
 * _head and walk the chain.
 */
using System;
using SelmeTix.Time;

namespace SelmeTix.Tween
{
	public class TweenPlayer<T> : ITweenPlayer
	{
		private readonly Action<float> _onUpdate;
		private readonly Action<T> _setter;
		private readonly Func<float, T> _curve;

		private TweenPlayer<T> _head;
		private TweenPlayer<T> _next;
		private Action _done;

		private readonly bool _unscaled;

		private bool _loop;
		private bool _inverse;

		private uint _timer;
		private float _fps;
		private float _duration;
		private float _elapse;

		public TweenPlayer(Action<T> setter, Func<float, T> curve, float duration, bool unscaled)
		{
			_onUpdate = Update;

			_setter = setter;
			_curve = curve;

			_duration = duration;

			_unscaled = unscaled;
			_inverse = false;

			_head = this;
		}

		private void Invoke(float time)
		{
			if (_inverse)
			{
				time = 1 - time;
			}
			_setter(_curve(time));
		}

		private void Start(float fps, bool loop, bool inverse, float duration = -1)
		{
			_fps = fps;
			_loop = loop;
			_inverse = inverse;

			if (duration > 0)
			{
				_duration = duration;
			}

			_elapse = 0;
			// Sets the start value at once instead of waiting for the first tick.
			Invoke(_elapse);

			// An fps of 0 or less, which the Play overloads pass as -1, asks for an interval of 0.
			float interval = _fps > 0 ? 1 / _fps : 0;
			_timer = Timer.SetInterval(interval, _onUpdate, _unscaled);
		}

		private void Update(float deltaTime)
		{
			// Example: duration 2 with ticks of 0.5 gives progress 0.25, 0.5 and 0.75; at 2.0 the
			// link finishes and snaps to 1.
			_elapse += deltaTime;

			if (_elapse >= _duration)
			{
				OnFinish();

				return;
			}

			Invoke(_elapse / _duration);
		}

		private void OnFinish()
		{
			Timer.CancelInterval(ref _timer);

			Invoke(1);
			_done?.Invoke();

			if (_next != null)
			{
				// Duration is not passed on, so each link keeps its own; a duration given to Play
				// changes only the head's.
				_next.Start(_fps, _loop, _inverse);
			}
			else if (_loop)
			{
				_head.Start(_fps, _loop, _inverse);
			}
		}

		private void CompleteRecursive()
		{
			Invoke(1);
			_done?.Invoke();

			_next?.CompleteRecursive();
		}

		private void CompleteIfPlaying()
		{
			if (_timer == 0)
			{
				_next?.CompleteIfPlaying();
				return;
			}

			Timer.CancelInterval(ref _timer);
			CompleteRecursive();
		}

		private void Stop(bool revert)
		{
			if (_timer > 0)
			{
				Timer.CancelInterval(ref _timer);

				if (revert)
				{
					_head.Invoke(0);
				}

				return;
			}

			_next?.Stop(revert);
		}

		private bool CheckPlayingRecursive()
		{
			if (_timer > 0)
			{
				return true;
			}

			return _next != null && _next.CheckPlayingRecursive();
		}

		public bool IsPlaying => _head.CheckPlayingRecursive();

		public ITweenPlayer Then(ITweenPlayer next)
		{
			// The cast means the next player must have the same T. Then returns next, so further
			// calls extend the chain from that link.
			_next = (TweenPlayer<T>)next;
			_next._head = _head;

			return next;
		}

		public ITweenPlayer Then(Action done)
		{
			if (_done == null)
			{
				_done = done;
			}
			else
			{
				_done += done;
			}

			return this;
		}

		public ITweenPlayer Play(float fps, bool loop, bool inverse, float duration)
		{
			if (IsPlaying)
			{
				Interrupt(false);
			}

			_head.Start(fps, loop, inverse, duration);

			return this;
		}

		public ITweenPlayer Play(float fps, bool loop, float duration) => Play(fps, loop, false, duration);
		public ITweenPlayer Play(bool loop, bool inverse, float duration) => Play(-1, loop, inverse, duration);
		public ITweenPlayer Play(bool loop, bool inverse) => Play(-1, loop, inverse, -1);
		public ITweenPlayer Play(bool loop, float duration) => Play(-1, loop, false, duration);
		public ITweenPlayer Play(float fps, bool loop) => Play(fps, loop, false, -1);
		public ITweenPlayer Play(float fps) => Play(fps, false, false, -1);
		public ITweenPlayer Play(bool loop) => Play(-1, loop, false, -1);
		public ITweenPlayer Play() => Play(-1, false, false, -1);

		public void Complete()
		{
			_head.CompleteIfPlaying();
		}

		public void Interrupt(bool revert)
		{
			_head.Stop(revert);
		}
	}
}
