/*
 * Layer that lays out and reveals novel text. NovelLayer owns a NovelLayoutText for layout and
 * per-character timing, plus a GameObject carrying a NovelLayerGameObject, and it builds that
 * object's transform from its status on each update. Any change of text area clears the text
 * already laid out. NovelNameLayer drops everything up to the last full-width ＠ before passing
 * text on.
 */
using UnityEngine;
using System;

using DalraDor.Text;
using DalraDor.Utility;
using DalraDor.Status;

namespace DalraDor
{
    public class NovelNameLayer : NovelLayer
    {
        public NovelNameLayer()
        {
        }

        public override void SetText(string text)
        {
            base.SetText(ConvertNameText(text));
        }

        /// <summary>
        /// "abc＠Name" gives "Name", text ending with ＠ gives an empty string, and text without ＠ is
        /// returned unchanged.
        /// </summary>
        private string ConvertNameText(string text)
        {
            var endIndex = text.LastIndexOf('＠');
            if(endIndex < 0)
            {
                return text;
            }
            endIndex = endIndex + 1;
            if(endIndex < text.Length)
            {
                return text.Substring(endIndex);
            }

            return "";
        }
    }

    // レイヤー表示物
    public class NovelLayer : CsLayerBase
    {
        public NovelLayerGameObject LayerGameObject { get; private set; }
        private NovelLayoutText NovelLayoutText;
        private const bool IsDisplayTextArea = false;
        private Rect textArea;
        /// <summary>
        /// Assigning the area, or either corner below, pushes it to the layout and clears any text
        /// already laid out.
        /// </summary>
        public Rect TextArea
        {
            get { return textArea; }
            set
            {
                textArea = value;
                SetLayoutRect();
            }
        }
        public Vector2 MinTextPosition
        {
            get { return textArea.min; }
            set
            {
                textArea.min = value;
                SetLayoutRect();
            }
        }
        public Vector2 MaxTextPosition
        {
            get { return textArea.max; }
            set
            {
                textArea.max = value;
                SetLayoutRect();
            }
        }

        public Vector2 TextAreaSize
        {
            get
            {
                return textArea.size;
            }
        }

        public int FontSize => (int)NovelLayoutText.TextFontSize;

        public bool IsAnimate => NovelLayoutText.IsAnimate;

        public bool enableCorrectPosition = true;

        /// <summary>
        /// Initialize uses LayerId in the object name, so the id is set first.
        /// </summary>
        public NovelLayer()
        {
            LayerType = LayerType.NovelLayer;
            LayerId = new CsLayerId(this, -1);
            Initialize();
        }

        /// <summary>
        /// The guard keeps a second Dispose from touching the text and object that were already set
        /// to null.
        /// </summary>
        public override void Dispose()
        {
            if (!isDispose)
            {
                NovelLayoutText.Dispose();
                NovelLayoutText = null;

                LayerGameObject?.Dispose();
                LayerGameObject = null;
            }

            base.Dispose();
        }

        public override void Reset()
        {
            ClearText();
        }

        public override void Update()
        {
            base.Update();
            // Advances character reveal timing by the global frame delta.
            NovelLayoutText.Update(SingletonMonoBehaviour<DalraDor>.Instance.DeltaTime);
        }

