/*
 * Base of every page. A page is a GameObject that is active only while shown; the navigation
 * controller calls Enter and Leave. OnNavigatedTo runs as the page is shown, OnNavigatedToCompleted
 * on its first Update after that (so after its Start), and both OnNavigatedFrom calls as it is
 * hidden. Pop-ups are created as children of the page and kept in a stack, topmost last.
 */
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Popup;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Pages {
  public class PageBase : MonoBehaviour {
    private readonly List<PopUpBase> _popUps = new List<PopUpBase>();
    private bool _navigatedToPending;

    protected virtual void Awake() {
    }

    protected virtual void Start() {
    }

    protected virtual void Update() {
      if (_navigatedToPending) {
        _navigatedToPending = false;
        OnNavigatedToCompleted();
      }
    }

    public virtual void OnNavigatedTo(object arg) {
    }

    public virtual void OnNavigatedToCompleted() {
    }

    public virtual void OnNavigatedFrom() {
    }

    public virtual void OnNavigatedFromCompleted() {
    }

    public TextPopUp CreatePopUp() {
      return AddPopUp<TextPopUp>(ApplicationBase.Current.TextPopUpPrefab);
    }

    public InputPopUp CreateInputPopUp() {
      return AddPopUp<InputPopUp>(ApplicationBase.Current.InputPopUpPrefab);
    }

    public ImagePopUp CreateImagePopUp() {
      return AddPopUp<ImagePopUp>(ApplicationBase.Current.ImagePopUpPrefab);
    }

    public SimpleImagePopUp CreateSimpleImagePopUp(GameObject prefab) {
      return AddPopUp<SimpleImagePopUp>(prefab);
    }

    private T AddPopUp<T>(GameObject prefab) where T : PopUpBase {
      var popUp = NGUITools.AddChild(gameObject, prefab).GetComponent<T>();
      _popUps.Add(popUp);
      return popUp;
    }

    // Takes the topmost pop-up still alive off the stack, or returns null when none is open.
    internal PopUpBase PopPopUp() {
      _popUps.RemoveAll(popUp => popUp == null);
      if (_popUps.Count == 0) {
        return null;
      }
      var top = _popUps[_popUps.Count - 1];
      _popUps.RemoveAt(_popUps.Count - 1);
      return top;
    }

    internal void Enter() {
      gameObject.SetActive(true);
      OnNavigatedTo(null);
      _navigatedToPending = true;
    }

    internal void Leave() {
      _navigatedToPending = false;
      OnNavigatedFrom();
      gameObject.SetActive(false);
      OnNavigatedFromCompleted();
    }
  }
}
