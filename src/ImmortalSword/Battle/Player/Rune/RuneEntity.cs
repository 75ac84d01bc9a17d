/*
 * A sword's rune holds up to three tasks built from one skill record and drives casting. Adding a
 * task runs its once-passive step at once, and RunRoundPassive forwards each round to every task.
 * Cast blocks re-entry with _isCasting, may ask BattleSystem to pick a target monster, then
 * reports OnRuneCasted. ContinueCast starts every task's main coroutine, and after all of them
 * call back, the manual target is cleared, casting ends and OnRuneCompleted is raised. Release
 * lets each task undo its passive effects.
 */
using System;
using ImmortalSword.Battle.Buff;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Media;
using ImmortalSword.XLua.Data;

namespace ImmortalSword.Battle.Player.Rune
{
    public class RuneEntity
    {
        private const int MaxTask = 3;
        
        private readonly SkillData _data;
        private readonly Sword _sword;
        private readonly RuneTask[] _tasks;
        
        /// <summary>
        /// Delegates are created once so repeated selections and casts reuse the same instances
        /// instead of allocating new ones.
        /// </summary>
        private readonly Action<Unit> _onTargetSelected;
        private readonly Action<RuneTask> _onTaskComplete;

        private MonsterUnit _manualTarget;
        
        private int _taskCount;
        private int _completeCount;
        private bool _isCasting;

        
        public TargetType TargetType => (TargetType)_data.target_1;
        public int Target => _data.target_1;
        /// <summary>
        /// damage_delay is in thousandths of a second, so 500 becomes 0.5.
        /// </summary>
        public float DamageDelay => _data.damage_delay / 1000f;
        public uint Id => _data.id;
        public Sword Sword => _sword;
        public MonsterUnit ManualTarget => _manualTarget;
        public uint Effect { get; }
        public uint HitEffect { get; }
        public uint SwordEffect { get; }
        
        public RuneEntity(SkillData data, Sword sword)
        {
            _data = data;
            _sword = sword;
            _tasks = new RuneTask[MaxTask];
            _taskCount = 0;
            _onTargetSelected = OnTargetSelected;
            _onTaskComplete = OnTaskComplete;
            _manualTarget = null;
            _isCasting = false;
            Effect = data.effect_3d;
            HitEffect = data.effect_3d_hit;
            SwordEffect = data.skill_effect;
        }


        public void Release()
        {
            for (var i = 0; i < _taskCount; ++i)
            {
                _tasks[i].Release();
            }
        }
        
        public void AddTask(RuneTask task)
        {
            if (_taskCount >= MaxTask)
                throw new Exception($"Rune entity cannot accept more than {MaxTask} tasks");
            
            _tasks[_taskCount++] = task;
            task.RunOncePassive();
        }

        public void RunRoundPassive()
        {
            for (var i = 0; i < _taskCount; ++i)
            {
                _tasks[i].RunRoundPassive();
            }
        }

        private bool NeedManualSelect()
        {
            var target = TargetType;
            return target == TargetType.EnemyOne ||
                   target == TargetType.EnemyOneExceptBoss;
        }

        private void ManualSelectTarget()
        {
            // Bit 0 is always set and bit 1 is added unless the target is EnemyOneExceptBoss, so
            // flag is 3 for EnemyOne and 1 for EnemyOneExceptBoss.
            var flag = 1;
            if (TargetType != TargetType.EnemyOneExceptBoss)
                flag |= (1 << 1);
            
            // If selection cannot start, casting is reset so Cast can be called again.
            if (!BattleSystem.SelectMonsterUnit(flag, _onTargetSelected))
                _isCasting = false;
        }
        
        public void Cast()
        {
            if (_isCasting) 
                return;
            
            _isCasting = true;
            
            if (NeedManualSelect())
            {
                ManualSelectTarget();
            }
            else
            {
                ConfirmCast();
            }
        }

        private void OnTargetSelected(Unit unit)
        {
            _manualTarget = unit as MonsterUnit;
            ConfirmCast();
        }

        private void ConfirmCast()
        {
            BattleSystem.OnRuneCasted(Id);
        }

        public void ContinueCast()
        {
            RunMainTasks();
        }
        
        private void RunMainTasks()
        {
            // Reset before any task starts, so this run's callbacks are counted from zero.
            _completeCount = 0;
            for (var i = 0; i < _taskCount; ++i)
            {
                _tasks[i].RunMain(_onTaskComplete);
            }
        }

        private void OnTaskComplete(RuneTask task)
        {
            ++_completeCount;
            // Only the last task to finish ends the cast; tasks with no main work still report,
            // because the base MainTask ends at once.
            if (_completeCount == _taskCount)
            {
                _manualTarget = null;
                _isCasting = false;
                BattleSystem.OnRuneCompleted();
            }
        }
    }
}