        public override void UpdateStatus()
        {
            var t = BaseGameObject.transform;

            // Position and shift are combined, then moved by half the screen resolution when
            // enableCorrectPosition is set, and then by the anchor, all with FlipY applied. A
            // linked relative status can afterwards add to position, rotation and scale.
            Vector3 position = Status.Position.FlipY() + Status.Shift.FlipY();
            Quaternion rotation;
            Vector3 scale;

            if (enableCorrectPosition)
            {
                var halfResolution = (Vector3)(SystemData.Instance.ScreenResolution / 2);
                position -= halfResolution.FlipY();
            }
            position -= Status.Anchor.FlipY();

            var rotationEuler = Status.Rotate;
            var scaleVec = Status.Scale;
            if (LinkedRelativeStatus != null)
            {
                LinkedRelativeStatus.AddStatus(ref position, ref rotationEuler, ref scaleVec);
            }

            // Rotation is built about x (right), then y (up), then z (back), so a positive z turns
            // the opposite way from Unity's forward axis. Changing this order changes the result
            // for combined angles.
            rotation = Quaternion.AngleAxis(rotationEuler.x, Vector3.right);
            rotation *= Quaternion.AngleAxis(rotationEuler.y, Vector3.up);
            rotation *= Quaternion.AngleAxis(rotationEuler.z, Vector3.back);
            scale = scaleVec;

            t.localPosition = position;
            t.localRotation = rotation;
            t.localScale = scale;
            // Shown only when the status says display and the layer is not temporarily hidden.
            BaseGameObject.SetActive(Status.IsDisplay && !temporaryHide);

            base.UpdateStatus();
        }

        private void Initialize()
        {
            // The layout text is created first because the area setup below reads FontSize from it
            // and pushes the area into it.
            NovelLayoutText = new NovelLayoutText(this);

            BaseGameObject = new GameObject();
            BaseGameObject.name = $"NovelLayer {LayerId.IdNumber}";

            LayerGameObject = BaseGameObject.AddComponent<NovelLayerGameObject>();
            LayerGameObject.Initialize(this);

            // The default area is 34 characters wide and 20 lines of 1.5 font sizes tall, centered
            // on x 0 with its top at y 200; with font size 24 that is 816 by 720, starting at
            // (-408, 200).
            var w = FontSize * 34;
            var h = FontSize * 1.5f * 20;
            SetTextArea(new Vector2(-w / 2, 200), new Vector2(w, h));
        }

        protected override void OnChangeParent(CsLayerBase parentLayer)
        {
            base.OnChangeParent(parentLayer);

            // Only a CsLayer parent carries a game object to attach to; with any other parent the
            // object stays where it is.
            if (!(parentLayer is CsLayer layerGameObject))
            {
                return;
            }

            LayerGameObject?.SetParent(layerGameObject.LayerGameObject);
        }

        public void SetTextArea(Vector2 position, Vector2 size)
        {
            TextArea = new Rect(position, size);
            SetLayoutRect();
        }

        private void SetLayoutRect()
        {
            NovelLayoutText.Rect = TextArea;
            NovelLayoutText.Clear();
            LayerGameObject?.ChangeArea(TextArea);
        }

        public void ClearText()
        {
            NovelLayoutText.Clear();
        }

        public void FlushText()
        {
            NovelLayoutText.Flush();
        }

        public virtual void SetText(string text)
        {
            NovelLayoutText.Add(text);
        }

        public void SetText(string[] texts)
        {
            NovelLayoutText.Add(texts);
        }

        public void SetFontSize(int fontSize)
        {
            var pt = new LayoutFontSize(fontSize);
            NovelLayoutText.SetFontSize(pt);
        }

        public void SetFontSize(LayoutFontSize layoutFontSize)
        {
            NovelLayoutText.SetFontSize(layoutFontSize);
        }

        public LayoutFontSize GetLayoutFontSize()
        {
            return NovelLayoutText.LayoutFontSize;
        }

        public void SetKinsokuMargin(int marginSize)
        {
            NovelLayoutText.SetKinsokuMargin(marginSize);
        }

        public Vector3 ConvertPosition(float x, float y)
        {
            return new Vector3(x, y, 0);
        }

        /// <summary>
        /// The value becomes the layout's per-character offset ratio and applies only to text laid
        /// out afterwards.
        /// </summary>
        public void SetTextSpeed(float speed)
        {
            NovelLayoutText.SetTextSpeed(speed);
        }

        public void LogOutput(string path)
        {
            NovelLayoutText.LogOutput(path);
        }

        public void SetLineFeedSize(int size)
        {
            NovelLayoutText.SetLineFeedSpaceSize(size);
        }

        public void SetEnableRubi(bool isEnable)
        {
            NovelLayoutText.IsEnableRubi = isEnable;
        }
    }
}
