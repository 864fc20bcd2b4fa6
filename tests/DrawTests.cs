using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using App.PieChart;
using Xunit;
using static PieChart.Tests.Support;

namespace PieChart.Tests {
    /// <summary>
    /// 描画 with the designer's 300 x 300 image and 260 x 260 graph: the circle's centre is at
    /// (150, 150) and its radius is 130. Items 1 to 3 get 5, 65 and 30 %, so sorted they run
    /// 2 (0 to 234 degrees), 3 (234 to 342) and 1 (342 to 360), clockwise from the top.
    /// </summary>
    public class DrawTests : IDisposable {
        private readonly MainForm form = NewMainForm();

        public DrawTests() {
            SetRates(form, 5, 65, 30, 0, 0);
            // 上手い: no wobble, so the outline is a true circle.
            Get<ComboBox>(form, "_YurakiCombo").SelectedIndex = 0;
        }

        public void Dispose() {
            form.Dispose();
            System.IO.File.Delete(IniPath);
        }

        private Bitmap Draw() {
            Click(form, "_TestDraw_Click");
            return Get<Bitmap>(form, "_image");
        }

        /// <summary>
        /// The pixel at the angle, clockwise from the top, and at the share of the radius.
        /// </summary>
        private static Color At(Bitmap image, double degrees, double rate) {
            double radian = degrees / 180 * Math.PI;
            return image.GetPixel((int)Math.Round(150 + Math.Sin(radian) * 130 * rate), (int)Math.Round(150 - Math.Cos(radian) * 130 * rate));
        }

        private static bool AnyPixel(Bitmap image, Rectangle area, Func<Color, bool> test) {
            for (int x = area.Left; x < area.Right; x++) {
                for (int y = area.Top; y < area.Bottom; y++) {
                    if (test(image.GetPixel(x, y))) {
                        return true;
                    }
                }
            }
            return false;
        }

        [Fact]
        public void Draws_a_closed_circle_of_sorted_slices_in_their_colours_with_the_title_below() {
            Bitmap image = Draw();

            Assert.Equal(new Size(300, 300), image.Size);
            Assert.Equal(Item(form, 2).SliceColor.ToArgb(), At(image, 117, 0.45).ToArgb());
            Assert.Equal(Item(form, 3).SliceColor.ToArgb(), At(image, 288, 0.45).ToArgb());
            Assert.Equal(Item(form, 1).SliceColor.ToArgb(), At(image, 351, 0.45).ToArgb());
            Color background = image.GetPixel(2, 2);
            for (int degrees = 0; degrees < 360; degrees += 15) {
                Assert.NotEqual(background.ToArgb(), At(image, degrees, 0.95).ToArgb());
                Assert.Equal(background.ToArgb(), At(image, degrees, 1.04).ToArgb());
            }
            Assert.True(AnyPixel(image, new Rectangle(100, 281, 100, 19), c => c.GetBrightness() < 0.5));
        }

        [Fact]
        public void Without_labels_in_the_graph_a_slice_under_10_percent_gets_a_leader_line() {
            Get<CheckBox>(form, "_StringInGraph").Checked = false;

            Bitmap image = Draw();

            // Labels go at the middle of their slice, 98 % (352.8 degrees) for item 1 and 80 % for
            // item 3: the line of the 5 % slice leaves the circle, the 30 % slice has none.
            Assert.True(AnyPixel(image, Around(352.8, 1.04), c => c.GetBrightness() < 0.5));
            Assert.False(AnyPixel(image, Around(288, 1.04), c => c.GetBrightness() < 0.5));
        }

        [Fact]
        public void A_label_too_long_for_one_line_is_wrapped_inside_its_slice() {
            Item(form, 3).Text = "データデータデータデータ";

            Bitmap image = Draw();

            // On one line at three quarters of the radius it would reach past the circle's left
            // edge (x = 20); wrapped, it stays in item 3's slice.
            Assert.True(AnyPixel(image, new Rectangle(35, 105, 95, 30), c => c.GetBrightness() < 0.5));
            Assert.False(AnyPixel(image, new Rectangle(0, 100, 16, 40), c => c.GetBrightness() < 0.5));
        }

