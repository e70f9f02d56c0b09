/*
 * Base of every pop-up. A page keeps its open pop-ups in a stack; the navigation controller closes
 * the topmost one on back: Close hides it (subclasses animate first) and then calls onComplete,
 * after which the pop-up is destroyed and ClosedEvent is raised. AnimateOpenClose is shared by all
 * pop-ups.
 */
using System;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Popup {
  public class PopUpBase : MonoBehaviour {
    public static bool AnimateOpenClose = true;

    public UIWidget Background;

    public event Action ClosedEvent;

    protected virtual void Awake() {
    }

    protected virtual void Update() {
    }

    public virtual void Close(Action onComplete = null) {
      gameObject.SetActive(false);
      if (onComplete != null) {
        onComplete();
      }
    }

    internal void OnClosed() {
      Destroy(gameObject);
      var handler = ClosedEvent;
      if (handler != null) {
        handler();
      }
    }
  }
}
