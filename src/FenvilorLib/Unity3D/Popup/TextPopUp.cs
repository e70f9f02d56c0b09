/*
 * A configurable NGUI message pop-up with a title, a message and up to three buttons. It scales
 * its fonts to the screen and sizes itself through a UIStretch. The font-size and alignment
 * setters apply their change to the labels at once, while PopupRelativeSize is pushed to the
 * stretch in Awake and again on every Update. Awake either drops the window in with a bounce or
 * hides it for 50 ms, and Close either shrinks and fades it or hands over to the base class,
 * depending on the shared AnimateOpenClose flag. Disabling the object destroys it.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Animations.EasingFunction;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Timer;
using Boomlagoon.JSON;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Popup
{
    public class TextPopUp : PopUpBase
    {
        public GameObject CancelButton;
        public UILabel CancelButtonLable;
        public GameObject LaterButton;
        public UILabel LaterButtonLabel;
        public GameObject OkButton;
        public UILabel OkButtonLable;
        public UILabel Title;
        public UILabel Message;
        public UIWidget PopUpWidget;
        public UIPanel HeaderPanel;
        public GameObject CrossCancel;
        /// <summary>
        /// Font sizes are base values for a reference size of 20. CalculateAndSetFontSizes
        /// multiplies them by a screen-dependent factor before assigning them to the labels.
        /// </summary>
        private float _titleFontSize = 20;
        private float _messageFontSize = 19;
        private float _cancelFontSize = 18;
        private float _laterFontSize = 20;
        private float _okFontSize = 20;
        /// <summary>
        /// Width and height of the popup widget's UIStretch, given as fractions. SizeType
        /// overwrites this with fixed presets.
        /// </summary>
        public Vector2 PopupRelativeSize = new Vector2(0.75f, 0.65f);
        private TextPopupType _sizeType = TextPopupType.CenteredPopup;
        private TextAlignment _messageAlignment = TextAlignment.Center;
        private TextAlignment _titleAlignment = TextAlignment.Center;
        private bool _messageColorBlack = true;

        /// <summary>
        /// Write-only. Awake hides the cross, so a caller must set this afterwards for the cross to
        /// appear, and ExtendCrossCollider only acts while the cross is active.
        /// </summary>
        public bool CrossCancelVisible
        {
            set { CrossCancel.gameObject.SetActive(value); }
        }

        public float TitleFontSize
        {
            get { return _titleFontSize; }
            set
            {
                _titleFontSize = value;
                CalculateAndSetFontSizes();
            }
        }

        public float MessageFontSize
        {
            get { return _messageFontSize; }
            set
            {
                _messageFontSize = value;
                CalculateAndSetFontSizes();
            }
        }

        public float CancelFontSize
        {
            get { return _cancelFontSize; }
            set
            {
                _cancelFontSize = value;
                CalculateAndSetFontSizes();
            }
        }

        public float LaterFontSize
        {
            get { return _laterFontSize; }
            set
            {
                _laterFontSize = value;
                CalculateAndSetFontSizes();
            }
        }

        public float OkFontSize
        {
            get { return _okFontSize; }
            set
            {
                _okFontSize = value;
                CalculateAndSetFontSizes();
            }
        }

        public TextPopupType SizeType
        {
            get { return _sizeType; }
            set
            {
                _sizeType = value;
                // FullScreenPopup gives 0.94 × 0.94 with left-aligned message text, and
                // CenteredPopup restores the 0.75 × 0.65 default with centred text. Any other
                // value throws ArgumentOutOfRangeException after the field has already been
                // assigned. The new size reaches the stretch on the next Update.
                switch (_sizeType)
                {
                    case TextPopupType.FullScreenPopup:
                        PopupRelativeSize = new Vector2(0.94f, 0.94f);
                        MessageAlignment = TextAlignment.Left;
                        break;
                    case TextPopupType.CenteredPopup:
                        {
                            PopupRelativeSize = new Vector2(0.75f, 0.65f);
                            MessageAlignment = TextAlignment.Center;
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public TextAlignment MessageAlignment
        {
            get { return _messageAlignment; }
            set
            {
                _messageAlignment = value;
                // Message must carry a UIAnchor; otherwise messageAnchor is null and the first
                // assignment below throws.
                var messageAnchor = Message.GetComponent<UIAnchor>();
                switch (_messageAlignment)
                {
                    // Left and Right move the pivot and the anchor side to that edge and set a
                    // horizontal relative offset of 0.1 or -0.1, keeping the current vertical
                    // offset. Center sets both offsets, vertical included, to zero.
                    case TextAlignment.Left:
                        Message.pivot = UIWidget.Pivot.Left;
                        messageAnchor.side = UIAnchor.Side.Left;
                        messageAnchor.relativeOffset = new Vector2(0.1f, messageAnchor.relativeOffset.y);
                        break;
                    case TextAlignment.Center:
                        Message.pivot = UIWidget.Pivot.Center;
                        messageAnchor.side = UIAnchor.Side.Center;
                        messageAnchor.relativeOffset = new Vector2(0, 0);
                        break;
                    case TextAlignment.Right:
                        Message.pivot = UIWidget.Pivot.Right;
                        messageAnchor.side = UIAnchor.Side.Right;
                        messageAnchor.relativeOffset = new Vector2(-0.1f, messageAnchor.relativeOffset.y);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public TextAlignment TitleAlignment
        {
            get { return _titleAlignment; }
            set
            {
                _titleAlignment = value;
                Title.pivot = UIWidget.Pivot.Left;
                var titleAnchor = Title.GetComponent<UIAnchor>();
                // Same mapping as MessageAlignment, applied to the title label and its UIAnchor.
                switch (_titleAlignment)
                {
                    case TextAlignment.Left:
                        Title.pivot = UIWidget.Pivot.Left;
                        titleAnchor.side = UIAnchor.Side.Left;
                        titleAnchor.relativeOffset = new Vector2(0.1f, titleAnchor.relativeOffset.y);
                        break;
                    case TextAlignment.Center:
                        Title.pivot = UIWidget.Pivot.Center;
                        titleAnchor.side = UIAnchor.Side.Center;
                        titleAnchor.relativeOffset = new Vector2(0, 0);
                        break;
                    case TextAlignment.Right:
                        Title.pivot = UIWidget.Pivot.Right;
                        titleAnchor.side = UIAnchor.Side.Right;
                        titleAnchor.relativeOffset = new Vector2(-0.1f, titleAnchor.relativeOffset.y);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public int Depth
        {
            set
            {
                gameObject.GetComponent<UIPanel>().depth = value;
                // The header panel is kept one depth above the main panel so the header draws over
                // the body.
                HeaderPanel.depth = value + 1;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            CalculateAndSetFontSizes();
            SettingStretch();
            CrossCancelVisible = false;
            // With animation on, the widget starts Screen.height units up in local space. A
            // one-second bounce-out animation then rewrites its y coordinate on every tick,
            // leaving x unchanged.
            if (AnimateOpenClose)
            {
                PopUpWidget.transform.localPosition = new Vector3(PopUpWidget.transform.localPosition.x, Screen.height);
                var animation = new DoubleAnimation
                {
                    Duration = TimeSpan.FromSeconds(1),
                    EasingFunction = new BounceEase { EasingMode = EasingMode.EaseOut },
                    From = Screen.height
                };

                animation.Tick += (value) =>
                {
                    PopUpWidget.transform.localPosition = new Vector3(PopUpWidget.transform.localPosition.x, (float)value);
                };
                var storyboard = this.gameObject.AddComponent<Storyboard>();
                storyboard.Children.Add(animation);
                storyboard.Begin();
            }
            else
            {
                // Without animation, both panels are made fully transparent, and a 50 ms
                // DispatcherTimer makes them opaque once, then stops and removes itself. The
                // pop-up therefore appears after that delay, all at once, with no fade.
                var panel = this.gameObject.GetComponent<UIPanel>();
                panel.alpha = HeaderPanel.alpha = 0;
                var dt = this.gameObject.AddComponent<DispatcherTimer>();
                dt.Interval=new TimeSpan(0, 0, 0, 0, 50);
                dt.Tick += (sender, args) =>
                    {
                        panel.alpha = HeaderPanel.alpha = 1;
                        dt.Stop();
                        Destroy(dt);
                    };
                dt.Begin();
            }
        }

        protected override void Update()
        {
            // Re-applied every frame, so changes to PopupRelativeSize, including those made by
            // SizeType, reach the stretch, and the cross's collider follows its widget's current
            // size.
            SettingStretch();
            ExtendCrossCollider();
            base.Update();
        }

        private void OnDisable()
        {
            // Disabling the pop-up destroys its GameObject, so a hidden pop-up cannot be shown
            // again and a new one has to be created.
            Destroy(gameObject);
        }

        private void CalculateAndSetFontSizes()
        {
            // The factor depends only on screen height and is larger in landscape. On a 1024 × 768
            // landscape screen it is 768 × 0.055 / 20 = 2.112, so the title's 20 becomes 42 and
            // the message's 19 becomes 40 after truncation. A portrait screen 1024 high gives 1024
            // × 0.04 / 20 = 2.048 and a title size of 40.
            var proportion = Screen.width > Screen.height 
                ? (Screen.height)*0.055f/20 
                : (Screen.height)*0.04f/20;

            Title.fontSize = (int)(TitleFontSize * proportion);
            Message.fontSize = (int)(MessageFontSize * proportion);
            CancelButtonLable.fontSize = (int)(CancelFontSize * proportion);
            LaterButtonLabel.fontSize = (int)(LaterFontSize * proportion);
            OkButtonLable.fontSize = (int)(OkFontSize * proportion);
        }

        public bool MessageColorBlack
        {
            get { return _messageColorBlack; }
            set
            {
                _messageColorBlack = value;
                Message.color = _messageColorBlack ? Color.black : Color.white;
            }
        }

        /// <summary>
        /// Assumes PopUpWidget carries a UIStretch. Only its relative size is changed; the other
        /// stretch settings stay as they are.
        /// </summary>
        private void SettingStretch()
        {
            var stretchPopup = PopUpWidget.GetComponent<UIStretch>();
            stretchPopup.relativeSize = PopupRelativeSize;
        }

        private void ExtendCrossCollider()
        {
			// The collider is resized only while the cross is visible; a hidden cross keeps its
			// last collider size.
			if(!CrossCancel.activeInHierarchy) return;

            var crossWidget = CrossCancel.GetComponent<UIWidget>();
            var crossCollider = CrossCancel.GetComponent<BoxCollider>();
			// Enlarges the touch area around the cross: a 40 × 40 widget gets a 64 × 60 collider,
			// and the z size is set to 0.
			crossCollider.size = new Vector3(crossWidget.width * 1.6f, crossWidget.height * 1.5f);
        }

        public void SetButtonsCount(int count, bool okButtonLeft)
        {
            // Counts other than 1, 2 or 3 change nothing. With one button only OK stays, with its
            // horizontal offset set to 0 and its vertical offset kept.
            if (count == 1)
            {
                LaterButton.SetActive(false);
                CancelButton.SetActive(false);
                OkButton.GetComponent<UIAnchor>().relativeOffset.x = 0;
            }
            if (count == 2)
            {
                // With two buttons, OK and Cancel get label stretches of 0.34 × 0.17 and sit at
                // ±0.24 horizontally and -0.3 vertically. okButtonLeft swaps the signs of their
                // two horizontal offsets, and Later is hidden.
                OkButton.GetComponentInChildren<UILabel>().GetComponent<UIStretch>().relativeSize = new Vector2(0.34f, 0.17f);
                CancelButton.GetComponentInChildren<UILabel>().GetComponent<UIStretch>().relativeSize = new Vector2(0.34f, 0.17f);
                OkButton.GetComponent<UIAnchor>().relativeOffset = new Vector2(okButtonLeft ? 0.24f : -0.24f, -0.3f);
                CancelButton.GetComponent<UIAnchor>().relativeOffset = new Vector2(okButtonLeft ? -0.24f : 0.24f, -0.3f);
                LaterButton.SetActive(false);
            }
            if (count == 3)
            {
                // With three buttons, Later sits at horizontal offset 0 and OK and Cancel at
                // ±0.32. OK's label stretch is slightly larger than the other two.
                LaterButton.SetActive(true);
                OkButton.GetComponentInChildren<UILabel>().GetComponent<UIStretch>().relativeSize = new Vector2(0.24f, 0.18f);
                CancelButton.GetComponentInChildren<UILabel>().GetComponent<UIStretch>().relativeSize = new Vector2(0.225f, 0.17f);
                LaterButton.GetComponentInChildren<UILabel>().GetComponent<UIStretch>().relativeSize = new Vector2(0.225f, 0.17f);
				OkButton.GetComponent<UIAnchor>().relativeOffset = new Vector2(okButtonLeft ? 0.32f : -0.32f, -0.3f);
				CancelButton.GetComponent<UIAnchor>().relativeOffset = new Vector2(okButtonLeft ? -0.32f : 0.32f, -0.3f);
                LaterButton.GetComponent<UIAnchor>().relativeOffset = new Vector2(0, -0.3f);
            }
        }

        public void SetTitle(string text)
        {
            Title.text = text;
        }

        public void SetMessage(string text)
        {
            Message.text = text;
        }

        public void SetOkButtonLable(string text)
        {
            OkButtonLable.text = text;
        }

        public void SetCancelButtonLable(string text)
        {
            CancelButtonLable.text = text;
        }


        public override void Close(Action onComplete)
        {
            // Without animation, closing is left to the base class, which also receives
            // onComplete.
            if (!AnimateOpenClose)
            {
                base.Close(onComplete);
                return;
            }
            // The animated close runs for 0.2 s, scaling the widget down from 1 and fading
            // Background with the same value. onComplete, if given, runs only once the storyboard
            // completes.
            var closeAnimation = new DoubleAnimation
            {
                Duration = TimeSpan.FromSeconds(0.2),
                From = 1f
            };

            closeAnimation.Tick += value =>
            {
                PopUpWidget.transform.localScale = new Vector3((float)value, (float)value);
                Background.alpha = (float)value;
            };
            var storyboard = gameObject.AddComponent<Storyboard>();
            storyboard.Children.Add(closeAnimation);
            storyboard.Begin();
            storyboard.Completed += (sender, args) =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                };
        }
    }
}
