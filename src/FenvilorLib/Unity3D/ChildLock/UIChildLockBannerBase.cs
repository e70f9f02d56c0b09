/*
 * Contract shared by the balloon and header child-lock banners: show for a button, reattach,
 * restart, and begin hiding when finished.
 */
using Assets.FenvilorLib.Unity3D.Pages;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.ChildLock
{
    public abstract class UIChildLockBannerBase : MonoBehaviour
    {
        public abstract void Show( UIButtonLockable button );

        public abstract void Reattach(UIButtonLockable button);

        public abstract void Restart( UIButtonLockable button );

        public abstract void Finish();
    }
}
