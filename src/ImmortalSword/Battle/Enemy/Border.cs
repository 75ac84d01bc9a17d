/*
 * Resolves hits on one enemy border. SetType records the border kind and toggles the normal, weak,
 * shield and weak-mask nodes to match. BeHit then maps that kind, plus the hit point for some
 * kinds, to a HitResult. For boss kinds, RandomBossWeak and HitBoss share _bossWeakIndex, so the
 * hit window follows the mask's chosen offset. Rotate and StopRotate start and cancel a per-tick
 * rotation.
 */
using SelmeTix.Tween;
using SelmeTix.Unity;
using SelmeTix.Time;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy
{
	[RequireComponent(typeof(Collider2D))]
	public class Border : MonoBehaviour
	{
		//每秒旋转角度
		private const float RotateSpeed = 90f;

		[SerializeField] private ShapeType shapeType;
		[SerializeField] private Transform viewNode;
		[SerializeField] private SpriteCluster sprIcons;
		[SerializeField] private GameObject normalNode;
		[SerializeField] private GameObject weakNode;
		[SerializeField] private GameObject shieldNode;
		[SerializeField] private GameObject weakMask;
		[SerializeField] private Vector2 hole = Vector2.zero;

		private readonly float _bossWeakMoveTime = 0.3f;
		/// <summary>
		/// Local x positions for the boss weak mask; RandomBossWeak picks one by index, and HitBoss
		/// derives its hit window from the same entry.
		/// </summary>
		private readonly float[] _bossWeakOffsetXList = new []{ -1f, -0.6f, -0.2f, 0.2f, 0.6f, 1f };

		private Transform _trans;
		private Material _defaultMat;
		private uint _rotateTimer;
		private System.Action<float> _onUpdateRotation;

		private BorderType _borderType;
		private int _bossWeakIndex;
		private ITweenPlayer _tweenBossWeakMask;
		private Vector3 _maskBeginPos;
		private Vector3 _maskEndPos;

		public Collider2D Collider { get; private set; }
		public Transform ViewNode => viewNode;
		public ShapeType ShapeType => shapeType;
		public Quaternion LocalRotation => _trans.localRotation;

		private void Awake()
		{
			_trans = transform;
			Collider = GetComponent<Collider2D>();
			_tweenBossWeakMask = SimpleTween.EaseOut(TweenWeakMask, _bossWeakMoveTime);
			SetType(BorderType.Normal);
		}

		private void Start()
		{
			// Captured here so that, after SetMaterial swaps the icons' shared material,
			// RevertMaterial can restore the one they had at startup.
			_defaultMat = sprIcons.SharedMaterial;
		}

		public void SetSize(float size)
		{
			var scale = Vector3.one * size;
			_trans.localScale = scale;
			viewNode.localScale = scale;
		}

		public void Rotate()
		{
			if (_onUpdateRotation == null)
				_onUpdateRotation = UpdateRotation;
			_rotateTimer = Timer.SetInterval(0f, _onUpdateRotation);
		}

		public void StopRotate()
		{
			if (_rotateTimer > 0)
				Timer.CancelInterval(ref _rotateTimer);
		}

		public void SetMaterial(Material mat)
		{
			sprIcons.SharedMaterial = mat;
		}

		public void RevertMaterial()
		{
			sprIcons.SharedMaterial = _defaultMat;
		}

		public void SetColliderEnable(bool value)
		{
			Collider.enabled = value;
		}

		private void UpdateRotation(float deltaTime)
		{
			// At 90 degrees per second, a 0.5 second tick turns both the view node and this
			// transform by 45 degrees.
			viewNode.Rotate(Vector3.forward, RotateSpeed * deltaTime);
			_trans.Rotate(Vector3.forward, RotateSpeed * deltaTime);
		}

		private void UpdateNormalBorder()
		{
			// The normal node is shown for every kind except the two shielded ones; for example,
			// Shield shows only this node, while BossWeak shows it along with the weak node and
			// mask.
			var active = _borderType != BorderType.BrokenShield &&
			             _borderType != BorderType.BossShield;
			if (normalNode != null) normalNode.SetActive(active);
		}

		private void UpdateWeakBorder()
		{
			var active = _borderType == BorderType.WeakSpot ||
			             _borderType == BorderType.BrokenShield ||
			             _borderType == BorderType.BossWeak ||
			             _borderType == BorderType.BossShield;
			if (weakNode != null) weakNode.SetActive(active);
		}

		private void UpdateShieldBorder()
		{
			var active = _borderType == BorderType.BrokenShield ||
			             _borderType == BorderType.BossShield;
			if (shieldNode != null) shieldNode.SetActive(active);
		}

		private void UpdateWeakMask()
		{
			var active = _borderType == BorderType.BossShield ||
			             _borderType == BorderType.BossWeak;
			if (weakMask != null) weakMask.SetActive(active);
		}

		public void SetType(BorderType type)
		{
			_borderType = type;
			UpdateNormalBorder();
			UpdateWeakBorder();
			UpdateShieldBorder();
			UpdateWeakMask();
		}

		private void TweenWeakMask(float f)
		{
			if (weakMask == null)
				return;
			weakMask.transform.localPosition = Vector3.Lerp(_maskBeginPos, _maskEndPos, f);
		}

		public void RandomBossWeak(bool unTween = false)
		{
			if (_borderType != BorderType.BossWeak && _borderType != BorderType.BossShield)
				return;
			if (weakMask == null)
				return;
			// A snap (unTween) allows any index, including the current one. Otherwise the loop
			// redraws until the index differs, and the length check stops it looping forever when
			// only one entry exists.
			var former = unTween ? -1 : _bossWeakIndex;
			var index = Random.Range(0, _bossWeakOffsetXList.Length);
			while (index == former && _bossWeakOffsetXList.Length > 1)
				index = Random.Range(0, _bossWeakOffsetXList.Length);
			_bossWeakIndex = index;
			Debug.Log($"------------- Target Boss Weak Idx = {index}");
			var pos = weakMask.transform.localPosition;
			// The tween starts from wherever the mask currently is, so an interrupted move
			// continues from its midway position.
			_maskBeginPos = pos;
			_maskEndPos = new Vector3(_bossWeakOffsetXList[_bossWeakIndex], pos.y, pos.z);
			if (unTween)
			{
				weakMask.transform.localPosition = _maskEndPos;
				return;
			}
			if (_tweenBossWeakMask == null)
				return;
			if (_tweenBossWeakMask.IsPlaying)
				_tweenBossWeakMask.Interrupt(false);
			_tweenBossWeakMask.Play();
		}

		public Vector3 GetBossWeakPosition()
		{
			return weakMask.transform.position;
		}

		private bool HitHole(Vector3 hitPoint)
		{
			// Signed angle of the hit around the border centre, measured from the view's up:
			// Vector2.Angle gives 0 to 180, and a negative cross z flips it negative. For example,
			// with up = +y and a hit directly to the right, 90 becomes -90, which lies outside a
			// hole of (-30, 30).
			var standard = ViewNode.up;
			var position = hitPoint - _trans.position;
			var angle = Vector2.Angle(standard, position);
			if (Vector3.Cross(standard, position).z < 0)
				angle = -angle;
			return angle >= hole.x && angle <= hole.y;
		}

		private bool HitBoss(Vector3 hitPoint)
		{
			if (weakMask == null)
				return false;
			// Tests x in the view node's local space against a window from offset-0.3 up to
			// offset+0.1; for example, index 2 (x = -0.2) accepts x in [-0.5, -0.1).
			var localPos = viewNode.InverseTransformPoint(hitPoint);
			var offset = _bossWeakOffsetXList[_bossWeakIndex] - 0.3f;
			return localPos.x >= offset && localPos.x < offset + 0.4f;
		}

		public HitResult BeHit(Vector3 point)
		{
			// Shielded kinds block unless the hole or mask is hit, where they give Precise; weak
			// kinds give Critical there and Normal elsewhere.
			switch (_borderType)
			{
			case BorderType.Normal: return HitResult.Normal;
			case BorderType.Shield: return HitResult.Blocked;
			case BorderType.BrokenShield:
				if (!HitHole(point))
					return HitResult.Blocked;
				return HitResult.Precise;
			case BorderType.WeakSpot:
				if (!HitHole(point))
					return HitResult.Normal;
				return HitResult.Critical;
			case BorderType.BossWeak:
				if (!HitBoss(point))
					return HitResult.Normal;
				return HitResult.Critical;
			case BorderType.BossShield:
				if (!HitBoss(point))
					return HitResult.Blocked;
				return HitResult.Precise;
			default: return HitResult.Normal;
			}
		}

		public HitResult BeHit()
		{
			// Without a hit point, no hole or mask test is possible, so only Shield blocks and
			// every other kind counts as Normal.
			switch (_borderType)
			{
			case BorderType.Normal:
			case BorderType.BrokenShield:
				return HitResult.Normal;
			case BorderType.Shield:
				return HitResult.Blocked;
			default: return HitResult.Normal;
			}
		}

	}
}
