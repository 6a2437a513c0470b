/*
 * Pools instances of one prefab under a root transform, keeping cached objects inactive and
 * activating them only when handed out; the base pool's stack holds the cache, and a delegate
 * factory builds new instances.
 */
using UnityEngine;
public class GameObjectPool : ObjectPool<GameObject>
{
	protected GameObject prefab;
	protected Transform root;
	public GameObjectPool(GameObject prefab, Transform root)
	{
		this.prefab = prefab;
		this.root = root;
		factory = new CustomObjectFactory<GameObject>(FactoryMethod);
	}
	private GameObject FactoryMethod()
	{
		// New instances start inactive and take the prefab's name, which the pool manager later
		// uses to find this pool when the object is recycled.
		GameObject go = GameObject.Instantiate<GameObject>(prefab, root);
		go.SetActive(false);
		go.name = prefab.name;
		return go;
	}
	public override GameObject Allocate()
	{
		GameObject go = base.Allocate();
		go.SetActive(true);
		return go;
	}
	public GameObject Allocate(Vector3 pos, Quaternion rotation)
	{
		GameObject go = base.Allocate();
		go.transform.position = pos;
		go.transform.rotation = rotation;
		go.SetActive(true);
		return go;
	}
	public override void Recycle(GameObject obj)
	{
		base.Recycle(obj);
		if (obj.transform.parent != root)
		{
			obj.transform.SetParent(root, false);
		}
		obj.SetActive(false);
	}
	public override void Release()
	{
		while (cacheStack.Count != 0)
		{
			GameObject.Destroy(cacheStack.Pop());
		}
	}
}
