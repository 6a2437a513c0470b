/*
 * Tests the object pools. A GameObject pool made through the helper pre-spawns inactive copies,
 * hands them out active under the prefab's name, takes them back, and can be released or destroyed
 * through the manager. Unknown pool names only log errors, and a plain object pool calls
 * OnRecycled on its items. The first two tests unload the scene before they start.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PoolTests
{
    /// <summary>
    /// Counts OnRecycled calls so the last test can see when the pool makes them.
    /// </summary>
    class Counted : IPoolAble
    {
        public int recycled;
        public void OnRecycled() => recycled++;
    }

    [Fact]
    public void GameObjectPoolsPreSpawnAllocateRecycleReleaseAndDestroy()
    {
        EnginePlayer.Unload();
        var prefab = new GameObject("Block");
        GameObjectPool pool = GameObjectPoolManagerHelper.CreatePool(prefab, 2);
        var manager = Object.FindObjectOfType<GameObjectPoolManager>();
        Assert.Equal(2, pool.cacheStack.Count);
        Assert.All(pool.cacheStack, go => Assert.False(go.activeSelf));

        GameObject a = GameObjectPoolManagerHelper.Allocate("Block", new Vector3(1, 2));
        GameObject b = manager.Allocate("Block");
        GameObject c = pool.Allocate(new Vector3(3, 0), Quaternion.identity);
        Assert.True(a.activeSelf && b.activeSelf && c.activeSelf);
        Assert.Equal(new[] { "Block", "Block", "Block" }, new[] { a.name, b.name, c.name });
        Assert.Equal(2f, a.transform.position.y);
        // The cache held two copies, so the third allocation had to make a new one and leaves the
        // cache empty.
        Assert.Empty(pool.cacheStack);

        var parent = new GameObject("Elsewhere").transform;
        c.transform.SetParent(parent);
        a.Recycle2Pool();
        pool.Recycle(c);
        Assert.False(a.activeSelf);
        // Recycling takes c out from under the foreign parent. The next Allocate returns c rather
        // than a, so the last object recycled comes out first.
        Assert.NotEqual(parent, c.transform.parent);
        Assert.Same(c, manager.Allocate("Block"));

        manager.ReleasePool("Block");
        // Unity destroys objects at the end of a frame, so a compares equal to null only after the
        // frame. ReleasePool keeps the pool registered, while DestroyPool removes it.
        EnginePlayer.Frame();
        Assert.True(a == null);
        Assert.Same(pool, manager.GetPool("Block"));
        manager.DestroyPool("Block");
        Assert.Null(manager.GetPool("Block"));
        Assert.Null(manager.Allocate("Block"));
    }

    [Fact]
    public void AnUnknownPoolNameLogsAnError()
    {
        EnginePlayer.Unload();
        var manager = MonoSingletonProperty<GameObjectPoolManager>.Instance;
        string log = Play.Log(() =>
        {
            manager.ReleasePool("Nothing");
            manager.DestroyPool("Nothing");
            manager.Recycle(new GameObject("Stray"));
        });
        // Each of the three calls must write one line that starts with "Error:" and names the pool
        // or the object.
        Assert.Equal(3, log.Split('\n').Count(l => l.StartsWith("Error:") && (l.Contains("Nothing") || l.Contains("Stray"))));
    }

    [Fact]
    public void SafePoolsTellTheirObjectsWhenRecycled()
    {
        var pool = new SafeObjectPool<Counted>();
        pool.Spawn2Cache(1);
        Counted item = pool.Allocate();
        // OnRecycled has already run once by the time Allocate returns, and Recycle runs it again
        // before the same item comes back.
        Assert.Equal(1, item.recycled);
        pool.Recycle(item);
        Assert.Equal(2, item.recycled);
        Assert.Same(item, pool.Allocate());
    }
}
