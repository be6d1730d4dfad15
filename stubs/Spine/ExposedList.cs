// Stand-in for the Spine runtime's ExposedList<T>: a growable list whose backing array (Items) and Count
// are open to the caller, as the Spine callers index Items directly.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T>
    {
        public T[] Items;
        public int Count;

        public ExposedList() : this(4) { }
        public ExposedList(int capacity) { Items = new T[Math.Max(capacity, 0)]; }

        public void Add(T item)
        {
            if (Count == Items.Length) Array.Resize(ref Items, Math.Max(4, Items.Length * 2));
            Items[Count++] = item;
        }
        public void Clear(bool clearArray = true)
        {
            if (clearArray) Array.Clear(Items, 0, Items.Length);
            Count = 0;
        }
        /// <summary>Makes Count at least size, filling new places with default values.</summary>
        public void EnsureSize(int size)
        {
            if (size > Items.Length) Array.Resize(ref Items, Math.Max(size, Items.Length * 2));
            if (size > Count) Count = size;
        }
        public T[] ToArray() { T[] copy = new T[Count]; Array.Copy(Items, copy, Count); return copy; }

        public IEnumerator<T> GetEnumerator() { for (int i = 0; i < Count; i++) yield return Items[i]; }
    }
}
