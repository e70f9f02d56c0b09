using System.Collections.Generic;
using Assets.Scripts.Pages;

namespace Player
{
    // Learn sounds: the letter cube with four distinct faces (near 1, right 2, far 3, left 4), the curtain, one balloon
    // per letter (shown once the letter is unlocked), next/previous buttons and the hint hand.
    public partial class Scene
    {
        private void BuildLearnSoundsPage()
        {
            var page = GamePage<LearnSoundsPage>("LearnSoundsLayout", true, out var layout);
            page.TouchReporter = Reporter(page);
            page.Cube3D = Cube(layout, 180, "1", "2", "3", "4");
            page.Baloons = new List<UnityEngine.GameObject>();
            for (var i = 0; i < 26; i++)
            {
                var letter = (char)('a' + i);
                var balloon = Sprite(layout, "Baloon_" + letter, "baloon_" + letter, -975 + 78 * i, -720, 70, 90, 5).gameObject;
                balloon.SetActive(false);
                page.Baloons.Add(balloon);
            }
            page.Curtan = Curtain(layout, 0, 1000);
            NextPrevButtons(page, layout);
            page.HintHand = Hand(layout);
        }
    }
}
