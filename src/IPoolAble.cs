/// <summary>
/// An object that SafeObjectPool can hold; it is told when it goes back into the pool.
/// </summary>
public interface IPoolAble
{
    void OnRecycled();
}
