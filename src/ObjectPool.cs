/*
 * Provides a stack-based object pool that reuses recycled instances before asking a factory for
 * new ones, plus two factories: one calling a parameterless constructor and one wrapping a
 * delegate. Subclasses must set factory before the cache can run empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
public interface IObjectFactory<T>
{
	/// <summary>
	/// 创建一个T类型实例
	/// </summary>
	T Create();
}
/// <summary>
/// 用于创建T类型实例
/// </summary>
public class DefaultObjectFactory<T> : IObjectFactory<T>
	where T : new()
{
	public T Create()
	{
		return new T();
	}
}
/// <summary>
/// 可以自定义创建T类型实例的工厂
/// </summary>
public class CustomObjectFactory<T> : IObjectFactory<T>
{
	protected Func<T> factoryMethod;

	public CustomObjectFactory(Func<T> factoryMethod)
	{
		this.factoryMethod = factoryMethod;
	}
	public T Create()
	{
		return factoryMethod();
	}
}

//简易的一个泛型回收池，释放池里面的对象
public class ObjectPool<T>
{
	protected IObjectFactory<T> factory;
	/// <summary>
	/// 缓存堆栈
	/// </summary>
	public Stack<T> cacheStack = new Stack<T>();
	/// <summary>
	/// 分配一个对象
	/// 先判断缓存池里有没有对象
	/// 如果有，则取出。
	/// 如果没有，则创建一个新的
	/// </summary>
	public virtual T Allocate()
	{
		// The most recently recycled object is handed out first.
		return cacheStack.Count == 0 ? factory.Create() : cacheStack.Pop();
	}

	//回收对象
	/// <summary>
	/// 把对象塞入缓存池
	/// </summary>
	public virtual void Recycle(T obj)
	{
		cacheStack.Push(obj);
	}
	/// <summary>
	/// 提前在池子里创建一定数量的游戏对象
	/// </summary>
	public void Spawn2Cache(int count)
	{
		// With an empty cache and count 3, three objects are created and then all pushed back,
		// leaving three cached; objects already cached are reused first, and a negative count
		// throws when the array is created.
		T[] temps = new T[count];
		for (int i = 0; i < count; i++)
		{
			temps[i] = Allocate();
		}
		for (int i = 0; i < count; i++)
		{
			Recycle(temps[i]);
		}
	}

	public virtual void Release()
	{
	}
}

public class SafeObjectPool<T> : ObjectPool<T>
where T : IPoolAble, new()
{
	public SafeObjectPool()
	{
		factory = new DefaultObjectFactory<T>();
	}
	public override void Recycle(T obj)
	{
		base.Recycle(obj);
		obj.OnRecycled();
	}
}
