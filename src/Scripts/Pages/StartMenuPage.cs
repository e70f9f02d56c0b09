/*
 * Runs the start menu page. Start wires the music toggle and sets up the external-link buttons.
 * The full-version, rate-us, next-step and more-games buttons are hidden or given click handlers
 * depending on the application's full-version and external-links flags. OnNavigatedTo reapplies
 * the music state each time the page is shown. The public Set*Volume methods are slider callbacks
 * that read the slider firing the event and show its value as a percentage.
 */
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Popup;
using UnityEngine;

namespace Assets.Scripts.Pages
{
    public class StartMenuPage:PageBase
    {
       
        private const string NextStepPromoImagePath = "Images/NextStep/NextStep_promo";
        public UIImageButtonSimple MusicButton;
        public UIButtonSimple FullVersionButton;
        public UIButtonLockable RateUsButton;
        public UIButtonSimple NextStepButton;
        public GameObject MoreGamesButton;

        //Sliders
        public UISlider AmbienceSlider;
        public UILabel AmbienceLabel;

        public UISlider VoiceOverSlider;
        public UILabel VoiceOverLabel;

        public UISlider SoundEffectsSlider;
        public UILabel SoundEffectsLabel;

        public UISlider BackgroundMusicSlider;
        public UILabel BackgoundMusicLabel;



        protected override void Start()
        {
            base.Start();
            // The stored option is flipped first, and then UpdatedMusic applies it. This keeps the
            // button sprites and the playback in step with the option rather than with the
            // previous click.
            UIEventListener.Get(MusicButton.gameObject).onClick += go =>
            {
                Application.AppOptions.PlayBackgroundSound = !Application.AppOptions.PlayBackgroundSound;
                UpdatedMusic();
            };
            TuneExternalButtons();
        }

        private void TuneExternalButtons()
        {
            // A full version only hides the purchase button. The external-links check below can
            // still hide it, along with the other buttons.
            if (ApplicationBase.Current.IsFullVersion)
            {
                FullVersionButton.gameObject.SetActive(false);
            }
            // With external links off, all four external buttons are hidden and the method returns
            // before any click handler is attached.
            if (!ApplicationBase.Current.ShowExternalLinks)
            {
                FullVersionButton.gameObject.SetActive(false);
                RateUsButton.gameObject.SetActive(false);
                NextStepButton.gameObject.SetActive(false);
                MoreGamesButton.SetActive(false);
                return;
            }
            FullVersionButton.Click += (sender, args) =>
            {
                // The cast assumes the current application object is this project's Application
                // type, which exposes the full-version promo.
                Application currentApp = (Application)ApplicationBase.Current;
                currentApp.ShowFullVersionPromo(this);
            };
            RateUsButton.Click += (sender, args) =>
            {
                var plugin=new NativePluginFactory().GetNativePlugin();
                plugin.RateThisApp();
                // Deactivating and then reactivating the object makes Unity run the OnDisable and
                // then the OnEnable callbacks of its components.
                RateUsButton.gameObject.SetActive(false);
                RateUsButton.gameObject.SetActive(true);
            };
            NextStepButton.Click += (sender, args) =>
            {
                ShowNextStepPromo();
            };
        }

        private void ShowNextStepPromo()
        {
            var popup = CreateImagePopUp();
            // The promo texture is loaded per popup and unloaded in ClosedEvent, so it isn't kept
            // in memory after the popup closes.
            var im = Resources.Load<Texture>(NextStepPromoImagePath);
            popup.Init(im,2);
            //Hate this button due to low usage effeciency
            popup.LaterButton.gameObject.SetActive(false);
            popup.ClosedEvent += () =>
            {
                Resources.UnloadAsset(im);
            };
            
            // The yes and cancel objects get their button components added at runtime. Each call
            // to ShowNextStepPromo works on the freshly created popup's objects.
            var yesButton = popup.YesButton.AddComponent<UIButtonLockable>();
            yesButton.UseChildLock = true;
            yesButton.Click += (o, eventArgs) =>
            {
                var newPlugin = new NativePluginFactory().GetNativePlugin();
                var newId = Assets.FenvilorLib.Unity3D.MoreGames.AppData.GetFreeVersionId("reading");
                newPlugin.ShowOtherApp(newId);
                
                // After opening the other app, the yes handler navigates back, the same as the
                // cancel handler does.
                ApplicationBase.NavigationController.GoBack();
            };
            var noButton = popup.CancelButton.AddComponent<UIButtonSimple>();
            noButton.Click += (o, eventArgs) =>
            {
                ApplicationBase.NavigationController.GoBack();
            };
        }

        /// <summary>
        /// Each branch sets the current, pressed and normal sprite names together, so the button
        /// looks right in every press state. It then starts playback at full loudness or stops it.
        /// </summary>
        private void UpdatedMusic()
        {
            if (Application.AppOptions.PlayBackgroundSound)
            {
                MusicButton.TargetUiSprite.spriteName = "sound_on_normal";
                MusicButton.PressedSpriteName = "sound_on_pressed";
                MusicButton.NormalSpriteName = "sound_on_normal";
                Application.AppMediaPlayer.PlayBackgroundMusic();
                Application.AppMediaPlayer.BackgroundMusicMakeLoud();
            }
            else
            {
                MusicButton.TargetUiSprite.spriteName = "sound_off_normal";
                MusicButton.PressedSpriteName = "sound_off_pressed";
                MusicButton.NormalSpriteName = "sound_off_normal";
                Application.AppMediaPlayer.StopBackgroundMusic();
            }
        }



        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);
            // Reapplying the music state on every navigation restores the toggle's look and
            // playback when returning from other pages. The park ambience is stopped here as well.
            UpdatedMusic();
            Application.AppMediaPlayer.StopParkAmbience();
        }

        /// <summary>
        /// UIProgressBar.current is the slider whose change event is being handled. Its value is
        /// shown as a whole percentage: 0.456 becomes 45.6, which rounds to 46.
        /// </summary>
        public void SetAmbienceVolume()
        {
            Application.AppMediaPlayer.SetAmbienceVolume(UIProgressBar.current.value);
            AmbienceLabel.text = Mathf.Round(UIProgressBar.current.value*100).ToString();
        }

        public void SetVoiceOverVolume()
        {
            Application.AppMediaPlayer.SetVoiceOversVolume(UIProgressBar.current.value);
            VoiceOverLabel.text = Mathf.Round(UIProgressBar.current.value * 100).ToString();
        }

        public void SetSoundEffectsVolume()
        {
            Application.AppMediaPlayer.SetSoundEffectsVolume(UIProgressBar.current.value);
            SoundEffectsLabel.text = Mathf.Round(UIProgressBar.current.value * 100).ToString();
        }

        public void SetBackgroundMusicVolume()
        {
            // This callback only sets the label text; no media-player call is made here.
            BackgoundMusicLabel.text = Mathf.Round(UIProgressBar.current.value * 100).ToString();
        }
    }
}
