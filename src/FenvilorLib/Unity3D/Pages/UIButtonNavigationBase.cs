/*
 * Gives lockable buttons a choice between the application's default page load type and the
 * per-button LoadTypy.
 */
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Pages;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Pages {
  public class UIButtonNavigationBase : UIButtonLockable {
    public bool LoadTypyDefault = true;
    [HideInInspector] public ApplicationBase.LoadPage LoadTypy;
  }
}
