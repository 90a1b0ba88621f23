/*
 * A stack-based object pool. Fetch reuses the most recently inserted item, or creates a new T when
 * the pool is empty. Insert keeps items only while the optional cap allows, and a cap of 0 means
 * unlimited.
 */
using System;
using System.Collections.Generic;

namespace Bismuth.Framework.Particles
{
    public class Pool<T>
        where T : new()
    {
        private int _maxSize;
        private Stack<T> _stack = new Stack<T>();

        public Pool()
        {
        }

        public Pool(int size)
            : this(size, 0)
        {
        }

        /// <summary>
        /// Prefills the pool with size new items; this count is not limited by maxSize.
        /// </summary>
        public Pool(int size, int maxSize)
        {
            _maxSize = maxSize;

            for (var i = 0; i < size; i++)
                _stack.Push(new T());
        }

        public T Fetch()
        {
            if (_stack.Count > 0)
                return _stack.Pop();

            return new T();
        }

        public void Insert(T item)
        {
            // Once the cap is reached, the item is simply dropped; for example, with maxSize 2 and
            // two items stored, a third Insert keeps nothing.
            if (_maxSize == 0 || _stack.Count < _maxSize)
                _stack.Push(item);
        }

        public void Clear()
        {
            _stack.Clear();
        }
    }
}
