/*
 * A serializable, growable wrapper around a plain array. Add grows the backing array by one slot
 * on each call. Remove builds a new array one shorter. Both copy every element and replace the
 * array reference.
 */
using System;
using UnityEngine;

namespace Malee
{
    [Serializable]
    public abstract class ReorderableArray<T>
    {
        public ReorderableArray() : this(0)
        {
        }
        [SerializeField]
        private int id;
        [SerializeField]
        private T[] array = new T[0];

        public ReorderableArray(int length)
        {
            array = new T[length];
        }

        public T this[int index]
        {
            get { return array[index]; }
            set { array[index] = value; }
        }

        public int Length
        {
            get { return array.Length; }
        }

        /// <summary>
        /// Returns the live backing array, so writes through it change this instance. A reference
        /// taken before Add or Remove still points at the old, replaced array afterwards.
        /// </summary>
        public T[] Array
        {
            get {return array;}
        }

        public void Add(T value)
        {
            System.Array.Resize(ref array, array.Length + 1);
            array[array.Length - 1] = value;
        }

        public void Remove(T value)
        {
            // Only the first match is removed. If the value is absent, IndexOf returns -1 and
            // nothing changes.
            int index = System.Array.IndexOf(array, value);
            if (index >= 0)
            {
                int length = array.Length;
                T[] arrayNew = new T[length - 1];
                // Example: removing b from [a, b, c] gives index 1. This copy takes a, and the
                // next copies one element (3 - 2), starting at c, into slot 1, giving [a, c].
                System.Array.Copy(array, arrayNew, index);
                System.Array.Copy(array, index + 1, arrayNew, index, length - (index + 1));

                array = arrayNew;
            }
        }
    }
}
