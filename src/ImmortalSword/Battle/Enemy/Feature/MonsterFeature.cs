/*
 * Initial binds a monster and its skill data, creates the feature view, installs the trigger rule
 * with the cached Trigger delegate and runs OnInitial. It then schedules OnEnable through a
 * zero-delay timer. Trigger forwards to OnTrigger only while the enabled flag is set. SetEnable
 * changes that flag and calls OnEnable or OnDisable only when the value actually changes. Release
 * uninstalls the rule and recycles the view, then runs OnDisable and OnRelease before dropping the
 * monster and data.
 */
using SelmeTix.Time;
using ImmortalSword.Data;
using ImmortalSword.XLua.Data;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Feature
{
  public class MonsterFeature
  {
    /// <summary>
    /// Cached delegates, so Install and Uninstall receive the same instance and the event removal
    /// matches the earlier subscription.
    /// </summary>
    private readonly System.Action _triggerAction;
    private readonly System.Action _onEnable;
    private bool _enabled;
    protected FeatureView View;

    /// <summary>
    /// 基础构造函数，子类必须具有无参构造函数（等同于继承关系），以方便父类的物件池进行统一处理
    /// </summary>
    protected MonsterFeature()
    {
      _triggerAction = Trigger;
      _onEnable = OnEnable;
    }

    public FeatureType Type => (FeatureType)Data.state_1;
  
    /// <summary>
    /// 怪物对象
    /// </summary>
    public MonsterUnit MonsterUnit { get; private set; }

    /// <summary>
    /// 技能数据
    /// </summary>
    protected SkillData Data { get; private set; }

    /// <summary>
    /// 触发规则
    /// </summary>
    protected virtual ITriggerRule TriggerRule => null;

    /// <summary>
    /// 特性初始化
    /// </summary>
    public void Initial(MonsterUnit monster, SkillData data)
    {
      // Starts enabled, so a SetEnable(true) before the deferred OnEnable runs returns early
      // instead of enabling twice.
      _enabled = true;
      MonsterUnit = monster;
      Data = data;

      InitialView();
      
      TriggerRule?.Install(MonsterUnit, _triggerAction);
      OnInitial();
      // 初始化时Feature数据不正确
      // eg: 怪物暴击只有盾死亡后才有效
      //     但明盾（盾怪先出）却在出现时就触发Enable
      // 所以延迟激活特性
      Timer.SetTimeout(0, _onEnable);
    }

    private void InitialView()
    {
      var parent = MonsterUnit.PluginSlot;
      var word = MonsterUnit.Word;
      var size = MonsterUnit.Size;
      View = BattleSystem.MonsterFactory.CreateFeatureView(parent, word, size);
    }

    protected virtual void OnInitial()
    {
    }

    /// <summary>
    /// 特性释放
    /// </summary>
    public void Release()
    {
      TriggerRule?.Uninstall(MonsterUnit, _triggerAction);
      ReleaseView();

      OnDisable();
      OnRelease();
    
      MonsterUnit = null;
      Data = null;
    }

    private void ReleaseView()
    {
      View = BattleSystem.MonsterFactory.RecycleFeatureView(View);
    }

    protected virtual void OnRelease()
    {
    }

    private void Trigger()
    {
      if (_enabled)
      {
        OnTrigger();
      }
    }

    protected virtual void OnTrigger()
    {
      
    }

    /// <summary>
    /// 手动激活或禁用特性
    /// </summary>
    public void SetEnable(bool enable)
    {
      if (enable == _enabled)
      {
        return;
      }

      _enabled = enable;
      if (_enabled)
      {
        OnEnable();
      }
      else
      {
        OnDisable();
      }
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }
  }
}
