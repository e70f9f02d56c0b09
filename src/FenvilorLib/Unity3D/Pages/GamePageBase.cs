/*
 * Base of the pages that step through tasks with next and previous buttons (UIButtonNextTask,
 * UIButtonPrevTask). NextButton and PrevButton are those buttons' GameObjects.
 */
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Pages {
  public abstract class GamePageBase : PageBase {
    public GameObject NextButton;
    public GameObject PrevButton;

    public abstract void NextTask();

    public abstract void PrevTask();
  }
}