        /// <summary>
        /// Fits "データ" into the outline with DrawLabelInSlice's padding, on the image cleared to white.
        /// </summary>
        private static bool DrawFitted(FittedTextRenderer renderer, Font font, Bitmap image, params PointF[] outline) {
            renderer.TextFont = font;
            renderer.TextColor = Color.Black;
            renderer.Padding = 3f;
            using (Graphics graphics = Graphics.FromImage(image))
            using (GraphicsPath path = new GraphicsPath()) {
                graphics.Clear(Color.White);
                path.AddLines(outline);
                return renderer.DrawFitted(graphics, path, "データ");
            }
        }

        [Fact]
        public void A_label_that_fits_only_low_in_its_slice_is_still_drawn_inside_it() {
            // A slice pointing up, as at the bottom of the chart: the label fits only nearer its
            // foot than its tip, so every layout of it is balanced.
            using (Font font = new Font(FontFamily.GenericSansSerif, 9f))
            using (Bitmap image = new Bitmap(100, 100)) {
                Assert.True(DrawFitted(new FittedTextRenderer(), font, image, new PointF(50, 0), new PointF(90, 40), new PointF(10, 40), new PointF(50, 0)));
                Assert.True(AnyPixel(image, new Rectangle(10, 0, 80, 40), c => c.GetBrightness() < 0.5));
            }
        }

        [Fact]
        public void A_horizontal_label_after_a_vertical_one_is_drawn_in_its_box() {
            FittedTextRenderer renderer = new FittedTextRenderer();
            PointF[] box = { new PointF(10, 10), new PointF(90, 10), new PointF(90, 90), new PointF(10, 90), new PointF(10, 10) };
            using (Font font = new Font(FontFamily.GenericSansSerif, 9f))
            using (Font vertical = new Font(font.FontFamily, font.Size, font.Style, font.Unit, font.GdiCharSet, true))
            using (Bitmap image = new Bitmap(100, 100)) {
                DrawFitted(renderer, vertical, image, box);
                Assert.True(DrawFitted(renderer, font, image, box));
                Assert.True(AnyPixel(image, new Rectangle(10, 10, 80, 80), c => c.GetBrightness() < 0.5));
            }
        }

        private static Rectangle Around(double degrees, double rate) {
            double radian = degrees / 180 * Math.PI;
            return new Rectangle((int)(150 + Math.Sin(radian) * 130 * rate) - 2, (int)(150 - Math.Cos(radian) * 130 * rate) - 2, 5, 5);
        }

        [Fact]
        public void Save_writes_the_drawn_image_in_the_format_of_its_extension_and_nothing_before_a_draw() {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try {
                using (AnswerFileDialog(Path.Combine(folder, "early.png"))) {
                    Click(form, "OutputFileSave_Click");
                }
                Assert.Empty(Directory.GetFiles(folder));

                Draw();
                foreach (string[] file in new string[][] { new string[] { "chart.png", "89504E47" }, new string[] { "chart.jpg", "FFD8FF" }, new string[] { "chart.bmp", "424D" } }) {
                    using (AnswerFileDialog(Path.Combine(folder, file[0]))) {
                        Click(form, "OutputFileSave_Click");
                    }
                    Assert.StartsWith(file[1], BitConverter.ToString(File.ReadAllBytes(Path.Combine(folder, file[0]))).Replace("-", ""));
                }
            } finally {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Types the path into the next file dialog and presses Save, from the dialog's own loop;
        /// disposing the timer drops the answer when no dialog opened.
        /// </summary>
        private Timer AnswerFileDialog(string path) {
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += (sender, e) => {
                timer.Stop();
                foreach (Form dialog in Application.OpenForms) {
                    if (dialog == form) {
                        continue;
                    }
                    foreach (Control control in dialog.Controls) {
                        if (control is ComboBox && control.Focused) {
                            control.Text = path;
                        }
                    }
                    foreach (Control control in dialog.Controls) {
                        if (control is Button && control.Text == "Save") {
                            ((Button)control).PerformClick();
                            return;
                        }
                    }
                }
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void An_item_with_its_own_font_is_labelled_in_its_own_colour() {
            AreaSettingEditor item = Item(form, 2);
            item.LabelColor = Color.Red;
            Func<Color, bool> red = c => 200 < c.R && c.G < 80 && c.B < 80;

            Assert.False(AnyPixel(Draw(), new Rectangle(0, 0, 300, 300), red));
            item.LocalFont = true;
            Assert.True(AnyPixel(Draw(), new Rectangle(0, 0, 300, 300), red));
        }
    }
}
