namespace SelmeTix.Algorithm
{
    public interface IGenericPool<T>
    {
        T Get();

        bool Recycle(T item);
    }

    /// <summary>
    /// Pools plain objects of one implementation behind their base type.
    /// </summary>
    public class GenericPool<TImpl, TBase> : Pool<TBase>, IGenericPool<TBase> where TImpl : TBase, new()
    {
        protected override TBase CreateInstance()
        {
            return new TImpl();
        }

        protected override void DestroyInstance(TBase inst)
        {
        }
    }
}
