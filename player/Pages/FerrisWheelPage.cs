using Assets.Scripts.Pages;
using Assets.Scripts.Pages.FerrisWheel;
using UnityEngine;

namespace Player
{
    // Ferris wheel (last letter): six cabins that hang from points on the turning wheel (siblings of it, so they stay
    // upright and their local y tells the lowest one), six kids with balloons (the balloon is a child collider).
    public partial class Scene
    {
        private void BuildFerrisWheelPage()
        {
            var page = GamePage<FerrisWheelPage>("FerrisWheelLayout", false, out var layout);
            var wheelGo = Go("Wheel", layout, 300, 120);
            page.Wheel = wheelGo.AddComponent<Wheel>();
            Widget<UISprite>(wheelGo, 1100, 1100, 1).spriteName = "wheel";
            for (var i = 0; i < 6; i++)
            {
                var go = Go("Cabin" + (i + 1), layout);
                var follower = go.AddComponent<HangFromWheel>();
                follower.Wheel = wheelGo.transform;
                follower.Radius = 480;
                follower.Angle = -90 + 60 * i;
                follower.Place();
                var cabin = go.AddComponent<Cabin>();
                Widget<UISprite>(go, 280, 260, 10).spriteName = "cabin";
                cabin.BoxCollider = Collider(go, 280, 260);
                cabin.Kid = Sprite(go, "Kid", "Kids_1", 0, 20, 160, 160, 11);
                cabin.Kid.gameObject.SetActive(false);
                var word = Go("Word", go, 0, -80);
                cabin.Prefix = Label(word, "Prefix", "", -30, 0, 12);
                cabin.Letter = Label(word, "Letter", "_", 60, 0, 12);
                page.Cabins.Add(cabin);
            }
            for (var i = 0; i < 6; i++)
            {
                var go = Go("Kid" + (i + 1), layout, -900 + 190 * (i % 3), (i < 3 ? 150 : -350));
                var kid = go.AddComponent<Kid>();
                kid.KidNumber = i + 1;
                kid.BoxCollider = Collider(go, 170, 200);
                kid.View = Widget<UISprite>(go, 170, 200, 20);
                kid.View.spriteName = "KidsWithBaloons_" + (i + 1);
                var balloon = Go("Balloon", go, 0, 170);
                kid.KidBoxCollider = Collider(balloon, 150, 150);
                kid.Label = Label(balloon, "Label", "", 0, 0, 21);
                page.Kids.Add(kid);
            }
            page.HintHand = Hand(layout);
        }
    }

    // Keeps a cabin at a point of the wheel: at Angle degrees (plus the wheel's turn) and Radius from its centre.
    public class HangFromWheel : MonoBehaviour
    {
        public Transform Wheel;
        public float Radius;
        public float Angle;

        public void Place()
        {
            var a = (Angle + Wheel.localEulerAngles.z) * System.Math.PI / 180;
            var c = Wheel.localPosition;
            transform.localPosition = new Vector3(c.x + Radius * (float)System.Math.Cos(a), c.y + Radius * (float)System.Math.Sin(a), 0);
        }

        private void LateUpdate()
        {
            Place();
        }
    }
}
