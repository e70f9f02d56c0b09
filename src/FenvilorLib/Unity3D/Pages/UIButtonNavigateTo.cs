/*
 * Navigates to the PageBase on TargetPanel through the Click event, which the lockable base raises
 * on click or after a hold. The handler is subscribed before base.Start. If TargetPanel has no
 * PageBase, an error is logged and clicks do nothing.
 */
using System;
using Assets.FenvilorLib.Unity3D.Application;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.FenvilorLib.Unity3D.Pages {
  [ExecuteInEditMode]
  public class UIButtonNavigateTo : UIButtonNavigationBase {
    public GameObject TargetPanel;

    private PageBase _pageBase;
    
    protected override void Start() {
      _pageBase = TargetPanel.GetComponent<PageBase>();
      if (_pageBase == null) {
        Debug.LogError("Can not find page under this GameObject:" + TargetPanel);
      }
      Click += (sender, args) => {
        if (_pageBase != null) {
          if (LoadTypyDefault) {
            ApplicationBase.NavigationController.NavitageTo(_pageBase, ApplicationBase.Current.LoadTypeBase);
          } else {
            ApplicationBase.NavigationController.NavitageTo(_pageBase, LoadTypy);
          }
        }
      };
      base.Start();
    }
  }
}
