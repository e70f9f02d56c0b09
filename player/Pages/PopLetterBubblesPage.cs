/*
 * Builds the bubble page: BubbleFactory gets the layout, the bubble template and four debug slider
 * rows whose labels it keeps; the bottle draws through a drain shader material; the pause button
 * carries both an image button and a simple button. Only the Size row starts visible.
 */
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Layout;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.Scripts;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.PopLetterBubbles;
using UnityEngine;

namespace Player
{
    // Pop letter bubbles: bubbles rise in BubblesLayout (GameLayout origin, only bubbles), the bottle drains for 60 s,
    // the pause button swaps its sprite, and the debug sliders (rate, speed, correct rows hidden) tune the factory.
    public partial class Scene
    {
        private void BuildPopLetterBubblesPage()
        {
            var page = GamePage<PopLetterBubblesPage>("GameLayout", false, out var layout);
            // The factory's GameObject is a child of GameLayout as well.
            var factory = Go("BubbleFactory", layout).AddComponent<BubbleFactory>();
            factory.GameLayout = layout.GetComponent<Scaler>();
            factory.BubblesLayout = Go("BubblesLayout", layout);
            factory.BubblePrefab = BubblePrefab();
            factory.correctRateDEBUG = 3;
            factory.BubbleSize = 1;
            factory.ShowSlidersButton = Button<UIButtonLockable>(layout, "ShowSlidersButton", "button_sliders", 920, 300, 120, 120, 50);
            factory.ShowSlidersButton.UseChildLock = true;
            // Each slider's target is given as a method name string, so the compiler does not
            // check it against BubbleFactory; arguments are slider y, method, start value and
            // visibility.
            factory.Rate = DebugSlider(layout, "Rate", 200, factory, "SetRate", 0.5f, false);
            factory.Speed = DebugSlider(layout, "Speed", 100, factory, "SetSpeed", 0.5f, false);
            factory.Correct = DebugSlider(layout, "Correct", 0, factory, "SetCorrectRate", 0.3f, false);
            factory.Size = DebugSlider(layout, "Size", -100, factory, "SetBubbleSize", 0.1f, true);
            page.BubbleFactory = factory;

            var bottleGo = Go("Bottle", layout, -880, -300);
            page.Bottle = bottleGo.AddComponent<Bottle>();
            page.Bottle.ColoredLayout = Picture(bottleGo, "ColoredLayout", "Images/PopLetterBubbles/bottle_water", 0, 0, 200, 500, 10);
            // Shader.Find looks the shader up by name, and a new material is made each time the
            // page is built.
            page.Bottle.ColoredLayout.material = new Material(Shader.Find("Bottle/Drain"));
            page.Bottle.Water = Picture(bottleGo, "Water", "Images/PopLetterBubbles/bottle", 0, 0, 200, 500, 11);
            page.Bottle.DurationSec = 60;

            var pause = Button<UIImageButtonSimple>(layout, "ButtonPause", "button_pause_normal", 920, 660, 160, 160, 50);
            pause.TargetUiSprite = pause.GetComponent<UISprite>();
            pause.NormalSpriteName = "button_pause_normal";
            pause.PressedSpriteName = "button_pause_pressed";
            // UIButtonSimple is added beside the image button on the same GameObject, and the page
            // holds that component.
            page.ButtonPause = pause.gameObject.AddComponent<UIButtonSimple>();
        }

        // A debug row "<name>Row" holding "<name>Slider" (wired to factory.method) and the label "<name>".
        private UILabel DebugSlider(GameObject parent, string name, float y, BubbleFactory factory, string method, float value, bool shown)
        {
            // Every row sits at (300, 0); only the y passed to Slider separates them, giving 200,
            // 100, 0 and -100.
            var row = Go(name + "Row", parent, 300, 0);
            UILabel label;
            Slider(row, name + "Slider", y, factory, method, out label, name, value);
            // Visibility is applied after the slider is built, so a hidden row still has its
            // slider and label.
            row.SetActive(shown);
            return label;
        }

        // A bubble: Bubble, its layout (the root itself), trigger collider, trigger handler and event listener on the root.
        private GameObject BubblePrefab()
        {
            var root = Go("Bubble", Prefabs);
            var bubble = root.AddComponent<Bubble>();
            // The root is its own layout, so moving the bubble moves every layer.
            bubble.BubbleLayout = root.transform;
            bubble.CircleCollider2D = root.AddComponent<CircleCollider2D>();
            // A radius of 125 is half the 250 background.
            bubble.CircleCollider2D.radius = 125;
            bubble.TriggerHandler = root.AddComponent<OnTriggerHandler>();
            bubble.EventListener = root.AddComponent<UIEventListener>();
            // Depths 30 to 34 stack background, label and star, then the two splash layers and the
            // coloured splash on top.
            bubble.Background = Sprite(root, "Background", "bubble_0_0", 0, 0, 250, 250, 30);
            bubble.Label = Label(root, "Label", "", 0, 0, 31);
            bubble.Star = Sprite(root, "Star", "star_0", 0, 0, 120, 120, 31);
            bubble.SplashLayers = new List<UISprite>
            {
                Sprite(root, "SplashLayer1", "bubble_splash_1_0", 0, 0, 300, 300, 32),
                Sprite(root, "SplashLayer2", "bubble_splash_1_1", 0, 0, 300, 300, 33)
            };
            bubble.ColoredSplashLayer = Sprite(root, "ColoredSplashLayer", "bubble_splash_colored", 0, 0, 300, 300, 34);
            return root;
        }
    }
}
