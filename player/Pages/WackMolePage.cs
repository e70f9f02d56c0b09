using Assets.Scripts.Pages;
using Assets.Scripts.Pages.WackMole;
using UnityEngine;

namespace Player
{
    // Wack-a-mole: 30 lamps (one goes out a second), the word labels side by side under one container, three helmets,
    // five moles each in a hole (the mole moves between y -150 hidden and 0 up, its collider with it). Moles rise 6 s after
    // a game's start, when the time game's five intro sounds are over (a mole's sound stops the voice).
    public partial class Scene
    {
        private void BuildWackMolePage()
        {
            var page = GamePage<WackMolePage>("WackMoleLayout", false, out var layout);
            page.TouchReporter = Reporter(page);

            var lamps = Go("LampsTimer", layout, 0, 660);
            page.Timer = lamps.AddComponent<LampsTimer>();
            for (var i = 0; i < 30; i++)
            {
                var go = Go("Lamp" + (i + 1), lamps, -580 + 40 * i, 0);
                var lamp = go.AddComponent<Lamp>();
                Widget<UISprite>(go, 36, 36, 10).spriteName = "lamp_off";
                lamp.Light = Sprite(go, "Light", "lamp_on", 0, 0, 36, 36, 11);
                lamp.Index = i;
                page.Timer.Lamps.Add(lamp);
            }

            var word = Go("Word", layout, 0, 420);
            page.PrefixLabel = Label(word, "PrefixLabel", "", -160, 0, 20);
            page.MiddleLabel = Label(word, "MiddleLabel", "", 0, 0, 20);
            page.SuffixLabel = Label(word, "SuffixLabel", "", 160, 0, 20);

            var helmets = Go("HelmetProgress", layout, 760, 420);
            page.HelmetProgress = helmets.AddComponent<HelmetProgress>();
            page.HelmetProgress.Background = Widget<UISprite>(helmets, 420, 160, 10);
            page.HelmetProgress.Background.spriteName = "helmets_background";
            for (var i = 0; i < 3; i++)
            {
                page.HelmetProgress.Helmets.Add(Sprite(helmets, "Helmet" + (i + 1), "Helmet_Off", -130 + 130 * i, 0, 120, 120, 11));
            }

            for (var i = 0; i < 5; i++)
            {
                var hole = Go("Hole" + (i + 1), layout, -800 + 400 * i, -300);
                var go = Go("Mole" + (i + 1), hole, 0, -150);
                var mole = go.AddComponent<Mole>();
                Widget<UISprite>(go, 300, 300, 30).spriteName = "mole";
                mole.BoxCollider = Collider(go, 300, 300);
                mole.Label = Label(go, "Label", "", 0, 40, 31);
                mole.Light = Sprite(go, "Light", "Light_Correct", 0, 0, 340, 340, 29);
                mole.MinYPosition = -150;
                mole.MaxYPosition = 0;
                page.Moles.Add(mole);
            }
        }
    }
}
