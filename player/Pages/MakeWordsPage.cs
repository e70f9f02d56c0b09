using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Layout;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.MakeWords;
using UnityEngine;

namespace Player
{
    // Make words: the curtain is a direct child of GameLayout, closed at 768 so that PiecesLayout, put at (0,-768)
    // under it, sits at the GameLayout origin like PlacesLayout; the answer picture waits behind the curtain.
    public partial class Scene
    {
        private void BuildMakeWordsPage()
        {
            var page = GamePage<MakeWordsPage>("GameLayout", false, out var layout);
            page.PointerManipulationReporter = Reporter(page);
            page.GameLayout = layout.GetComponent<Scaler>();
            page.HomeButton = layout.GetComponentInChildren<UIButtonGoHome>(true).gameObject;
            page.Answer = Picture(layout, "Answer", null, 0, 260, 640, 480, 2);
            Collider(page.Answer.gameObject, 640, 480);
            page.PlacesLayout = Go("PlacesLayout", layout);
            page.Curtan = Curtain(layout, 768, 768 + 1536);
            page.PiecesLayout = Go("PiecesLayout", page.Curtan.gameObject, 0, -768);
            var hands = Go("Hands", layout, 0, -1000);
            page.Hands = hands.AddComponent<Hands>();
            page.Hands.Views = new List<UISprite>();
            for (var i = 0; i < 3; i++)
            {
                page.Hands.Views.Add(Sprite(hands, "Hand" + (i + 1), "Hand_1", -600 + 600 * i, 0, 300, 400, 70));
            }
            page.Hands.BottomYPosition = -1000;
            page.Hands.TopYPosition = -600;
            page.PiecePrefab = PiecePrefab();
            NextPrevButtons(page, layout);
            page.HintHand = Hand(layout);
        }

        // A puzzle piece: the collider on the root (centre and width set per type), three layers and the letter.
        private GameObject PiecePrefab()
        {
            var root = Go("Piece", Prefabs);
            var piece = root.AddComponent<Piece>();
            piece.BoxCollider = Collider(root, 350, 300);
            piece.ColoredLayer = Sprite(root, "ColoredLayer", "piece_1_color", 0, 0, 434, 300, 20);
            piece.ShadowLayer = Sprite(root, "ShadowLayer", "piece_1_shadow", 0, 0, 434, 300, 21);
            piece.ForegroundLayer = Sprite(root, "ForegroundLayer", "piece_1_foreground", 0, 0, 434, 300, 22);
            piece.Label = Label(root, "Label", "", 0, 0, 23);
            return root;
        }
    }
}
