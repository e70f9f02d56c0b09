/*
 * A single countdown lamp. IsOn mirrors whether its light object is active, and On and Off update
 * both together. Index sets the order in which LampsTimer switches lamps off.
 */
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.WackMole
{
    public class Lamp : MonoBehaviour
    {
        public UISprite Light;
        public bool IsOn;
        public int Index;

        public void On()
        {
            IsOn = true;
            Light.gameObject.SetActive(true);
        }

        public void Off()
        {
            IsOn = false;
            Light.gameObject.SetActive(false);
        }
    }
}
