/*
 * Shows the game-selection strip: Start scales the background and registers each child GameButton
 * with the strip, arrival stops all sounds, and completed arrival swaps the park ambience for
 * background music if enabled.
 */
using System.Linq;

using Assets.FenvilorLib.Unity3D.Layout;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Strip;

using UnityEngine;

namespace Assets.Scripts.Pages
{
    public class SelectGamePage : PageBase
    {
        public Scaler Background;
        public StripManager StripGamesButtons;

        protected override void Start()
        {
            base.Start();
            Background.Scale();
            // Drag uses the background's scale factor so strip movement matches the scaled layout.
            StripGamesButtons.ScaleCoeffForDrag = Background.transform.localScale.x;
            StripGamesButtons.GetComponentsInChildren<SelectGame.GameButton>().ToList().ForEach(StripGamesButtons.AddNewItem);
            StripGamesButtons.Redraw();
        }

        public override void OnNavigatedToCompleted()
        {
            base.OnNavigatedToCompleted();
          
			Application.AppMediaPlayer.StopParkAmbience();
			if (Application.AppOptions.PlayBackgroundSound)
			{
				Application.AppMediaPlayer.PlayBackgroundMusic();
			}
			// Runs whether or not music was started above, undoing the quiet level the bubble page
			// sets.
			Application.AppMediaPlayer.BackgroundMusicMakeLoud();
        }

        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);
            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();
        }
    }
}
