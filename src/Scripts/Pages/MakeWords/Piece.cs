/*
 * Implements one draggable letter piece of a word puzzle together with the table of per-shape
 * layout values that configures it. Init selects the shape row by Type, sizes the sprites and
 * collider, sets the label and stacks the layers by depth; Width and Height are set there, and
 * MoveTo and IsNearly rely on them. AddPlace draws the target outline and records TargetPosition,
 * which SnapOnTargetPosition later uses to lock the piece in place, play its sounds and make it
 * clickable to repeat the letter. Outlines sit at depth 4, and snapped pieces are reset to depth 5
 * and above, so a snapped piece draws over the outlines.
 */
using Assets.FenvilorLib.Unity3D.Layout;
using Assets.FenvilorLib.Unity3D.Pages;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Pages.MakeWords
{
    public class Piece: MonoBehaviour
    {
        public string Letter;
        public Color Color;
        public int Type;
        public int BaseDepth;

        public UISprite ColoredLayer;
        public UISprite ShadowLayer;
        public UISprite ForegroundLayer;
        public UILabel Label;

        public BoxCollider BoxCollider;

        public bool IsSnapped;

        public int Width;
        public int Height;

        public string ColoredLayerTemplate = "piece_{0}_color";
        public string ShadowLayerTemplate = "piece_{0}_shadow";
        public string ForegroundLayerTemplate = "piece_{0}_foreground";
        public string PlaceLayerTemplate = "piece_{0}_place";
        public Vector2 TargetPosition;

        /// <summary>
        /// There is one row per shape, indexed by Type - 1, so Type ranges from 1 to 7; fields left
        /// unset default to 0.
        /// </summary>
        public List<PieceModel> Configs = new List<PieceModel>(new[]
            {
                new PieceModel { BoxColliderCenterX = -40, BoxColliderWidth = 350, LabelXLocation = -40, Width = 434 },
                new PieceModel { BoxColliderCenterX = -40, BoxColliderWidth = 350, Width = 436 },
                new PieceModel { BoxColliderWidth = 350, Width = 360 },
                new PieceModel { BoxColliderWidth = 350, LabelXLocation = 40, Width = 356 },
                new PieceModel { BoxColliderCenterX = 40, BoxColliderWidth = 354, LabelXLocation = 50, Width = 432 },
                new PieceModel { BoxColliderWidth = 356, Width = 512 },
                new PieceModel { BoxColliderWidth = 354, LabelXLocation = -21, Width = 354 }
            });

        public void Init(int type, Color color, char letter, int depth, Vector3 position)
        {
            Type = type;
            ColoredLayer.color = color;
            Color = color;
            Letter = letter.ToString();
            // Only the label is upper-cased; Letter keeps the case it was given because it is
            // later passed to the letter-sound calls.
            Label.text = Letter.ToUpper();
            ColoredLayer.spriteName = string.Format(ColoredLayerTemplate, Type);
            ShadowLayer.spriteName = string.Format(ShadowLayerTemplate, Type);
            ForegroundLayer.spriteName = string.Format(ForegroundLayerTemplate, Type);
            // A Type of 0 or above 7 throws here because the index falls outside the list.
            PieceModel pieceModel = Configs[Type - 1];
            Vector3 center = BoxCollider.center;
            center.x = pieceModel.BoxColliderCenterX;
            BoxCollider.center = center;
            Vector3 size = BoxCollider.size;
            size.x = pieceModel.BoxColliderWidth;
            BoxCollider.size = size;
            Vector3 pos = Label.transform.localPosition;
            pos.x = pieceModel.LabelXLocation;
            Label.transform.localPosition = pos;
            // The chained assignment gives the shape width to all three layers and to Width, while
            // Height below is taken from the sprite's existing height rather than from the table.
            Width = ForegroundLayer.width = ShadowLayer.width = ColoredLayer.width = pieceModel.Width;
            Height = ColoredLayer.height;
            SetDepth(depth);
            // Translate adds the position as an offset to the current one rather than replacing
            // it.
            transform.Translate(position);
        }

        /// <summary>
        /// The four layers take consecutive depths from colored to label, so a depth of 10 gives
        /// 10, 11, 12 and 13.
        /// </summary>
        public void SetDepth(int depth)
        {
            BaseDepth = depth;
            ColoredLayer.depth = BaseDepth;
            ShadowLayer.depth = BaseDepth + 1;
            ForegroundLayer.depth = BaseDepth + 2;
            Label.depth = BaseDepth + 3;
        }

        public void MoveTo(Vector2 newPosition, float scaleCoeff)
        {
            // Dividing the screen size by the scale converts it to local units. Each half-range
            // then keeps the whole piece on screen around its centre: with a bounds width of 2048
            // and Width 434, halfWidth is 807, so an x of 1000 is clamped to 807.
            var bounds = Stretch.ScreenSize / scaleCoeff;
            Vector2 inner = newPosition;
            float halfWidth = (bounds.x - Width) * 0.5f;
            float halfHeight = (bounds.y - Height) * 0.5f;
            if (inner.x < -halfWidth)
            {
                inner.x = -halfWidth;
            }
            if (inner.y < -halfHeight)
            {
                inner.y = -halfHeight;
            }
            if (inner.x > halfWidth)
            {
                inner.x = halfWidth;
            }
            if (inner.y > halfHeight)
            {
                inner.y = halfHeight;
            }
            transform.localPosition = inner;
        }

        public bool IsNearly(Vector2 position)
        {
            Vector3 piecePosition = transform.localPosition;
            float halfHeight = Height * 0.5f;
            float halfWidth = Width * 0.5f;
            float minx = piecePosition.x - halfWidth;
            float miny = piecePosition.y - halfHeight;
            float maxx = piecePosition.x + halfWidth;
            float maxy = piecePosition.y + halfHeight;
            // The box is open on its lower edges and closed on its upper ones, so a point exactly
            // on the left or bottom edge does not count as inside.
            return minx < position.x && miny < position.y && position.x <= maxx && position.y <= maxy;
        }

        public void SnapOnTargetPosition(System.Action<Piece> onComplete)
        {
            transform.localPosition = TargetPosition;
            IsSnapped = true;
            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.PlaySound("click1");
            // The callback hands this piece back to onComplete once the deferred letter sound
            // finishes.
            Application.AppMediaPlayer.DeferredSoundPlay(Letter, 200, false, () =>
            {
                onComplete(this);
            });
            // The button is attached to the collider's object so that tapping a snapped piece
            // stops other sounds and repeats its letter.
            var button = BoxCollider.gameObject.AddComponent<UIButtonSimple>();
            button.Click += (o, args) =>
            {
                Application.AppMediaPlayer.StopAllSounds();
                Application.AppMediaPlayer.SoundLetter(Letter);
            };
            SetDepth(5);

        }

        public void AddPlace(GameObject placesLayout,  Vector2 targetPosition)
        {
            // The outline copies the colored layer's atlas and size, so Init must run first for
            // the outline to match the piece.
            UISprite place = NGUITools.AddChild<UISprite>(placesLayout);
            place.atlas = ColoredLayer.atlas;
            place.spriteName = string.Format(PlaceLayerTemplate, Type);
            place.width = ColoredLayer.width;
            place.height = ColoredLayer.height;
            place.depth = 4;
            TargetPosition = targetPosition;
            place.transform.localPosition = TargetPosition;
        }

    }

    public class PieceModel
    {
        public float LabelXLocation;
        public float BoxColliderWidth;
        public float BoxColliderCenterX;
        public int Width;
    }
}
