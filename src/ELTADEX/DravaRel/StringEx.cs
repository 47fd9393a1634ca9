/*
 * Joins strings with a separator, dropping null and empty entries; the array and range overloads
 * both funnel into the enumerable overload.
 */
using System.Collections.Generic;
using System.Linq;

namespace ELTADEX.DravaRel {
  public static class StringEx {
    public static string JoinNonEmpty(string separator, params string[] value) {
      return JoinNonEmpty(separator, (IEnumerable<string>)value);
    }
    
    public static string JoinNonEmpty(string separator, string[] value, int startIndex, int count) {
      // Skip and Take clamp out-of-range startIndex or count instead of throwing, so the range may
      // hold fewer items.
      return JoinNonEmpty(separator, value.Skip(startIndex).Take(count));
    }
    
    public static string JoinNonEmpty(string separator, IEnumerable<string> values) {
      return string.Join(separator, values.Where(s => !string.IsNullOrEmpty(s)));
    }
  }
}
