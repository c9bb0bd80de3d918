/*
 * Tests LightCircularGauge by drawing it to bitmaps and sampling pixels at polar positions. Near
 * and Count compare colours within a tolerance. Idle raises Application.Idle by hand, which moves
 * the gauge's glide forward between values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ELRINOR;
using Xunit;

// One class, so that no other test raises Application.Idle while these run.
public class LightCircularGaugeTests
{
    static Bitmap Draw(Control c)
    {
        var bmp = new Bitmap(c.Width, c.Height);
        c.DrawToBitmap(bmp, new Rectangle(Point.Empty, c.Size));
        return bmp;
    }

    static void Idle(int passes)
    {
        for (int i = 0; i < passes; i++) Application.RaiseIdle(EventArgs.Empty);
    }

    // The pixel at the given angle (0 at the top, clockwise) and fraction of the smaller side from the centre.
    static Color At(Bitmap bmp, float degrees, float distance)
    {
        // Subtracting 90 puts 0 at the top, and because y grows downward, larger angles turn
        // clockwise. For example, 90 degrees gives a = 0, a point right of centre, and 0.45 of a
        // 200-pixel side lies 90 pixels out.
        float size = Math.Min(bmp.Width, bmp.Height), a = (degrees - 90) * (float)Math.PI / 180;
        return bmp.GetPixel((int)Math.Round(bmp.Width / 2f + Math.Cos(a) * distance * size),
                            (int)Math.Round(bmp.Height / 2f + Math.Sin(a) * distance * size));
    }

    /// <summary>
    /// A summed channel difference under 30 still counts as a match, so slightly blended pixels
    /// pass.
    /// </summary>
    static bool Near(Color a, Color b) =>
        Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B) < 30;

    static int Count(Bitmap bmp, Color color)
    {
        int n = 0;
        for (int x = 0; x < bmp.Width; x++)
            for (int y = 0; y < bmp.Height; y++)
                if (Near(bmp.GetPixel(x, y), color)) n++;
        return n;
    }

    [Fact]
    public void ValueWrapsAndPaintsTheIndicatorAtItsAngle()
    {
        using (var gauge = new LightCircularGauge { Size = new Size(200, 200) })
        {
            // Values wrap into 0 to 360, so 725 becomes 5 and -30 becomes 330.
            gauge.Value = 725;
            Assert.Equal(5f, gauge.Value);
            gauge.Value = -30;
            Assert.Equal(330f, gauge.Value);
            Assert.Equal("330", gauge.CenterText);
            // Lets the glide settle before the pixels are sampled.
            Idle(60);
            var bmp = Draw(gauge);
            Assert.True(Near(At(bmp, 330, 0.45f), gauge.IndicatorColor));
            Assert.True(Near(At(bmp, 0, 0.45f), gauge.RingColor));
        }
    }

    [Fact]
    public void ValueGlidesAlongTheShorterTurnAndThenStopsRepainting()
    {
        using (var gauge = new LightCircularGauge { Size = new Size(200, 200) })
        {
            int repaints = 0;
            // Gives the gauge a handle so that Invalidate raises Invalidated; without one, a
            // repaint count of zero would prove nothing.
            gauge.CreateControl();
            gauge.Invalidated += (s, e) => repaints++;
            gauge.Value = 350;
            Idle(60);
            gauge.Value = 10;
            Idle(1);
            // One pass after going from 350 to 10, the indicator is at 355, so it turns 20 degrees
            // forward through 0 rather than 340 degrees back.
            Assert.True(Near(At(Draw(gauge), 355, 0.45f), gauge.IndicatorColor));
            Idle(13);
            Assert.True(Near(At(Draw(gauge), 10, 0.45f), gauge.IndicatorColor));
            repaints = 0;
            // Once the gauge has settled, a further idle pass must not repaint.
            Idle(1);
            Assert.Equal(0, repaints);
            using (var form = new Form())
            {
                form.Controls.Add(gauge);
                form.Show();
                // The glide must still run after the handles are recreated.
                form.ShowInTaskbar = false; // recreates the handles
                gauge.Value = 90;
                Idle(60);
                Assert.True(Near(At(Draw(gauge), 90, 0.45f), gauge.IndicatorColor));
            }
        }
    }

    [Fact]
    public void CenterTextShowsAnyTextUntilTheNextValue()
    {
        using (var gauge = new LightCircularGauge { Size = new Size(200, 200) })
        {
            gauge.CenterText = "";
            // An empty text draws no text pixels at all.
            Assert.Equal(0, Count(Draw(gauge), gauge.TextColor));
            gauge.CenterText = "WWW";
            int wide = Count(Draw(gauge), gauge.TextColor);
            gauge.CenterText = "0";
            int zero = Count(Draw(gauge), gauge.TextColor);
            Assert.True(wide > zero && zero > 0);
            gauge.CenterText = null;
            // Null draws the same pixels as "0", the current Value.
            Assert.Equal(zero, Count(Draw(gauge), gauge.TextColor));
            gauge.CenterText = "WWW";
            gauge.Value = 45.9f;
            // Setting Value replaces any custom text with the value truncated, so 45.9 shows as
            // "45".
            Assert.Equal("45", gauge.CenterText);
        }
    }

    [Fact]
    public void AppearanceShapesThePaintingScaledToTheSmallerSide()
    {
        using (var gauge = new LightCircularGauge { Size = new Size(300, 200) })
        {
            gauge.RingColor = Color.Green;
            gauge.IndicatorColor = Color.Red;
            gauge.TextColor = Color.Blue;
            gauge.RingThickness = 0.02f;
            gauge.IndicatorSize = 0.15f;
            var bmp = Draw(gauge);
            // The smaller side is 200, so the 0.02 ring covers 0.45 of it but not 0.48, which at
            // 90 degrees is 90 and 96 pixels right of centre.
            Assert.True(Near(At(bmp, 90, 0.45f), Color.Green));
            Assert.False(Near(At(bmp, 90, 0.48f), Color.Green));
            Assert.True(Near(At(bmp, 0, 0.39f), Color.Red));
            Assert.True(Count(bmp, Color.Blue) > 0);
            gauge.Size = new Size(100, 400);
            bmp = Draw(gauge);
            // The smaller side is now the width, 100, and the ring is sampled on the left.
            Assert.True(Near(At(bmp, 270, 0.45f), Color.Green));
            Assert.True(Near(At(bmp, 0, 0.45f), Color.Red));
        }
    }
}
