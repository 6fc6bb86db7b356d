// A stand-in for the FontAwesome.Sharp library (not served), written from the secure client's callers:
// a WinForms button that draws one icon (IconChar) in IconColor at IconSize, with Flip and Rotation.
// The icon font is not available, so the icons the client uses are drawn with plain shapes.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FontAwesome.Sharp
{
    public enum IconChar
    {
        None = 0,
        TimesCircle
    }

    public enum FlipOrientation
    {
        Normal = 0,
        Horizontal,
        Vertical
    }

    public class IconButton : Button
    {
        private IconChar _iconChar;
        private Color _iconColor = Color.Black;
        private int _iconSize = 48;
        private FlipOrientation _flip;
        private double _rotation;

        public IconChar IconChar
        {
            get => _iconChar;
            set { _iconChar = value; Invalidate(); }
        }

        public Color IconColor
        {
            get => _iconColor;
            set { _iconColor = value; Invalidate(); }
        }

        public int IconSize
        {
            get => _iconSize;
            set { _iconSize = value; Invalidate(); }
        }

        public FlipOrientation Flip
        {
            get => _flip;
            set { _flip = value; Invalidate(); }
        }

        public double Rotation
        {
            get => _rotation;
            set { _rotation = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (_iconChar == IconChar.None)
            {
                return;
            }

            int size = Math.Max(1, Math.Min(_iconSize, Math.Min(ClientSize.Width, ClientSize.Height)) - 4);
            var bounds = new RectangleF((ClientSize.Width - size) / 2f, (ClientSize.Height - size) / 2f, size, size);

            GraphicsState state = e.Graphics.Save();
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.TranslateTransform(bounds.X + size / 2f, bounds.Y + size / 2f);
            e.Graphics.RotateTransform((float)_rotation);
            e.Graphics.ScaleTransform(_flip == FlipOrientation.Horizontal ? -1 : 1, _flip == FlipOrientation.Vertical ? -1 : 1);

            DrawIcon(e.Graphics, size);

            e.Graphics.Restore(state);
        }

        private void DrawIcon(Graphics graphics, float size)
        {
            float half = size / 2f;
            switch (_iconChar)
            {
                case IconChar.TimesCircle:
                    using (var brush = new SolidBrush(_iconColor))
                    using (var pen = new Pen(BackColor == Color.Transparent ? Color.White : BackColor, Math.Max(2f, size / 10f)))
                    {
                        graphics.FillEllipse(brush, -half, -half, size, size);
                        float arm = size / 5f;
                        graphics.DrawLine(pen, -arm, -arm, arm, arm);
                        graphics.DrawLine(pen, -arm, arm, arm, -arm);
                    }
                    break;
            }
        }
    }
}
