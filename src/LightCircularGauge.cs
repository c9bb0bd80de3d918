/*
 * Draws a circular gauge: a ring, a dot marking an angle on it, and centred text. Setting Value
 * stores a wrapped target angle; on each Application.Idle, OnIdle eases a separate drawn angle
 * toward it and invalidates while it still moves, and OnPaint places the dot at that drawn angle.
 * The Idle subscription is renewed or removed as the handle is created or destroyed and the
 * control disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ELRINOR
{
    [ToolboxItem(true)]
    [DesignerCategory("Code")]
    public class LightCircularGauge : UserControl
    {
        // ================= 暴露属性 =================
        [Category("Behavior")]
        public float Value
        {
            get => _baseAngle;
            set
            {
                // Wraps input into 0 up to but not including 360; C# % keeps the sign, so -30
                // stays -30 and then becomes 330.
                float target = value % 360;
                if (target < 0) target += 360;

                // Only the target is set here; OnIdle turns the drawn angle toward it.
                _baseAngle = target;
                // The text shows the wrapped target truncated, e.g. 359.7 shows 359, replacing any
                // CenterText set earlier.
                CenterText = ((int)_baseAngle).ToString();

                StartAnimation();
            }
        }

        [Category("Appearance")]
        public string CenterText
        {
            get => _centerText;
            set
            {
                _centerText = value ?? "0";
                Invalidate();
            }
        }

        [Category("Appearance")]
        public Color RingColor { get => _ringColor; set { _ringColor = value; Invalidate(); } }

        [Category("Appearance")]
        public Color IndicatorColor { get => _indicatorColor; set { _indicatorColor = value; Invalidate(); } }

        [Category("Appearance")]
        public Color TextColor { get => _textColor; set { _textColor = value; Invalidate(); } }

        [Category("Appearance")]
        public float RingThickness { get => _ringThickness; set { _ringThickness = value; Invalidate(); } }

        [Category("Appearance")]
        public float IndicatorSize { get => _indicatorSize; set { _indicatorSize = value; Invalidate(); } }

        private float _baseAngle = 0;
        /// <summary>
        /// Angle actually drawn; it is never wrapped, so it can leave 0..360 while it follows the
        /// short way round.
        /// </summary>
        private float _continuousAngle = 0;
        private string _centerText = "0";
        private Color _ringColor = Color.FromArgb(220, 220, 220);
        private Color _indicatorColor = Color.DodgerBlue;
        private Color _textColor = Color.FromArgb(240, 80, 80);
        /// <summary>
        /// Fractions of the smaller client side, not pixels; OnPaint multiplies them by that size.
        /// </summary>
        private float _ringThickness = 0.08f;
        private float _indicatorSize = 0.05f;

        public LightCircularGauge()
        {
            SetStyle(ControlStyles.UserPaint |
                     ControlStyles.ResizeRedraw |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.DoubleBuffer |
                     ControlStyles.OptimizedDoubleBuffer, true);

            Application.Idle += OnIdle;
        }

        private void StartAnimation()
        {
            Invalidate();
        }

        private void OnIdle(object sender, EventArgs e)
        {
            // Picks the copy of the target, shifted by whole turns, that lies nearest the drawn
            // angle: drawn 350, target 10 gives round(0.944)=1 and a goal of 370, so the dot
            // crosses the top instead of turning back 340 degrees.
            float currentVisual = _baseAngle + 360 * (float)Math.Round((_continuousAngle - _baseAngle) / 360f);
            float diff = currentVisual - _continuousAngle;

            // Within half a degree it snaps; otherwise it closes a quarter of the gap per pass, so
            // a gap of 20 becomes 15, then 11.25.
            if (Math.Abs(diff) < 0.5f)
                _continuousAngle = currentVisual;
            else
                _continuousAngle += diff * 0.25f;

            // The repaint queues a paint message, after which the loop goes idle again and OnIdle
            // runs once more; without it the easing would stall.
            if (Math.Abs(diff) > 0.01f)
                Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // For a 200x100 client area, size is 100, giving radius 45, an 8-pixel ring and a
            // 5-pixel dot with the default fractions.
            float size = Math.Min(ClientSize.Width, ClientSize.Height);
            float cx = ClientSize.Width / 2f;
            float cy = ClientSize.Height / 2f;
            float radius = size * 0.45f;
            float ringThick = size * RingThickness;
            float indicatorSize = size * IndicatorSize;

            using (Pen ringPen = new Pen(RingColor, ringThick))
            {
                ringPen.StartCap = LineCap.Round;
                ringPen.EndCap = LineCap.Round;
                g.DrawArc(ringPen, cx - radius, cy - radius, radius * 2, radius * 2, 0, 360);
            }

            // Subtracting 90 puts 0 degrees at the top; since screen y grows downward, larger
            // angles move clockwise.
            float visualAngle = (_continuousAngle - 90) * (float)(Math.PI / 180);
            float ix = cx + (float)Math.Cos(visualAngle) * radius;
            float iy = cy + (float)Math.Sin(visualAngle) * radius;

            using (SolidBrush indicatorBrush = new SolidBrush(IndicatorColor))
                g.FillEllipse(indicatorBrush, ix - indicatorSize / 2, iy - indicatorSize / 2, indicatorSize, indicatorSize);

            // Font height scales with the gauge, and measuring first lets the text sit centred on
            // the ring.
            using (Font valueFont = new Font("Segoe UI", size * 0.11f, FontStyle.Bold))
            using (SolidBrush textBrush = new SolidBrush(TextColor))
            {
                SizeF ts = g.MeasureString(CenterText, valueFont);
                g.DrawString(CenterText, valueFont, textBrush, cx - ts.Width / 2, cy - ts.Height / 2);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            // A recreated handle subscribes again; removing first keeps one subscription.
            Application.Idle -= OnIdle;
            Application.Idle += OnIdle;
            base.OnHandleCreated(e);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            Application.Idle -= OnIdle;
            base.OnHandleDestroyed(e);
        }

        protected override void Dispose(bool disposing)
        {
            // A control disposed without ever getting a handle never reaches OnHandleDestroyed.
            Application.Idle -= OnIdle;
            base.Dispose(disposing);
        }
    }
}
