// Stands in for UnityEngine.Animator and AnimationEvent. Nothing plays: the Animator holds the last
// state it was given (SetTrigger keeps nothing); state names hash with a stable string hash. Leaves out
// parameters, layers, speed and the rest.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public int LastState { get; private set; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = 23;
                foreach (char c in name)
                {
                    hash = hash * 31 + c;
                }
                return hash;
            }
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            LastState = stateNameHash;
        }

        public void SetTrigger(int id)
        {
        }
    }

    public sealed class AnimationEvent
    {
        public float floatParameter { get; set; }
    }
}
