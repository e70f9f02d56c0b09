/*
 * Shows a row of helmet sprites as a progress bar, where the first N helmets use the on sprite and
 * the rest use the off sprite. Show makes every helmet visible and on. Hide hides the helmets and
 * the background.
 */
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Pages.WackMole
{
    public class HelmetProgress : MonoBehaviour
    {
        public UISprite Background;
        public System.Collections.Generic.List<UISprite> Helmets=new System.Collections.Generic.List<UISprite>();

        public int CountOnHelmet;

        public int CountEnabledHelmets()
        {
            // The count comes from the sprite names, not from CountOnHelmet. Any sprite change
            // made elsewhere is therefore reflected here.
            return Helmets.Count(h => h.spriteName == "Helmet_On");
        }

        public void UpdateHelmetsState(int countOnHelmet)
        {
            CountOnHelmet = countOnHelmet;
            for (var i = 0; i < Helmets.Count; i++)
            {
                // With three helmets and countOnHelmet 1, index 0 is on and indexes 1 and 2 are
                // off. A value of 0 or less turns all of them off.
                Helmets[i].spriteName = (i < countOnHelmet) ? "Helmet_On" : "Helmet_Off";
            }
        }

        public void Hide()
        {
            Helmets.ForEach(h => h.gameObject.SetActive(false));
            Background.enabled = false;
        }

        public void Show()
        {
            Helmets.ForEach(h => h.gameObject.SetActive(true));
            UpdateHelmetsState(Helmets.Count);
            Background.enabled = true;
        }
    }
}
