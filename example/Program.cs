/*
 * Shows a LightCircularGauge below a number box in a window. Each change to the box, from -720 to
 * 720, sets the gauge's Value, so values past a full turn can be tried.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ELRINOR;

static class Program
{
    [STAThread]
    static void Main()
    {
        var gauge = new LightCircularGauge { Size = new Size(240, 240), Top = 30 };
        var box = new NumericUpDown { Minimum = -720, Maximum = 720, Width = 80 };
        box.ValueChanged += (s, e) => gauge.Value = (float)box.Value;
        var form = new Form { Text = "LightCircularGauge", ClientSize = new Size(240, 270) };
        form.Controls.Add(box);
        form.Controls.Add(gauge);
        Application.Run(form);
    }
}
