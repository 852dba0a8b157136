/*
 * Preallocates Capacity items, keeping the live ones in the first Count slots and the free ones
 * after them. Next hands out the first free slot. Release shifts the later live items down one
 * slot and parks the released item at the end of the live range, so Next reuses it first. No items
 * are created after construction.
 */
using System.Collections.Generic;

namespace LorreNor.KingSwing
{
    public class Pool<T> where T : IPoolable, new()
    {
        private T[] mItems;
        private EqualityComparer<T> mComparer;
        public Pool(int capacity)
        {
            mItems = new T[capacity];
            for (int index = 0; index < capacity; index++)
                mItems[index] = new T();
            mComparer = EqualityComparer<T>.Default;
        }
        public T this[int index]
        {
            get
            {
                // Only live items can be read; free slots beyond Count throw.
                if (index < 0 || index >= Count)
                    throw new System.ArgumentOutOfRangeException("index");
                return mItems[index];
            }
        }
        public int Capacity { get { return mItems.Length; } }
        public int Count { get; private set; }

        public T Next()
        {
            if (Count >= Capacity)
                throw new System.InvalidOperationException("Pool is full");
            T item = mItems[Count];
            Count++;
            return item;
        }

        public void Release(T item)
        {
            if (item == null)
                throw new System.ArgumentNullException("item");

            int index = -1;
            // Only the live range is searched, so releasing a free or unknown item does nothing.
            for (int itemIndex = 0; itemIndex < Count; itemIndex++)
            {
                if (mComparer.Equals(mItems[itemIndex], item))
                {
                    index = itemIndex;
                    break;
                }
            }
            if (index > -1)
            {
                item.Release();
                Count--;
                // With Count 4 and the item at index 1, Count becomes 3, slots 2 and 3 move to 1
                // and 2, and the item lands in slot 3.
                System.Array.Copy(mItems, index + 1, mItems, index, Count - index);
                mItems[Count] = item;
            }
        }

        public void Clear()
        {
            for (int index = 0; index < Count; index++)
                mItems[index].Release();
            Count = 0;
        }

        public bool Contains(T item)
        {
            for (int index = 0; index < Count; index++)
            {
                if (mComparer.Equals(mItems[index], item))
                    return true;
            }
            return false;
        }
    }
}
