/*
 * Drives MainForm through the Support helpers NewMainForm, Item, Get, Click, Call and SetRates.
 * The tests check its starting inputs, auto balance, copying to the clipboard, saving and
 * reloading every input, and sizing of the preview panel. Dispose deletes the shared IniPath file
 * after each test, so saved settings do not carry into the next one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.PieChart;
using Xunit;
using static PieChart.Tests.Support;

namespace PieChart.Tests {
    public class MainFormTests : IDisposable {

        public void Dispose() {
            System.IO.File.Delete(IniPath);
        }

        [Fact]
        public void Starts_with_its_icon_the_designer_inputs_and_seven_items() {
            using (MainForm form = NewMainForm()) {
                Assert.EndsWith("Version 1.2.1", form.Text);
                Assert.NotNull(form.Icon);
                Assert.Equal("グラフタイトル", Get<TextBox>(form, "_Title").Text);
                for (int number = 1; number <= 7; number++) {
                    // Items 1 to 5 start at 20 each, 100 in total, and items 6 and 7 start at 0.
                    Assert.Equal(number <= 5 ? 20 : 0, Item(form, number).Rate);
                }
            }
        }

        [Fact]
        public void Auto_balance_brings_the_other_non_zero_rates_back_to_a_total_of_100() {
            using (MainForm form = NewMainForm()) {
                // Item 1 goes from 20 to 30, which leaves 70 for items 2 to 5. They share it as 17
                // or 18 each, since 70 / 4 = 17.5. Items 6 and 7 are at zero and stay there.
                Item(form, 1).Rate = 30;

                Assert.Equal(30, Item(form, 1).Rate);
                int total = 0;
                for (int number = 2; number <= 5; number++) {
                    Assert.InRange(Item(form, number).Rate, 17, 18);
                    total += Item(form, number).Rate;
                }
                Assert.Equal(70, total);
                Assert.Equal(0, Item(form, 6).Rate + Item(form, 7).Rate);
            }
        }

        [Fact]
        public void Copy_items_puts_the_title_and_the_non_zero_items_largest_first_on_the_clipboard() {
            using (MainForm form = NewMainForm()) {
                // With rates 5, 65 and 30, largest first gives items 2, 3 and 1. Items 4 and 5 are
                // at zero and are left out.
                SetRates(form, 5, 65, 30, 0, 0);

                Click(form, "_TextToClipBord_Click");

                // Every line ends in CRLF, the last one too, and each item line starts with ・
                // after the title line.
                Assert.Equal("グラフタイトル\r\n・データ２\r\n・データ３\r\n・データ１\r\n", Clipboard.GetText());
            }
        }

        [Fact]
        public void Every_input_saved_at_closing_comes_back_at_the_next_start_with_the_rates_as_saved() {
            using (MainForm form = NewMainForm()) {
                // The seven rates total 110 and include zeros, and they are set before auto
                // balance is switched on. The reload must therefore keep them as saved rather than
                // rebalanced.
                SetRates(form, 50, 10, 0, 25, 20, 0, 5);
                Get<CheckBox>(form, "_AutoBalance").Checked = true;
                Get<CheckBox>(form, "_AutoSort").Checked = false;
                Get<CheckBox>(form, "_StringInGraph").Checked = false;
                TextBox title = Get<TextBox>(form, "_Title");
                title.Text = "売上";
                title.Font = new Font(FontFamily.GenericSerif, 16f, FontStyle.Bold);
                title.ForeColor = Color.Navy;
                Get<TextBox>(form, "_FontName").Font = new Font(FontFamily.GenericSansSerif, 11f);
                Get<TextBox>(form, "_FontName").ForeColor = Color.Maroon;
                Get<NumericUpDown>(form, "_ImageWidth").Value = 400;
                Get<NumericUpDown>(form, "_ImageHeight").Value = 350;
                Get<NumericUpDown>(form, "_GraphWidth").Value = 300;
                Get<NumericUpDown>(form, "_GraphHeight").Value = 280;
                Get<NumericUpDown>(form, "_LineWidth").Value = 4;
                Get<ComboBox>(form, "_YurakiCombo").SelectedIndex = 3;
                AreaSettingEditor item = Item(form, 3);
                item.Text = "その他";
                item.SliceColor = Color.Olive;
                item.LabelFont = new Font(FontFamily.GenericMonospace, 12f, FontStyle.Italic);
                item.LabelColor = Color.Teal;
                item.LocalFont = true;
                item.VerticalText = true;
                Call(form, "SaveSettings");
            }

            // The second form uses the plain constructor, so everything it shows must come from
            // what it loads at start.
            using (MainForm form = new MainForm()) {
                int[] rates = { 50, 10, 0, 25, 20, 0, 5 };
                for (int number = 1; number <= 7; number++) {
                    Assert.Equal(rates[number - 1], Item(form, number).Rate);
                }
                Assert.True(Get<CheckBox>(form, "_AutoBalance").Checked);
                Assert.False(Get<CheckBox>(form, "_AutoSort").Checked);
                Assert.False(Get<CheckBox>(form, "_StringInGraph").Checked);
                TextBox title = Get<TextBox>(form, "_Title");
                Assert.Equal("売上", title.Text);
                // The family is compared by the name that GenericSerif resolves to, because that
                // name depends on the fonts of the system.
                Assert.Equal(new Font(FontFamily.GenericSerif, 16f, FontStyle.Bold).FontFamily.Name, title.Font.FontFamily.Name);
                Assert.Equal(16f, title.Font.Size);
                Assert.True(title.Font.Bold);
                // Colours are compared by ToArgb because a named colour such as Color.Navy is not
                // Equal to the same ARGB value read back from a file.
                Assert.Equal(Color.Navy.ToArgb(), title.ForeColor.ToArgb());
                Assert.Equal(11f, Get<TextBox>(form, "_FontName").Font.Size);
                Assert.Equal(Color.Maroon.ToArgb(), Get<TextBox>(form, "_FontName").ForeColor.ToArgb());
                Assert.Equal(400, Get<NumericUpDown>(form, "_ImageWidth").Value);
                Assert.Equal(350, Get<NumericUpDown>(form, "_ImageHeight").Value);
                Assert.Equal(300, Get<NumericUpDown>(form, "_GraphWidth").Value);
                Assert.Equal(280, Get<NumericUpDown>(form, "_GraphHeight").Value);
                Assert.Equal(4, Get<NumericUpDown>(form, "_LineWidth").Value);
                Assert.Equal(3, Get<ComboBox>(form, "_YurakiCombo").SelectedIndex);
                AreaSettingEditor item = Item(form, 3);
                Assert.Equal("その他", item.Text);
                Assert.Equal(Color.Olive.ToArgb(), item.SliceColor.ToArgb());
                Assert.Equal(12f, item.LabelFont.Size);
                Assert.True(item.LabelFont.Italic);
                Assert.Equal(Color.Teal.ToArgb(), item.LabelColor.ToArgb());
                Assert.True(item.LocalFont);
                Assert.True(item.VerticalText);
                // Item 2 was not changed, so it keeps its designer text.
                Assert.Equal("データ２", Item(form, 2).Text);
            }
        }

        [Fact]
        public void Image_size_resizes_the_preview_panel() {
            using (MainForm form = NewMainForm()) {
                Get<NumericUpDown>(form, "_ImageWidth").Value = 400;
                Get<NumericUpDown>(form, "_ImageHeight").Value = 250;

                // No draw is clicked, so the panel follows the two size inputs from their value
                // changes alone.
                Assert.Equal(new Size(400, 250), Get<Panel>(form, "_DrawPanel").Size);
            }
        }
    }
}
