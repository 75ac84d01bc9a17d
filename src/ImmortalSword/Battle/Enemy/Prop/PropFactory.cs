/*
 * Builds and recycles props from one pool per prop sort. Create looks up the skill data for an id,
 * picks the pool keyed by its state_1 and initialises the pooled prop with the unit and data. An
 * unknown sort yields null. Recycle returns the prop to the pool keyed by its PropType, releases
 * it and nulls the caller's reference.
 */
using System.Collections.Generic;
using ImmortalSword.Data;
using SelmeTix.Algorithm;

namespace ImmortalSword.Battle.Enemy.Prop
{
  public class PropFactory
  {
    private readonly Dictionary<int, IGenericPool<BasicProp>> _poolMap;

    public PropFactory()
    {
      // Each key maps a skill sort to a pool of one prop class; a new prop needs an entry here, or
      // Create returns null for it.
      _poolMap = new Dictionary<int, IGenericPool<BasicProp>>
      {
        { 10, new GenericPool<LineHitProp, BasicProp> () },
        { 11, new GenericPool<ColumnHitProp, BasicProp> () },
        { 12, new GenericPool<RandomReflectProp, BasicProp> () },
        { 13, new GenericPool<SplitProp, BasicProp> () },
        { 14, new GenericPool<DevourProp, BasicProp> () },
        { 27, new GenericPool<AddProp, BasicProp> () },
        { 31, new GenericPool<LightningProp, BasicProp> () },
        { 33, new GenericPool<FireProp, BasicProp> () },
        { 32, new GenericPool<TornadoProp, BasicProp> () },
        { 36, new GenericPool<MirrorProp, BasicProp> () },
        { 28, new GenericPool<ReinforceProp, BasicProp> () },
        { 52, new GenericPool<ReinforceAllProp, BasicProp> () },
        { 45, new GenericPool<ReinforceNormalProp, BasicProp> () },
        { 46, new GenericPool<ReinforceExtraProp, BasicProp> () },
        { 44, new GenericPool<CoinProp, BasicProp> () },
        { 48, new GenericPool<SprintProp, BasicProp> () },
        { 49, new GenericPool<CharmProp, BasicProp> () },
        { 50, new GenericPool<DarkCloudProp, BasicProp> () },
        { 47, new GenericPool<SeparationProp, BasicProp> () },
      };
    }

    public BasicProp Create(PropUnit unit, uint id)
    {
      var data = Repository.Skill.Get(id);
      var sort = data.state_1;
      var prop = _poolMap.TryGetValue(sort, out var pool) ? pool.Get() : null;
      prop?.Initial(unit, data);
      return prop;
    }

    public void Recycle(ref BasicProp prop)
    {
      var type = (int)prop.PropType;
      if (_poolMap.TryGetValue(type, out var pool))
      {
        pool.Recycle(prop);
      }

      // Release runs even when no pool matched the type, so the prop is still torn down.
      prop.Release();
      prop = null;
    }
  }
}
