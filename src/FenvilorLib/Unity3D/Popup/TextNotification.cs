/*
 * Builds a notification from a JSON object and shows it as a two-button text pop-up on a given
 * page. The constructor copies the texts and the OK action out of the nested "data" object. Show
 * passes them into a pop-up that the page creates, and logs both the display and the acceptance to
 * Flurry.
 */
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.LocalStorage;
using Assets.FenvilorLib.Unity3D.Pages;
using Boomlagoon.JSON;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Popup
{
	public class TextNotification : NotificationBase 
    {
	    public TextNotification(JSONObject jsonData)
            : base(jsonData)
        {
            // Expects "data" to hold "title", "text", an "ok_button" with "text" and "action", and
            // a "cancel_button" with "text". The cancel button carries no action of its own.
            var data = jsonData.GetObject("data");
            Title = data.GetString("title");
            Text = data.GetString("text");
            var okButton = data.GetObject("ok_button");
            OkText = okButton.GetString("text");
            OkAction = okButton.GetString("action");
            var cancelButton = data.GetObject("cancel_button");
	        CancelText = cancelButton.GetString("text");
        }

	    public string Title { get; private set; }
        public string Text { get; private set; }
        public string OkText { get; private set; }
        public string OkAction { get; private set; }
        public string CancelText { get; private set; }

	    public override void Show(PageBase page)
        {
            // Called before the pop-up is built, so it runs whichever button the user later
            // presses, or if none is pressed at all.
            MarkAsShown();
            FlurryAgent.Instance.logEvent(string.Format("Notification {0} was shown", Id));
            
            var popUp = page.CreatePopUp();
	        popUp.ClosedEvent += OnPopUpClosed;

            popUp.SetTitle(Title);
            popUp.SetMessage(Text);
            popUp.SetCancelButtonLable(CancelText);
            popUp.SetOkButtonLable(OkText);
            var cancelBtn = popUp.CancelButton.AddComponent<UIButtonSimple>();
            cancelBtn.Click += (sender, args) =>
                {
                    ApplicationBase.NavigationController.GoBack();
                };
            var okBtn = popUp.OkButton.AddComponent<UIButtonLockable>();
	        okBtn.UseChildLock = true;
	        okBtn.ShowBanner = true;
            okBtn.Click += (sender, args) =>
                {
                    FlurryAgent.Instance.logEvent(string.Format("Notification {0} was accepted", Id));
                    // The pop-up is closed first, and only then is OkAction opened as a URL.
                    ApplicationBase.NavigationController.GoBack();
                    UnityEngine.Application.OpenURL(OkAction);
                };
        }
	}
}
