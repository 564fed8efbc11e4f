/*
 * Recycles PoolElement objects per concrete type: Pop reuses the last pushed object or constructs
 * one, then marks it in use and calls Reset; Push marks it free, calls OnEnterPool and stacks it.
 * Each ObjectPool<T> keeps its own static stack and count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Utility
{
	public abstract class PoolElement
    {
        public bool bIsInUse;
		public abstract void Reset();
		public abstract void OnEnterPool();
    }

	public static class ObjectPool<T> where T : PoolElement, new()
	{
		static Stack<T> pool = new Stack<T>();
		static int totalCreated = 0;

		public static int GetTotalCreated()
		{
			return totalCreated;
		}

		public static int GetSize()
		{
			return pool.Count;
		}
		
		public static void Push(T obj)
		{
            obj.bIsInUse = false;
			obj.OnEnterPool();
			pool.Push(obj);
		}
		
		public static T Pop()
		{
			T Element;
			if (pool.Count > 0)
			{
				Element = pool.Pop();
			}
			else
			{
				Element = new T();
				// Counts constructions only; reused objects add nothing.
				totalCreated++;
			}

            Element.bIsInUse = true;
			Element.Reset();
			return Element;
		}
	}
}
