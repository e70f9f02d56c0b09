/*
 * Advances the GamePageBase on GamePage to its next task on click. If GamePage has no
 * GamePageBase, Start logs an error and clicks do nothing. This is a plain MonoBehaviour with no
 * child lock.
 */
using System;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Pages;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.FenvilorLib.Unity3D.Pages {
  public class UIButtonNextTask : MonoBehaviour {
    public GameObject GamePage;

    private GamePageBase _gamePageBase;
    
    protected virtual void Start() {
      _gamePageBase = GamePage.GetComponent<GamePageBase>();
      if (_gamePageBase == null) {
        Debug.LogError("Can not find game page under this GameObject:" + GamePage);
      }
    }

    protected virtual void OnClick() {
      if (_gamePageBase != null) {
        _gamePageBase.NextTask();
      }
    }
  }
}
