/*
 * Plays one tween over every TweenComponent on the same GameObject. Awake collects them and builds
 * a player whose curve comes from curveType, and each tick passes the eased value to all of them.
 * Play activates the object first and then restarts the player. onComplete fires at the end of
 * each pass, including each loop.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SelmeTix.Tween.Component
{
	public class TweenPrefab : MonoBehaviour
	{
		private enum CurveType
		{
			Linear,
			EaseIn,
			EaseOut,
			EaseInOut,
		}

		[SerializeField] private CurveType curveType;
		[SerializeField] private float duration;
		[SerializeField] private bool loop;
		[SerializeField] private bool playOnAwake;
		[SerializeField] private UnityEvent onComplete;
	
		private TweenComponent[] _components;
		private ITweenPlayer _player;
		 
		public bool Active
		{
			get => gameObject.activeSelf;
			set => gameObject.SetActive(value);
		}

		private void Awake()
		{
			// Only components on this GameObject are gathered, and only once, so components added
			// later are not driven.
			_components = GetComponents<TweenComponent>();
			CreatePlayer();
		}

		private void OnEnable()
		{
			if (playOnAwake)
			{
				Play(false);
			}
		}

		private void OnDestroy()
		{
			// The player ticks on the shared timer object, which outlives this one.
			_player.Interrupt();
		}

		/// <summary>
		/// Curve type and duration are read only here, so changing them after Awake has no effect
		/// on the player.
		/// </summary>
		private void CreatePlayer()
		{
			switch (curveType)
			{
				case CurveType.EaseIn:
					_player = SimpleTween.EaseIn(UpdateTween, duration);
					break;
		
				case CurveType.EaseOut:
					_player = SimpleTween.EaseOut(UpdateTween, duration);
					break;
		
				case CurveType.EaseInOut:
					_player = SimpleTween.EaseInOut(UpdateTween, duration);
					break;
		
				default:
					_player = SimpleTween.Linear(UpdateTween, duration);
					break;
			}

			_player.Then(OnComplete);
		}

		private void UpdateTween(float t)
		{
			int n = _components.Length;
			for (int i = 0; i < n; i++)
			{
				_components[i].UpdateTween(t);
			}
		}

		public void Play(bool inverse)
		{
			// Activating runs OnEnable, which with playOnAwake starts a forward play first; the
			// Play call below then interrupts it and restarts in the requested direction.
			if (!Active)
			{
				Active = true;
			}
			
			_player.Play(loop, inverse);
		}

		private void OnComplete()
		{
			onComplete?.Invoke();
		}
	}
}
