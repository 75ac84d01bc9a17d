/*
 * Builds a RuneEntity from the skill record looked up by id. Each of the record's three state
 * columns names a TaskType when above zero, and the matching trigger_time, round_time and value
 * columns become that task's TaskInfo. Slots are added in order 1 to 3. Because AddTask runs each
 * task's once-passive step immediately, earlier slots apply before later ones.
 */
using ImmortalSword.Data;
using ImmortalSword.XLua.Data;

namespace ImmortalSword.Battle.Player.Rune
{
    public class RuneFactory
    {
        public RuneEntity Create(uint id, Sword sword)
        {
            var data = Repository.Skill.Get(id);
            var entity = new RuneEntity(data, sword);
            // A state of 0 leaves the slot empty; with at most three slots, the entity's
            // three-task limit is never exceeded here.
            if (data.state_1 > 0)
                AddRuneTask(entity, (TaskType)data.state_1, new TaskInfo(data.trigger_time_1, data.round_time_1, data.value_1));
            if (data.state_2 > 0)
                AddRuneTask(entity, (TaskType)data.state_2, new TaskInfo(data.trigger_time_2, data.round_time_2, data.value_2));
            if (data.state_3 > 0)
                AddRuneTask(entity, (TaskType)data.state_3, new TaskInfo(data.trigger_time_3, data.round_time_3, data.value_3));
            return entity;
        }

        private void AddRuneTask(RuneEntity entity, TaskType type, TaskInfo info)
        {
            // Maps each task type to the class that runs it; a value with no matching case adds
            // nothing, and the entity simply holds fewer tasks.
            switch (type)
            {
                // The hit types share DamageTask and differ only in the DamageType passed in.
                case TaskType.ConstantHit:
                    entity.AddTask(new DamageTask(entity, info, DamageType.Constant));
                    break;
                case TaskType.PercentHit:
                    entity.AddTask(new DamageTask(entity, info, DamageType.Percent));
                    break;
                case TaskType.FatalHit:
                    entity.AddTask(new DamageTask(entity, info, DamageType.Fatal));
                    break;
                case TaskType.ContinuePercentHit:
                    entity.AddTask(new DamageTask(entity, info, DamageType.Percent));
                    break;
                case TaskType.Retreat:
                    entity.AddTask(new RetreatTask(entity, info));
                    break;
                // Freeze maps to FrozenTask, which freezes the legion on kills rather than as a
                // cast step.
                case TaskType.Freeze:
                    entity.AddTask(new FrozenTask(entity, info));
                    break;
                // ExtraAimReflect maps to SuperAimTask, which sets the controller's reflect count.
                case TaskType.ExtraAimReflect:
                    entity.AddTask(new SuperAimTask(entity, info));
                    break;
                case TaskType.ReinforceSwords:
                    entity.AddTask(new ReinforceTask(entity, info));
                    break;
                // GenerateBuff maps to PropTask, which spawns units into empty slots each round.
                case TaskType.GenerateBuff:
                    entity.AddTask(new PropTask(entity, info));
                    break;
                case TaskType.Reorder:
                    entity.AddTask(new ReorderTask(entity, info));
                    break;
                // SealFeature maps to SealTask, which seals the feature monsters when cast.
                case TaskType.SealFeature:
                    entity.AddTask(new SealTask(entity, info));
                    break;
                case TaskType.ChainHit:
                    entity.AddTask(new ChainTask(entity, info));
                    break;
                case TaskType.Penetrate:
                    entity.AddTask(new PenetrateTask(entity, info));
                    break;
                case TaskType.ExtraMirror:
                    entity.AddTask(new MirrorTask(entity, info));
                    break;
                case TaskType.Fire:
                    entity.AddTask(new FireTask(entity, info));
                    break;
                case TaskType.Lightning:
                    entity.AddTask(new LightningTask(entity, info));
                    break;
                case TaskType.XShapedLight:
                    entity.AddTask(new XShapedLightTask(entity, info));
                    break;
                case TaskType.SwordRain:
                    entity.AddTask(new SwordRainTask(entity, info));
                    break;
                case TaskType.MirrorSword:
                    entity.AddTask(new MirrorSwordTask(entity, info));
                    break;
                case TaskType.WindWall:
                    entity.AddTask(new WindWallTask(entity, info));
                    break;
                case TaskType.SpiderWeb:
                    entity.AddTask(new SpiderWebTask(entity, info));
                    break;
            }
        }
    }
    
    
}
