/*
 * Builds the identify-vowel page: a duck template that DuckSet copies, the water gun with its jet
 * and hint hand, a two-digit display and a timer.
 */
using Assets.FenvilorLib.Unity3D.Layout;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.IdentifyVowel;
using UnityEngine;

namespace Player
{
    // Identify vowel: a row of ducks (DuckSet at x 0, only ducks in it) above the water gun (same parent, x -600..600).
    public partial class Scene
    {
        private void BuildIdentifyVowelPage()
        {
            var page = GamePage<IdentifyVowelPage>("GameLayout", false, out var layout);
            page.GameLayout = layout.GetComponent<Scaler>();

            // The template sits under Prefabs, which Find skips, so commands never resolve it.
            var duck = Go("Duck", Prefabs);
            var duckView = duck.AddComponent<Duck>();
            duckView.View = Widget<UISprite>(duck, 180, 220, 10);
            duckView.View.spriteName = "Duck_1";
            duckView.Label = Label(duck, "Label", "", 0, -20, 11);
            page.DuckSet = Go("DuckSet", layout, 0, 200).AddComponent<DuckSet>();
            page.DuckSet.DuckPrefab = duck;

            var gunGo = Go("WaterGun", layout, 0, -480);
            var gun = gunGo.AddComponent<WaterGun>();
            Widget<UISprite>(gunGo, 260, 320, 20).spriteName = "water_gun";
            gun.BoxCollider = Collider(gunGo, 260, 320);
            gun.MinXPosition = -600;
            gun.MaxXPosition = 600;
            // The jet is a child of the gun, 420 above it, so it moves with the gun.
            gun.Jet = Sprite(gunGo, "Jet", "Jet_1", 0, 420, 120, 520, 19);
            gun.HintHand = Hand(gunGo);
            page.WaterGun = gun;

            var display = Go("GameDisplay", layout, 820, 640);
            page.GameDisplay = display.AddComponent<GameDisplay>();
            // Tens and Units sit 50 to either side of the display's centre.
            page.GameDisplay.Tens = Sprite(display, "Tens", "0", -50, 0, 90, 140, 30);
            page.GameDisplay.Units = Sprite(display, "Units", "0", 50, 0, 90, 140, 30);
            var timer = Go("Timer", layout, 940, 0);
            page.Timer = timer.AddComponent<Timer>();
            page.Timer.Progress = Sprite(timer, "Progress", "timer_progress", 0, -270, 60, 60, 30).gameObject;
        }
    }
}
