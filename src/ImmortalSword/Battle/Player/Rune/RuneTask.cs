/*
 * Base for rune tasks, with hooks for when the task is added (OncePassiveTask), each round
 * (RoundPassiveTask), each cast (MainTask, a coroutine) and release (OnRelease). RunMain starts
 * MainTask on the Timer and calls done with this task after it finishes, which is how RuneEntity
 * counts completions.
 */
using System;
using System.Collections;
using SelmeTix.Time;
using SelmeTix.Unity;

namespace ImmortalSword.Battle.Player.Rune
{
    public class RuneTask
    {
        protected readonly RuneEntity Entity;
        protected readonly TaskInfo Info;
        protected int PersistRounds => Info.PersistRounds;
        
        private YieldWaitSeconds _wait;
        
        
        protected RuneTask(RuneEntity entity, TaskInfo info)
        {
            Entity = entity;
            Info = info;
        }

        public void Release()
        {
            OnRelease();
        }

        protected virtual void OnRelease() { }
        
        public void RunOncePassive()
        {
            OncePassiveTask();
        }

        protected virtual void OncePassiveTask() { }
        
        public void RunRoundPassive()
        {
            RoundPassiveTask();
        }

        protected virtual void RoundPassiveTask() { }

        protected IEnumerator Wait(float seconds)
        {
            // One YieldWaitSeconds is kept per task and reset on later calls, so waiting does not
            // allocate each time.
            if (_wait == null)
                _wait = new YieldWaitSeconds(seconds, false);
            else
                _wait.Reset(seconds, false);
            yield return _wait;
        }
        
        public void RunMain(Action<RuneTask> done)
        {
            Timer.SetCoroutine(MainTaskCoroutine(done));
        }

        private IEnumerator MainTaskCoroutine(Action<RuneTask> done)
        {
            yield return MainTask();
            done(this);
        }

        protected virtual IEnumerator MainTask()
        {
            yield break;
        }
    }
}
