/*
 * Custom yield instructions for coroutines. YieldResult keeps a coroutine waiting until Complete
 * supplies a value, and Reset readies it for reuse. YieldWaitSeconds waits until a Timer timeout
 * clears its id; the timer starts when it is constructed or reset, not when it is yielded.
 */
using System;
using UnityEngine;

namespace SelmeTix.Unity
{
	public class YieldResult<T> : CustomYieldInstruction
	{
		private bool _completed;
		public T Value { get; private set; }

		public override bool keepWaiting => !_completed;

		public void Complete(T value)
		{
			Value = value;
			_completed = true;
		}

		public void Reset()
		{
			Value = default;
			_completed = false;
		}
	}

	public class YieldWaitSeconds : CustomYieldInstruction
	{
		private readonly Action _onTimeout;

		private float _seconds;
		private bool _unscaled;

		private uint _timeout;

		public YieldWaitSeconds(float seconds, bool unscaled = false)
		{
			_onTimeout = OnTimeout;

			_seconds = seconds;
			_unscaled = unscaled;

			Reset();
		}

		public override bool keepWaiting => _timeout != 0;

		public void Reset()
		{
			// A wait still pending is dropped, so its timer cannot end the new one.
			SelmeTix.Time.Timer.CancelInterval(ref _timeout);
			_timeout = SelmeTix.Time.Timer.SetTimeout(_seconds, _onTimeout, _unscaled);
		}

		public void Reset(float seconds, bool unscaled = false)
		{
			_seconds = seconds;
			_unscaled = unscaled;
			Reset();
		}

		private void OnTimeout()
		{
			// A zero id ends keepWaiting.
			_timeout = 0;
		}
	}
}
