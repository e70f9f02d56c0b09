using System.Collections.Generic;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.StandardClassesExtended {
  public static class GameObjectExtensions {
    // Destroys every child (the usual deferred Destroy: they go at the end of the frame).
    public static void RemoveAllChild(this GameObject gameObject) {
      var children = new List<GameObject>();
      var parent = gameObject.transform;
      for (var i = 0; i < parent.childCount; i++) {
        children.Add(parent.GetChild(i).gameObject);
      }
      foreach (var child in children) {
        Object.Destroy(child);
      }
    }
  }
}
