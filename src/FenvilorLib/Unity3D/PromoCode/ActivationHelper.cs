/*
 * Shows an activation-code prompt that Escape cannot dismiss, and reports the outcome of each
 * attempt in a message pop-up on top of it. ShowPopUp turns off back navigation by Escape and
 * opens an input pop-up whose OK button passes the typed text to ActivationCodeManager. A failed
 * attempt closes only the message and leaves the prompt open for another try. A success closes
 * both pop-ups and turns Escape navigation back on.
 */
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Popup;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.PromoCode
{
	public class ActivationHelper :NotifyHelperBase
	{
		private readonly ActivationCodeManager _activationManager;

		public ActivationHelper()
		{
			// The code list is loaded from Resources here, at construction, not in Init.
			_activationManager = new ActivationCodeManager();
		}

        #region TEXT
		/// <summary>
		/// Public and static, so these texts can be replaced before the prompt is shown.
		/// </summary>
		public static string Title = "Please Activate Your Copy";
		public static string Message = "Activation Code";
		public static string OkText = "Activate";
		public static string InvalidTitle = "Invalid activation code";
		public static string InvalidMessage = "Invalid activation code";
		public static string ExpiredTitle = "Activation code has expired";
		public static string ExpiredMessage = "Activation code has expired";
		public static string CorrectTitle = "Activated successfully!";
		public static string CorrectMessage = "Activated successfully!"; 
	    #endregion

	    #region FUNCTION
		public override void Init()
		{

		}

		public override bool NeedShowPopUp
		{
			// Always true, so the prompt is shown whenever the helper is asked.
			get { return true; }
		}

		public override bool ShowPopUp()
		{
            // Turned off so Escape cannot close the prompt. Only a successful activation turns it
            // back on.
            ApplicationBase.Current.BackNavigationByEscape = false;
			var inputPopUp = ApplicationBase.NavigationController.ActivPage().CreateInputPopUp();
			inputPopUp.ClosedEvent += OnPopUpClosedEvent;
			// A single OK button at depth 40. An empty input field blocks the OK button.
			inputPopUp.SetButtonsCount(1, true);
			inputPopUp.Depth = 40;
			inputPopUp.BlockOkButtonIfEmpty = true;
            inputPopUp.SetTitle(Title);
			inputPopUp.SetMessage(Message);
			inputPopUp.SetOkButtonLable(OkText);

			var okButton = inputPopUp.OkButton.GetComponent<UIButtonSimple>();
			okButton.Click += (sender, args) =>
			{
				// Every press checks the text currently in the field, so the user can retry after
				// a failed attempt.
				var result = _activationManager.TryActivate(inputPopUp.InputText);
				switch (result)
				{
					case ActivationCodeManager.ActivationResult.Success:
                        ShowSuccessMessage();
					    break;
                    case ActivationCodeManager.ActivationResult.InvalidCode:
                        ShowUnsuccessMessage(InvalidTitle, InvalidMessage);
					    break;
                    case ActivationCodeManager.ActivationResult.ExpiredCode:
                        ShowUnsuccessMessage(ExpiredTitle, ExpiredMessage);
					    break;
				}
			};
			return true;
		}

		public override void UnloadResoursesIfNotShowed()
		{

		}

        /// <summary>
        /// Показывает информационное окно с кнопкой OK
        /// </summary>
        /// <param name="titleMessage">Текст заголовка</param>
        /// <param name="infoMessage">Любой текст, который необходимо показать</param>
        private UIButtonSimple ShowInfoPopUp(string titleMessage, string infoMessage)
        {
            // AnimateOpenClose is shared by all pop-ups. It is switched off only around
            // CreatePopUp so this message opens without animation, and afterwards it is set to
            // true whatever its earlier value was.
            PopUpBase.AnimateOpenClose = false;
            var popup = ApplicationBase.NavigationController.ActivPage().CreatePopUp();
            PopUpBase.AnimateOpenClose = true;

            popup.SetButtonsCount(1, true);
            // Depth 41 is one above the input pop-up's 40, so the message is drawn over the
            // prompt.
            popup.Depth = 41;
            popup.SetTitle(titleMessage);
            popup.SetMessage(infoMessage);
            popup.SetOkButtonLable("OK");

            return popup.OkButton.GetComponent<UIButtonSimple>();
        }

        /// <summary>
        /// Показывает сообщение о неудачной активации
        /// </summary>
        /// <param name="titleMessage">Текст заголовка</param>
        /// <param name="infoMessage">Любой текст, который необходимо показать</param>
        private void ShowUnsuccessMessage(string titleMessage, string infoMessage)
        {
            var okButton = ShowInfoPopUp(titleMessage, infoMessage);
            okButton.Click += (sender, args) =>
            {
                // One GoBack closes just the message; the input pop-up stays open for another
                // attempt.
                ApplicationBase.NavigationController.GoBack();
            };
        }

        /// <summary>
        /// Показывает сообщение об успешной активации
        /// </summary>
        private void ShowSuccessMessage()
        {

            var okButton = ShowInfoPopUp(CorrectTitle, CorrectMessage);

		 

            okButton.Click += (sender, args) =>
            {
                // The first GoBack closes the message and the second closes the input pop-up.
                // Escape navigation is restored only after both.
                ApplicationBase.NavigationController.GoBack();
                ApplicationBase.NavigationController.GoBack();
                ApplicationBase.Current.BackNavigationByEscape = true;
            };
           

        }
	    #endregion
	}
}
