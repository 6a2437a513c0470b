/*
 * Keeps one pool per prefab name under this component's transform and routes allocate, recycle,
 * release and destroy calls to the pool whose key matches. Recycling finds the pool by the
 * object's own name, so it depends on pooled instances keeping the prefab name set at creation. A
 * static helper class forwards to the shared manager instance and adds positioning and parenting.
 */
using System.Collections.Generic;
using UnityEngine;
public class GameObjectPoolManager : MonoBehaviour
{

	Dictionary<string, GameObjectPool> poolDict = new Dictionary<string, GameObjectPool>();
	public GameObject Allocate(string poolName)
	{
		GameObjectPool pool = null;
		return poolDict.TryGetValue(poolName, out pool) ? pool.Allocate() : null;
	}
	public void Recycle(GameObject go)
	{
		GameObjectPool pool = null;
		// If a pooled object has been renamed, this lookup fails: the error is logged and the
		// object stays active and outside any cache.
		if (poolDict.TryGetValue(go.name, out pool))
		{
			pool.Recycle(go);
		}
		else
		{
			Debug.LogError("没有找到池:" + go.name);
		}
	}
	public GameObjectPool GetPool(string poolName)
	{
		GameObjectPool pool = null;
		return poolDict.TryGetValue(poolName, out pool) ? pool : null;
	}
	/// <summary>
	/// Destroys only the idle cached objects and keeps the pool registered, so later allocations
	/// create new instances.
	/// </summary>
	public void ReleasePool(string poolName)
	{
		GameObjectPool pool = null;
		if (poolDict.TryGetValue(poolName, out pool))
		{
			pool.Release();
		}
		else
		{
			Debug.LogError("没有找到池:" + poolName);
		}
	}
	public GameObjectPool CreatePool(GameObject prefab, int count)
	{
		// Each pool gets its own empty root object named after the prefab, parented under the
		// manager without keeping world position.
		Transform root = new GameObject().transform;
		root.name = prefab.name;
		root.SetParent(transform, false);
		GameObjectPool pool = new GameObjectPool(prefab, root);
		// Dictionary.Add throws if a pool with this prefab name already exists.
		poolDict.Add(prefab.name, pool);
		pool.Spawn2Cache(count);
		return pool;
	}
	public void DestroyPool(string poolName)
	{
		GameObjectPool pool = null;
		if (poolDict.TryGetValue(poolName, out pool))
		{
			pool.Release();
			poolDict.Remove(poolName);
		}
		else
		{
			Debug.LogError("没有找到池:" + poolName);
		}
	}
}
public static class GameObjectPoolManagerHelper
{
	public static GameObjectPool CreatePool(GameObject prefab, int count)
	{
		return MonoSingletonProperty<GameObjectPoolManager>.Instance.CreatePool(prefab, count);
	}
	public static void Recycle2Pool(this GameObject go)
	{
		MonoSingletonProperty<GameObjectPoolManager>.Instance.Recycle(go);
	}
	public static GameObject Allocate(string poolName, Vector3 position, Quaternion rotation, Transform parent)
	{
		GameObject go = MonoSingletonProperty<GameObjectPoolManager>.Instance.Allocate(poolName);
		go.transform.position = position;
		go.transform.rotation = rotation;
		// worldPositionStays is true, so the position and rotation just set survive the
		// reparenting.
		go.transform.SetParent(parent, true);
		return go;
	}
	public static GameObject Allocate(string poolName, Vector3 position, Quaternion rotation)
	{
		GameObject go = MonoSingletonProperty<GameObjectPoolManager>.Instance.Allocate(poolName);
		go.transform.position = position;
		go.transform.rotation = rotation;
		return go;
	}
	public static GameObject Allocate(string poolName, Vector3 position)
	{
		GameObject go = MonoSingletonProperty<GameObjectPoolManager>.Instance.Allocate(poolName);
		go.transform.position = position;
		return go;
	}
	public static GameObject Allocate(string poolName)
	{
		return MonoSingletonProperty<GameObjectPoolManager>.Instance.Allocate(poolName);
	}
	public static GameObject Allocate(string poolName, Transform parent, bool worldPositionStays = true)
	{
		GameObject obj = MonoSingletonProperty<GameObjectPoolManager>.Instance.Allocate(poolName);
		// Only this overload checks for the null that an unknown pool name produces; it logs and
		// returns null instead of reparenting.
		if (obj == null)
		{
			Debug.LogError("获取池对象失败：" + poolName);
			return null;
		}
		obj.transform.SetParent(parent, worldPositionStays);
		return obj;
	}
}
