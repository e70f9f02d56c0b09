using Assets.FenvilorLib.Unity3D.ChildLock;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Popup;
using UnityEngine;

namespace Player
{
    // Pop-up and child-lock banner prefabs. Pop-ups are added under a page (unscaled), so they measure in pixels.
    public partial class Scene
    {
        private static int W { get { return Screen.width; } }
        private static int H { get { return Screen.height; } }

        // The full-screen dimmer behind a pop-up; its collider keeps touches off the page below.
        private static UIWidget Dimmer(GameObject root)
        {
            var background = Sprite(root, "Background", "popup_dimmer", 0, 0, W, H, 0);
            background.color = new Color(0, 0, 0, 0.5f);
            Collider(background.gameObject, W, H);
            return background;
        }

        private static UIAnchor Anchor(GameObject go, GameObject container, UIAnchor.Side side, float x, float y)
        {
            var anchor = go.AddComponent<UIAnchor>();
            anchor.container = container;
            anchor.side = side;
            anchor.relativeOffset = new Vector2(x, y);
            return anchor;
        }

        // A text pop-up button: sprite, collider and anchor, with a stretched label child named labelName.
        private static GameObject TextButton(GameObject widget, string name, string labelName, float x, bool simple, out UILabel label)
        {
            var go = Sprite(widget, name, "popup_button", 0, 0, W / 4, H / 8, 5).gameObject;
            Collider(go, W / 4, H / 8);
            Anchor(go, widget, UIAnchor.Side.Center, x, -0.3f);
            label = Label(go, labelName, "", 0, 0, 6);
            label.gameObject.AddComponent<UIStretch>().container = go;
            if (simple)
            {
                go.AddComponent<UIButtonSimple>();
            }
            return go;
        }

        private GameObject TextPopUpPrefab(string name, bool input)
        {
            var root = Go(name, Prefabs);
            root.AddComponent<UIPanel>().depth = 40;
            var popUp = input ? root.AddComponent<InputPopUp>() : root.AddComponent<TextPopUp>();
            popUp.Background = Dimmer(root);
            var widget = Go("PopUpWidget", root);
            popUp.PopUpWidget = Widget<UISprite>(widget, W * 3 / 4, H * 13 / 20, 1);
            var stretch = widget.AddComponent<UIStretch>();
            stretch.style = UIStretch.Style.Both;
            stretch.relativeSize = popUp.PopupRelativeSize;
            var header = Go("HeaderPanel", widget);
            popUp.HeaderPanel = header.AddComponent<UIPanel>();
            popUp.Title = Label(header, "Title", "", 0, 0, 3);
            Anchor(popUp.Title.gameObject, widget, UIAnchor.Side.Top, 0, -0.15f);
            popUp.Message = Label(widget, "Message", "", 0, 0, 3);
            Anchor(popUp.Message.gameObject, widget, UIAnchor.Side.Center, 0, 0);
            popUp.OkButton = TextButton(widget, "OkButton", "OkButtonLable", -0.24f, true, out popUp.OkButtonLable);
            popUp.CancelButton = TextButton(widget, "CancelButton", "CancelButtonLable", 0.24f, true, out popUp.CancelButtonLable);
            popUp.LaterButton = TextButton(widget, "LaterButton", "LaterButtonLabel", 0, false, out popUp.LaterButtonLabel);
            popUp.CrossCancel = Sprite(widget, "CrossCancel", "popup_cross", W * 3 / 8 - 30, H * 13 / 40 - 30, 40, 40, 5).gameObject;
            Collider(popUp.CrossCancel, 40, 40);
            if (input)
            {
                var field = Sprite(widget, "Input", "popup_input", 0, -H / 10, W / 2, H / 10, 4).gameObject;
                Collider(field, W / 2, H / 10);
                var uiInput = field.AddComponent<UIInput>();
                uiInput.label = Label(field, "InputLabel", "", 0, 0, 5);
                ((InputPopUp)popUp).Input = uiInput;
            }
            return root;
        }

        private GameObject ImagePopUpPrefab()
        {
            var root = Go("ImagePopUp", Prefabs);
            root.AddComponent<UIPanel>();
            var popUp = root.AddComponent<ImagePopUp>();
            popUp.Background = Dimmer(root);
            var message = Picture(root, "Message", null, 0, H / 10, W * 3 / 4, H * 3 / 5, 1);
            popUp.Message = message;
            popUp.YesButton = ImageButton(message.gameObject, "YesButton", -W / 4);
            popUp.LaterButton = ImageButton(message.gameObject, "LaterButton", 0);
            popUp.CancelButton = ImageButton(message.gameObject, "CancelButton", W / 4);
            return root;
        }

        // Callers add the button component themselves.
        private static GameObject ImageButton(GameObject message, string name, float x)
        {
            var go = Sprite(message, name, "popup_" + name, x, -H * 2 / 5, W / 4, H / 8, 5).gameObject;
            Collider(go, W / 4, H / 8);
            return go;
        }

        // A simple image pop-up: Yes is child-locked (callers cast it to UIButtonLockable), Cancel and Later are plain.
        // Its panel sits above the pages at the depth the code gives text pop-ups, as the scene's prefab would.
        private GameObject SimpleImagePopUpPrefab(string name, string foreground, bool later)
        {
            var root = Go(name, Prefabs);
            root.AddComponent<UIPanel>().depth = 40;
            var popUp = root.AddComponent<SimpleImagePopUp>();
            popUp.Background = Dimmer(root);
            var widget = Go("PopUpWidget", root);
            popUp.PopUpWidget = Widget<UIWidget>(widget, W * 4 / 5, H * 4 / 5, 1);
            popUp.ColoredBackground = Sprite(widget, "ColoredBackground", "popup_colored_background", 0, 0, W * 4 / 5, H * 4 / 5, 2);
            popUp.Foreground = Sprite(widget, "Foreground", foreground, 0, H / 20, W * 7 / 10, H * 11 / 20, 3);
            var yes = Button<UIButtonLockable>(widget, "YesButton", "button_yes", -W / 5, -H * 3 / 10, W / 5, H / 8, 5);
            yes.UseChildLock = true;
            popUp.YesButton = yes;
            popUp.CancelButton = Button<UIButtonSimple>(widget, "CancelButton", "button_cancel", W / 5, -H * 3 / 10, W / 5, H / 8, 5);
            if (later)
            {
                popUp.LaterButton = Button<UIButtonSimple>(widget, "LaterButton", "button_later", 0, -H * 3 / 10, W / 5, H / 8, 5);
            }
            return root;
        }

        // The balloon banner that counts down the seconds of a child-locked hold.
        private GameObject ChildLockPrefab()
        {
            var root = Go("ChildLockBanner", Prefabs);
            root.AddComponent<UIPanel>();
            var banner = root.AddComponent<UIChildLockBannerBalloon>();
            banner.Background = Sprite(root, "Background", "balloon", 0, 0, 300, 150, 1).transform;
            var text = Go("Text", root);
            banner.Text = text.transform;
            banner.Seconds = Sprite(text, "Seconds", "3", -40, 0, 60, 80, 2);
            banner.Suffix = Sprite(text, "Suffix", "plural_suffix", 60, 0, 140, 80, 2);
            return root;
        }
    }
}
