/*
 * The more-games list: Init adds one ItemPrefab copy to ItemsList for each of the maker's other
 * apps, labelled with its short name; a click opens that app's store page (full or free version).
 * ItemPrefab needs a collider on its root and a UILabel in it.
 */
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.MoreGames {
  public class UIMoreGames : MonoBehaviour {
    public UIItemsList ItemsList;
    public GameObject ItemPrefab;

    public void Init(bool fullVersions) {
      var nativePlugin = new NativePluginFactory().GetNativePlugin();
      foreach (var app in AppData.GetAllApps()) {
        if (app.ShortName == ApplicationBase.Current.ShortName) {
          continue;
        }
        var id = fullVersions ? AppData.GetFullVersionId(app.ShortName) : AppData.GetFreeVersionId(app.ShortName);
        var item = NGUITools.AddChild(ItemsList.gameObject, ItemPrefab);
        item.name = app.ShortName;
        item.GetComponentInChildren<UILabel>().text = app.ShortName;
        item.AddComponent<UIButtonSimple>().Click += (sender, args) => nativePlugin.ShowOtherApp(id);
      }
    }
  }
}
