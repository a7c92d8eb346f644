/*
 * Check GameObjectPool: the constructor makes its batch up front, and pop returns the newest
 * object first. An empty pool makes another full batch and pops the last of it. A pushed object is
 * the next one popped. Parallel test runs are off for the whole assembly.
 */
using System.Collections.Generic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameObjectPoolTests
{
    [Fact]
    public void PopsWhatWasMadeUpFrontThenMakesAnotherBatchWhenEmpty()
    {
        List<object> made = new List<object>();
        GameObjectPool<object> pool = new GameObjectPool<object>(2, () => { object o = new object(); made.Add(o); return o; });
        Assert.Equal(2, made.Count);

        Assert.Same(made[1], pool.pop());
        Assert.Same(made[0], pool.pop());
        Assert.Equal(2, made.Count);

        object next = pool.pop();
        Assert.Equal(4, made.Count);
        Assert.Same(made[3], next);
    }

    [Fact]
    public void PushedObjectPopsAgain()
    {
        GameObjectPool<object> pool = new GameObjectPool<object>(1, () => new object());
        object pushed = new object();
        pool.push(pushed);
        Assert.Same(pushed, pool.pop());
    }
}
