/*
 * Places a wind wall across the board line of a sword that completed a combo on a non-boss
 * monster. Each line has one slot: a repeat combo refreshes the wall's remaining rounds, while a
 * new one takes a trigger from the pool and plays an effect on it. RoundPassiveTask counts the
 * walls down and returns expired triggers to the pool. Any monster entering a wall loses a share
 * of its current hp.
 */
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Media;
using SelmeTix.Unity;
using UnityEngine;

namespace ImmortalSword.Battle.Player.Rune
{
	public class WindWallTask : ComboTask
	{
		private struct WindWall
		{
			public EnterTrigger2D Trigger;
			public uint Effect;
			public int Rounds;

			public WindWall(EnterTrigger2D trigger, uint effect, int rounds)
			{
				Trigger = trigger;
				Effect = effect;
				Rounds = rounds;
			}
		}

		private const int MaxPoolSize = 16;
		private readonly Transform _triggerRoot;
		private readonly EnterTrigger2D _prefab;
		private readonly PrefabPool<EnterTrigger2D> _triggerPool;
		private readonly System.Action<Collider2D> _onMonsterEnter;
		private readonly WindWall[] _wallSlots;

		public WindWallTask(RuneEntity entity, TaskInfo info) : base(entity, info)
		{
			var sc = BattleSystem.Args.scene;
			_triggerRoot = CreateTriggersRoot();
			_prefab = CreateTriggerPrefab(sc.Size.x, sc.CellSize.y * 0.8f);
			_triggerPool = new PrefabPool<EnterTrigger2D>(_triggerRoot, _prefab, MaxPoolSize);
			_onMonsterEnter = OnMonsterEnter;
			_wallSlots = new WindWall[sc.EnemyLines];
		}

		private Transform CreateTriggersRoot()
		{
			var root = new GameObject("WindWalls");
			// The root stays inactive, so the template created under it is never a live trigger.
			root.SetActive(false);
			return root.transform;
		}

		private EnterTrigger2D CreateTriggerPrefab(float width, float height)
		{
			var go = new GameObject("WindWall");
			go.transform.SetParent(_triggerRoot);
			var collider = go.AddComponent<BoxCollider2D>();
			// The box spans the full scene width and 80% of a cell's height, and it reports only
			// colliders on the monster layer.
			collider.size = new Vector2(width, height);
			collider.isTrigger = true;
			var trigger = go.AddComponent<EnterTrigger2D>();
			trigger.SetLayerMask(1 << CustomLayer.Monster);
			// Kinematic keeps the trigger in place rather than letting physics move it.
			go.GetComponent<Rigidbody2D>().isKinematic = true;
			return trigger;
		}

		protected override void OnRelease()
		{
			base.OnRelease();
			for (int i = _wallSlots.Length, ln = 0; ln < i; ln++)
			{
				ref var wall = ref _wallSlots[ln];
				// Only live walls hold a trigger and an effect to give back before the pool,
				// template and root are destroyed.
				if (wall.Rounds > 0)
				{
					Effect.Stop(wall.Effect);
					_triggerPool.Recycle(wall.Trigger);
					wall.Trigger.OnTrigger -= _onMonsterEnter;
				}
			}
			_triggerPool.Clear();
			Object.Destroy(_prefab.gameObject);
			Object.Destroy(_triggerRoot.gameObject);
		}

		protected override void OnAchieveCombo(Sword sword, MonsterUnit monster)
		{
			if (monster.IsBoss) return;
			Legion.GetCell(sword.Position, out var column, out var row);
			int ln = Legion.ToBoardLine(column);
			// Columns whose board line falls outside the slot array are ignored.
			if (ln < 0 || ln >= _wallSlots.Length) return;
			ref var wall = ref _wallSlots[ln];
			if (wall.Rounds > 0) ResetWall(ref wall);
			else SpawnWall(ref wall, column);
		}

		private void ResetWall(ref WindWall wall)
		{
			wall.Rounds = Info.PersistRounds;
		}

		private void SpawnWall(ref WindWall wall, int ln)
		{
			var position = (Vector3)Legion.LineCenter(ln);
			wall.Trigger = _triggerPool.Get(position);
			wall.Trigger.OnTrigger += _onMonsterEnter;
			wall.Effect = Effect.PlayOnParent(Entity.Effect, wall.Trigger.transform);
			wall.Rounds = Info.PersistRounds;
		}

		protected override void RoundPassiveTask()
		{
			for (int i = _wallSlots.Length, ln = 0; ln < i; ln++)
			{
				ref var wall = ref _wallSlots[ln];
				// The non-zero check keeps empty slots at 0; for example, PersistRounds 2 goes to
				// 1 after one round and the wall is removed on the next.
				if (wall.Rounds != 0 && --wall.Rounds <= 0)
				{
					Effect.StopEmit(wall.Effect);
					wall.Effect = 0;
					_triggerPool.Recycle(wall.Trigger);
					wall.Trigger.OnTrigger -= _onMonsterEnter;
					wall.Trigger = null;
				}
			}
		}

		private void OnMonsterEnter(Collider2D collider)
		{
			if (!(Legion.GetUnit(collider) is MonsterUnit monster))
				return;
			// Damage scales with current hp and rounds up; for example, hp 45 with Argument 10
			// gives ceil(4.5) = 5.
			var damage = Mathf.CeilToInt(monster.Hp * Info.Argument / 100f);
			FightingRule.HurtMonster(monster, damage);
		}

	}
}
