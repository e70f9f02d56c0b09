/*
 * Base button that turns Unity's OnClick message into a Click event, so other code can subscribe
 * without subclassing. Subclasses call HandleUsersAction to raise Click from other triggers, as
 * the lockable button does after a hold.
 */
using System;
using Assets.FenvilorLib.Unity3D.Application;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Pages {
  public class UIButtonSimple : MonoBehaviour {
    /// <summary>
    /// Events for this element. Can be used by inherited classes.
    /// </summary>
    public event EventHandler Click;

    /// <summary>
    /// Handles Unity3D OnClick. Can be overriden.
    /// </summary>
    protected virtual void OnClick() {
      HandleUsersAction();
    }

    /// <summary>
    /// Handles Unity3D OnPress. Can be overriden.
    /// </summary>
    /// <param name="isDown"></param>
    protected virtual void OnPress(bool isDown) {
    }
    
    /// <summary>
    /// Handles Unity3D OnDisable. Can be overriden.
    /// </summary>
    protected virtual void OnDisable() {
    }

    /// <summary>
    /// Handles user action. Can be overriden and called from OnClick.
    /// </summary>
    protected virtual void HandleUsersAction() {
      // With no subscribers nothing is raised.
      if (Click != null) {
        Click(this, EventArgs.Empty);
      }
    }
  }
}
