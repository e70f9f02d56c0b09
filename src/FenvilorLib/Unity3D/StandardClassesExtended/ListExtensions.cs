/*
 * Shuffles a list in place. Random.Range's int form excludes its top, so i + 1 lets an item stay
 * where it is, and a list with fewer than two items is left untouched.
 */
using System.Collections.Generic;

namespace Assets.FenvilorLib.Unity3D.StandardClassesExtended {
  public static class ListExtensions {
    // Fisher-Yates, in place, drawing from UnityEngine.Random.
    public static void Shuffle<T>(this IList<T> list) {
      for (var i = list.Count - 1; i > 0; i--) {
        var j = UnityEngine.Random.Range(0, i + 1);
        var item = list[i];
        list[i] = list[j];
        list[j] = item;
      }
    }
  }
}
