/*
 * Builds the bowling page: six cards under a collider box, three shuttered answers, one target per
 * answer on the lane, the ball in play, four spare balls and the score display. Each target is
 * linked to the answer with the same index, so the answers must be filled before the target loop
 * reads page.Answers[i].
 */
using System.Collections.Generic;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.Bowling;
using UnityEngine;

namespace Player
{
    // Bowling (rhyming words): six stacked cards (rising depth), three answers with a target each, the ball sharing the
    // targets' parent, four balls in the box. Answer, target and card zones do not overlap.
    public partial class Scene
    {
        private void BuildBowlingPage()
        {
            var page = GamePage<BowlingPage>("BowlingLayout", true, out var layout);
            page.ManipulationReporter = Reporter(page);

            var cards = Go("CardsBoxCollider", layout, -740, 330);
            for (var i = 0; i < 6; i++)
            {
                var go = Go("Card" + (i + 1), cards);
                var card = go.AddComponent<Card>();
                // Depth equals the index and widget depths are 10 + 2i and 11 + 2i, so card 0 uses
                // 10 and 11 and card 5 uses 20 and 21: each card's layers sit above all lower
                // cards and never share a depth.
                card.Depth = i;
                var cardLayout = Go("CardLayout", go);
                Set(card, "CardLayout", cardLayout);
                Set(card, "Background", Picture(cardLayout, "Background", "Images/Bowling/card", 0, 0, 420, 520, 10 + i * 2));
                Set(card, "View", Picture(cardLayout, "View", null, 0, 0, 360, 360, 11 + i * 2));
                page.Cards.Add(card);
            }
            page.CardsBoxCollider = Collider(cards, 420, 520);

            var answers = Go("Answers", layout, 0, 420);
            for (var i = 0; i < 3; i++)
            {
                // Answers at x -350, 100 and 550, 420 above the layout centre, with their shutters
                // one depth above the picture.
                var go = Go("Answer" + (i + 1), answers, -350 + 450 * i, 0);
                var answer = go.AddComponent<Answer>();
                Set(answer, "View", Widget<UITexture>(go, 320, 320, 20));
                Set(answer, "_boxCollider", Collider(go, 320, 320));
                answer.Shutter = Picture(go, "Shutter", "Images/Bowling/shutter", 0, 0, 320, 320, 21);
                answer.OpenedShutterYPosition = 250;
                page.Answers.Add(answer);
            }

            var lane = Go("Lane", layout);
            var angles = new[] { 20f, 0f, -20f };
            for (var i = 0; i < 3; i++)
            {
                // Targets at x -450, 0 and 450 get angles 20, 0 and -20.
                var go = Go("Target" + (i + 1), lane, -450 + 450 * i, 0);
                var target = go.AddComponent<BallTargetPosition>();
                target.BallAngle = angles[i];
                target.BoxCollider = Collider(go, 300, 260);
                target.Answer = page.Answers[i];
                page.TargetPositions.Add(target);
            }
            page.BallStartPosition = new Vector2(0, -450);
            // The ball is a child of the lane at BallStartPosition (0, -450), size 220.
            page.CurrentBall = MakeBall(lane, "Ball", 0, -450, 220);
            for (var i = 0; i < 4; i++)
            {
                // Spare balls at x 560, 690, 820 and 950, size 120.
                page.BallsFromBox.Add(MakeBall(layout, "BoxBall" + (i + 1), 560 + 130 * i, -640, 120));
            }
            page.BallsColors = new List<Color> { Color.red, Color.blue, Color.green, Color.yellow, new Color(1, 0.5f, 0, 1) };
            page.GameDisplay = Sprite(layout, "GameDisplay", "0", 800, 660, 120, 160, 30);
        }

        private static Ball MakeBall(GameObject parent, string name, float x, float y, int size)
        {
            var go = Go(name, parent, x, y);
            var ball = go.AddComponent<Ball>();
            ball.RootLayout = go;
            ball.ScaleCoeff = 0.4f;
            // Depths 2 to 5 stack shadow, colour, design and lightning; the shadow sits 10 below
            // the ball's centre.
            ball.Shadow = Sprite(go, "Shadow", "Shadow", 0, -10, size, size, 2);
            ball.ColoredLayout = Sprite(go, "ColoredLayout", "Ball", 0, 0, size, size, 3);
            ball.Design = Sprite(go, "Design", "Design_1", 0, 0, size, size, 4);
            ball.Lightning = Sprite(go, "Lightning", "Lightning", 0, 0, size, size, 5);
            return ball;
        }
    }
}
