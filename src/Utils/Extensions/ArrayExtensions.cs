using System;

namespace EyeSim.Utils.Extensions
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// The items from start up to, not including, end; e.g. Slice(2, 5) gives three items.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The range lies outside the array.</exception>
        public static T[] Slice<T>(this T[] array, int start, int end)
        {
            if (start < 0 || start > array.Length)
                throw new ArgumentOutOfRangeException(nameof(start), start, $"Start must lie within 0..{array.Length}.");
            if (end < start || end > array.Length)
                throw new ArgumentOutOfRangeException(nameof(end), end, $"End must lie within {start}..{array.Length}.");

            T[] slice = new T[end - start];
            Array.Copy(array, start, slice, 0, slice.Length);
            return slice;
        }

        // The items from start to the end of the array.
        public static T[] Slice<T>(this T[] array, int start)
        {
            return Slice(array, start, array.Length);
        }
    }
}
