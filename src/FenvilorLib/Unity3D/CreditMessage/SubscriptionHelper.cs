/*
 * Notification helper that always asks to be shown; its "popup" is only a native subscription
 * status check, and it reports itself as shown.
 */
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Popup;

namespace Assets.FenvilorLib.Unity3D.CreditMessage
{
    public class SubscriptionHelper : NotifyHelperBase
    {
        public override void Init()
        {
        }

        public override bool ShowPopUp()
        {
            var nativePlugin = new NativePluginFactory().GetNativePlugin();
            nativePlugin.CheckSubscriptionStatus();

            return true;
        }

        public override bool NeedShowPopUp
        {
            get { return true; }
        }

        public override void UnloadResoursesIfNotShowed()
        {
        }
    }
}
