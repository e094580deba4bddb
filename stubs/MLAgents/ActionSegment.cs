// Stand-in for ML-Agents' ActionSegment<T> (Unity.MLAgents.Actuators): a window on an action array, read and written by index.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.MLAgents.Actuators
{
    public readonly struct ActionSegment<T> : IEnumerable<T> where T : struct
    {
        public static ActionSegment<T> Empty = new ActionSegment<T>(System.Array.Empty<T>(), 0, 0);

        public readonly int Offset;
        public readonly int Length;
        public readonly T[] Array;

        public ActionSegment(T[] actionArray) : this(actionArray, 0, actionArray?.Length ?? 0) { }

        public ActionSegment(T[] actionArray, int offset, int length)
        {
            if (actionArray == null) actionArray = System.Array.Empty<T>();
            if (offset < 0 || length < 0 || offset + length > actionArray.Length)
                throw new ArgumentOutOfRangeException(nameof(length), "The segment lies outside its array.");
            Array = actionArray;
            Offset = offset;
            Length = length;
        }

        public T this[int index]
        {
            get
            {
                Check(index);
                return Array[Offset + index];
            }
            set
            {
                Check(index);
                Array[Offset + index] = value;
            }
        }

        private void Check(int index)
        {
            if (index < 0 || index >= Length)
                throw new IndexOutOfRangeException($"Index out of bounds, expected a number between 0 and {Length - 1}");
        }

        public void Clear()
        {
            if (Length > 0) System.Array.Clear(Array, Offset, Length);
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Length; i++) yield return Array[Offset + i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
