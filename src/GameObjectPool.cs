/*
 * Reuses objects from a stack: the constructor prefills count objects from the factory, pop adds
 * another count when empty, and push returns objects for reuse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameObjectPool<T> where T : class
{
	public delegate T Func();

	private short count;
    private Func create_fn;
    private Stack<T> objects;

    public GameObjectPool(short count, Func fn)
    {
		this.count = count;
        create_fn = fn;
        objects = new Stack<T>(this.count);

        allocate();
    }

    private void allocate()
    {
		for (int i = 0; i < count; i++)
		{
            objects.Push(create_fn());
		}
    }

    public T pop()
    {
        // With count 0, allocate adds nothing, so Pop throws on the empty stack.
        if (this.objects.Count <= 0)
        {
            allocate();
        }
        
        return objects.Pop();
    }

    public void push(T obj)
    {
        this.objects.Push(obj);
    }
}
