/*
 * A binary min-heap stored in a growable array. Push appends the item at the end and swaps it up
 * toward index 0 while it compares smaller than its parent. Pop takes the root, moves the last
 * item into its place and swaps it down toward its smaller child. The comparison takes both items
 * by ref.
 */
using System;

namespace SelmeTix.Algorithm
{
    public delegate int RefComparison<T>(ref T a, ref T b);

    /// <summary>
    /// A binary min-heap; Peak is the smallest item by the comparison, returned by reference.
    /// </summary>
    public class PriorityQueue<T>
    {
        private readonly RefComparison<T> _compare;
        private T[] _items;
        private int _count;

        public PriorityQueue(RefComparison<T> compare) : this(16, compare)
        {
        }

        public PriorityQueue(int initSize, RefComparison<T> compare)
        {
            // The array never has zero length, so the doubling in Push always grows it; 0 * 2
            // would stay 0.
            _items = new T[Math.Max(initSize, 1)];
            _compare = compare;
        }

        public int Count => _count;

        public ref T Peak => ref _items[0];

        public void Push(T item)
        {
            if (_count == _items.Length)
            {
                Array.Resize(ref _items, _count * 2);
            }

            int i = _count++;
            _items[i] = item;
            while (i > 0)
            {
                // The children of i sit at 2i+1 and 2i+2, so index 4's parent is (4-1)/2 = 1.
                int parent = (i - 1) / 2;
                // Equal items stop the climb, so an item never rises past an equal one.
                if (_compare(ref _items[i], ref _items[parent]) >= 0)
                {
                    break;
                }

                (_items[i], _items[parent]) = (_items[parent], _items[i]);
                i = parent;
            }
        }

        public T Pop()
        {
            T top = _items[0];
            _items[0] = _items[--_count];
            // Clears the vacated slot so the array drops its reference to the moved item.
            _items[_count] = default;

            int i = 0;
            while (true)
            {
                int least = i;
                int left = i * 2 + 1;
                int right = left + 1;
                if (left < _count && _compare(ref _items[left], ref _items[least]) < 0)
                {
                    least = left;
                }
                if (right < _count && _compare(ref _items[right], ref _items[least]) < 0)
                {
                    least = right;
                }
                if (least == i)
                {
                    break;
                }

                (_items[i], _items[least]) = (_items[least], _items[i]);
                i = least;
            }

            return top;
        }

        public void Clear()
        {
            Array.Clear(_items, 0, _count);
            _count = 0;
        }
    }
}
