/*
 * Holds the buffs applied to one target and manages their lifecycle. Add checks the shared AddRule
 * against every current buff to decide whether to reject, replace or refresh. New buffs come from
 * BattleSystem.BuffFactory and are enabled on the target, and every removal disables the buff and
 * returns it to the factory. Trigger runs each live buff and drops the expired ones. The list also
 * keeps a single effect slot for buffs with a nonzero EffectLevel, so only the highest-level such
 * buff shows its effect, while level-zero buffs each show their own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ImmortalSword.Battle.Buff
{
    public class BuffList
    {
        private readonly IBuffTarget _target;
        private readonly List<BasicBuff> _list;
        /// <summary>
        /// The nonzero-EffectLevel buff whose effect is currently shown, or null when the list
        /// holds none.
        /// </summary>
        private BasicBuff _uniqueEffectBuff;

        private static readonly AddRule AddRule = new AddRule();

        public BuffList(IBuffTarget target)
        {
            _target = target;
            _list = new List<BasicBuff>();
        }

        /// <summary>
        /// Works in two passes. Any Reject against an existing buff aborts the whole add before
        /// anything changes. A backward pass then removes the buffs ruled Remove and refreshes the
        /// ones ruled Reset. A new buff is created only when nothing was reset, so a refreshed buff
        /// takes the place of the new one.
        /// </summary>
        public void Add(BuffType type, int group, int rounds, int arg0, int arg1)
        {
            var isAvailable = true;
            var count = _list.Count;
            for (var i = 0; i < count; i++)
            {
                if (AddRule.Check(type, _list[i].Type) == AddResult.Reject)
                {
                    isAvailable = false;
                    break;
                }
            }

            if (!isAvailable)
            {
                return;
            }

            var isReset = false;
            for (var i = count - 1; i >= 0; i--)
            {
                var buff = _list[i];
                var result = AddRule.Check(type, buff.Type);
                if (result == AddResult.Remove)
                {
                    RemoveInternal(_list[i]);
                }
                else if (result == AddResult.Reset)
                {
                    Reset(buff, type, rounds);
                    isReset = true;
                }
            }

            if (!isReset)
            {
                AddInternal(type, group, rounds, arg0, arg1);
            }
        }

        public void Remove(BuffType type)
        {
            for (var i = _list.Count - 1; i >= 0; i--)
            {
                if (type == _list[i].Type)
                {
                    RemoveInternal(_list[i]);
                }
            }
        }

        public void Remove(BuffType type, int group)
        {
            for (var i = _list.Count - 1; i >= 0; i--)
            {
                if (type == _list[i].Type && group == _list[i].Group)
                {
                    RemoveInternal(_list[i]);
                }
            }
        }

        private void Reset(BasicBuff buff, BuffType type, int rounds)
        {
            if (buff.Type != type)
            {
                // A Reset answer must pair the incoming type with the same existing type; any
                // other pairing throws.
                throw new System.Exception("Attempting to reset a difference buff type");
            }
            buff.Reset(rounds);
        }

        private void AddInternal(BuffType type, int group, int rounds, int arg0, int arg1)
        {
            var buff = BattleSystem.BuffFactory.Get(type, rounds, arg0, arg1);
            buff.Group = group;
            AddInternal(buff);
        }

        private void AddInternal(BasicBuff buff)
        {
            _list.Add(buff);
            buff.Enable(_target);

            // Level-zero buffs always show their own effect. Among higher levels, only a strictly
            // higher level takes the slot. With a level-1 Reinforce showing, adding a level-2
            // ReinforceSuper hides the Reinforce effect and shows the new one, while a second
            // level-1 buff stays hidden. Effects are shown only when the target is a
            // MonoBehaviour.
            if (buff.EffectLevel == 0)
            {
                if (_target is MonoBehaviour runner)
                {
                    buff.ShowEffect(runner.transform);
                }
            }
            else if (_uniqueEffectBuff == null)
            {
                _uniqueEffectBuff = buff;
                if (_target is MonoBehaviour runner)
                {
                    _uniqueEffectBuff.ShowEffect(runner.transform);
                }
            }
            else if (buff.EffectLevel > _uniqueEffectBuff.EffectLevel)
            {
                _uniqueEffectBuff.HideEffect();
                _uniqueEffectBuff = buff;
                if (_target is MonoBehaviour runner)
                {
                    _uniqueEffectBuff.ShowEffect(runner.transform);
                }
            }
        }

        private void RemoveInternal(BasicBuff buff)
        {
            // The buff leaves the list first so the rescan below cannot pick it again. It returns
            // to the factory only after its effect has been hidden.
            _list.Remove(buff);
            buff.Disable(_target);

            if (buff.EffectLevel == 0)
            {
                buff.HideEffect();
            }
            else if (_uniqueEffectBuff == buff)
            {
                // A nonzero-level buff that is not in the slot was never shown and needs no
                // hiding. When the shown buff leaves, the rescan picks the highest remaining level
                // and keeps the earliest one on ties.
                buff.HideEffect();
                _uniqueEffectBuff = null;
                for (var i = 0; i < _list.Count; i++)
                {
                    var tmp = _list[i];
                    if (tmp.EffectLevel != 0)
                    {
                        if (_uniqueEffectBuff == null)
                        {
                            _uniqueEffectBuff = tmp;
                        }
                        else if (tmp.EffectLevel > _uniqueEffectBuff.EffectLevel)
                        {
                            _uniqueEffectBuff = tmp;
                        }
                    }
                }

                if (_uniqueEffectBuff != null)
                {
                    if (_target is MonoBehaviour runner)
                    {
                        _uniqueEffectBuff.ShowEffect(runner.transform);
                    }
                }
            }

            BattleSystem.BuffFactory.Recycle(buff);
        }

        public void Inherit(BuffList other)
        {
            foreach (var buff in other._list)
            {
                // Each copy starts as a blank pooled buff of the same type and receives the
                // source's state through CopyTo before it is enabled on this target. The other
                // list is left unchanged.
                var newBuff = BattleSystem.BuffFactory.Get(buff.Type, 0, 0, 0);
                buff.CopyTo(newBuff);
                AddInternal(newBuff);
            }
        }

        public void Trigger()
        {
            // Buffs that are no longer alive are removed instead of triggered. Iterating backward
            // keeps removals from skipping entries.
            for (var i = _list.Count - 1; i >= 0; i--)
            {
                var buff = _list[i];
                if (buff.Alive)
                {
                    buff.Trigger(_target);
                }
                else
                {
                    RemoveInternal(buff);
                }
            }
        }

        public void Clear()
        {
            for (var i = _list.Count - 1; i >= 0; i--)
            {
                RemoveInternal(_list[i]);
            }
        }
    }
}
