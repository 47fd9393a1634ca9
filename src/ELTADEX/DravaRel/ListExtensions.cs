using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ELTADEX.DravaRel {
  /// <summary>
  /// Binary search over any sorted IList&lt;T&gt;, with the same return convention as
  /// Array.BinarySearch.
  /// </summary>
  public static class ListExtensions {
    /// <summary>
    /// Returns the index of the specified object in a sorted IList&lt;T&gt;, or its two's complement [¬i] if the
    /// object could not be found.
    /// </summary>
    /// <typeparam name="T">The type of the element in the list.</typeparam>
    /// <param name="list">The sorted list that will be searched.</param>
    /// <param name="value">The element that will be found in the list.</param>
    /// <returns>Index of the object in the list, or its two's complement if not contained in the list</returns>
    /// <exception cref="ArgumentNullException">Parameter <paramref name="list"/> is <b>null</b>.</exception>
    public static int BinarySearch<T>(this IList<T> list, T value) {
      if (list == null) throw new ArgumentNullException("list");
      return BinarySearch(list, 0, list.Count, value);
    }

    /// <summary>
    /// Returns the index of the specified object in the specified range of a sorted IList&lt;T&gt;, or its
    /// two's complement [¬i] if the object could not be found.
    /// </summary>
    /// <typeparam name="T">The type of the elements of <paramref name="list"/></typeparam>
    /// <param name="list">The sorted list that will be searched.</param>
    /// <param name="index">The starting index of the range in <paramref name="list"/> to be searched.</param>
    /// <param name="length">The length of the range in <paramref name="list"/> to be searched.</param>
    /// <param name="value">The element that will be found in the list.</param>
    /// <returns>Index of the object in the list, or its two's complement if not contained in the list</returns>
    /// <exception cref="ArgumentNullException">Parameter <paramref name="list"/> is <b>null</b>.</exception>
    /// <exception cref="ArgumentOutOfRangeException">Parameter <paramref name="index"/> or <paramref name="length"/>
    /// is <b>negative</b>.</exception>
    /// <exception cref="ArgumentException">Ranges <paramref name="index"/> + <paramref name="length"/> exceeds the
    /// length of <paramref name="list"/>.</exception>
    public static int BinarySearch<T>(this IList<T> list, int index, int length, T value) {
      return BinarySearch(list, index, length, value, Comparer<T>.Default);
    }

    /// <summary>
    /// Returns the index of the specified object in the specified range of a sorted IList&lt;T&gt;, or its
    /// two's complement [¬i] if the object could not be found.
    /// </summary>
    /// <typeparam name="T">The type of the elements of <paramref name="list"/></typeparam>
    /// <param name="list">The sorted list that will be searched.</param>
    /// <param name="index">The starting index of the range in <paramref name="list"/> to be searched.</param>
    /// <param name="length">The length of the range in <paramref name="list"/> to be searched.</param>
    /// <param name="value">The element that will be found in the list.</param>
    /// <param name="comparer">Comparer to use to determine order in list</param>
    /// <returns>Index of the object in the list, or its two's complement if not contained in the list</returns>
    /// <exception cref="ArgumentNullException">Parameter <paramref name="list"/> is <b>null</b>.</exception>
    /// <exception cref="ArgumentOutOfRangeException">Parameter <paramref name="index"/> or <paramref name="length"/>
    /// is <b>negative</b>.</exception>
    /// <exception cref="ArgumentException">Ranges <paramref name="index"/> + <paramref name="length"/> exceeds the
    /// length of <paramref name="list"/>.</exception>
    public static int BinarySearch<T>(
      this IList<T> list, int index, int length, T value, IComparer<T> comparer
    ) {
      if (list == null) throw new ArgumentNullException("list");
      // The exception names whichever argument is negative, checking index first.
      if (index < 0 || length < 0) throw new ArgumentOutOfRangeException(index < 0 ? "index" : "length");
      // Written as a subtraction so that index + length cannot overflow.
      if (list.Count - index < length) throw new ArgumentException();
      int lo = index;
      // hi is inclusive. With length 0 it is index - 1, so the loop is skipped and the result is
      // ~index.
      int hi = index + length - 1;
      while (lo <= hi) {
        // The midpoint is taken without adding lo and hi, so large indices cannot overflow.
        int i = lo + ((hi - lo) >> 1);
        int order = comparer.Compare(list[i], value);
        // With duplicates, any matching index may be returned, not necessarily the first.
        if (order == 0) return i;
        if (order < 0) lo = i + 1;
        else hi = i - 1;
      }
      // A miss returns the complement of the insertion point. For example, searching {1, 3, 5} for
      // 4 ends with lo = 2 and returns -3, and ~(-3) = 2.
      return ~lo;
    }
  }
}
