/*
 * Contract for one pop-up source queued by NotifyManager: it reports whether it has something to
 * show, shows it, and raises PopUpClosedEvent when closed. Priority orders the sources, and Status
 * marks optional ones.
 */
using System;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Popup {
  public abstract class NotifyHelperBase {
    protected NotifyHelperBase() {
    }
    public abstract void Init();
    public abstract bool ShowPopUp();
    public event Action PopUpClosedEvent;

    public int Priority {
      get; set;
    }
    public NotifyStatus Status {
      get; set;
    }

    protected virtual void OnPopUpClosedEvent() {
      Action handler = PopUpClosedEvent;
      if (handler != null) { handler(); }
    }

    public abstract bool NeedShowPopUp { get; }

    public abstract void UnloadResoursesIfNotShowed();
  }
}
