using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Layout;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.BuildBlocks;
using UnityEngine;

namespace Player
{
    // Build letter blocks: the cube (near face "1", answers fill the others) where a drop counts (0.12 of the screen
    // height above the centre), four pictures per answer set sliding in under GameLayout, 26 lamps, next/previous.
    public partial class Scene
    {
        private void BuildBuildLetterBlocksPage()
        {
            var page = GamePage<BuildLetterBlocksPage>("GameLayout", false, out var layout);
            page.TouchReporter = Reporter(page);
            page.GameLayout = layout.GetComponent<Scaler>();
            page.Cube3D = Cube(layout, 1536 * 0.12f, "1", "2", "3", "4");
            page.AnswerContainer = Go("AnswerContainer", layout);
            page.NextSetOffset = new Vector2(2048, 0);
            page.AnswersSetPrefab = AnswersSetPrefab();
            var lamps = Go("LampsManager", layout, 0, 700);
            page.LampsManager = lamps.AddComponent<LampsManager>();
            page.LampsManager.Lamps = new List<UISprite>();
            for (var i = 0; i < 26; i++)
            {
                page.LampsManager.Lamps.Add(Sprite(lamps, "Lamp_" + (char)('a' + i), "lamp_off", -650 + 52 * i, 0, 48, 60, 5));
            }
            page.Curtan = Curtain(layout, 0, 1000);
            NextPrevButtons(page, layout);
            page.HintHand = Hand(layout);
        }

        // Four answers, each a picture with its collider on its own GameObject (the drag moves that GameObject).
        private GameObject AnswersSetPrefab()
        {
            var root = Go("AnswersSet", Prefabs);
            var set = root.AddComponent<AnswersSet>();
            set.Answers = new List<CubeAnswer>();
            for (var i = 0; i < 4; i++)
            {
                var go = Go("CubeAnswer" + (i + 1), root, -600 + 400 * i, -520);
                var answer = go.AddComponent<CubeAnswer>();
                answer.View = Widget<UITexture>(go, 300, 300, 20);
                answer.BoxCollider = Collider(go, 300, 300);
                set.Answers.Add(answer);
            }
            return root;
        }
    }
}
