/*
 * Round-trips [Setting] members of small test classes through SettingsStore.Save and Load, on an
 * INI file at a random temporary path. The store uses the same two loaders that
 * ControlTrackerTests registers. The tests cover strings, numbers, bool, DateTime, points, sizes,
 * fonts, colours, enums and list view column widths. They also check the raw file for what Save
 * writes or leaves out: [ReadOnly(true)] members and values equal to the attribute's default.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Configuration;
using Xunit;

namespace PieChart.Tests {
    public class SettingsStoreTests : IDisposable {
        private readonly string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini");

        public void Dispose() {
            File.Delete(path);
        }

        private IniFileStore NewStore(string section) {
            IniFileStore store = new IniFileStore(path);
            // Registration order decides which handler wins, because Load and Save take the first
            // one that matches.
            store.RegisterLoader<ComparerProvider>();
            store.RegisterLoader<ListViewComparerProvider>();
            store.Section = section;
            return store;
        }

        private string FileText() {
            // The file is read as Shift-JIS, the encoding it is written in, so Japanese names
            // compare as text.
            return File.ReadAllText(path, Encoding.GetEncoding("sjis"));
        }

        private class Plain {
            [Setting("Name")] public string Name = string.Empty;
            /// <summary>
            /// The attribute and the field both default to 5, so a Count of 5 is not written and a
            /// missing key loads as 5.
            /// </summary>
            [Setting("Count", 5)] public int Count = 5;
            [Setting("Big")] public long Big;
            [Setting("Ratio")] public float Ratio;
            [Setting("Flag")] public bool Flag { get; set; }
            [Setting("When")] public DateTime When;
            /// <summary>
            /// ReadOnly keeps this member out of Save, which the first test checks by searching the
            /// file for its key.
            /// </summary>
            [Setting("Fixed"), ReadOnly(true)] public string Fixed = "fixed";
        }

        [Fact]
        public void Setting_members_saved_by_one_store_load_into_another_object_through_a_new_store() {
            // 1L << 40 is above the int range, so Big only comes back if it is stored as a long.
            Plain saved = new Plain { Name = "円グラフ", Count = 7, Big = 1L << 40, Ratio = 1.5f, Flag = true, When = new DateTime(2026, 12, 14, 10, 30, 0) };
            NewStore("Plain").Save(saved);

            Plain loaded = new Plain();
            NewStore("Plain").Load(loaded);

            Assert.Equal("円グラフ", loaded.Name);
            Assert.Equal(7, loaded.Count);
            Assert.Equal(1L << 40, loaded.Big);
            Assert.Equal(1.5f, loaded.Ratio);
            Assert.True(loaded.Flag);
            Assert.Equal(saved.When, loaded.When);
            Assert.StartsWith("[Plain]" + Environment.NewLine, FileText());
            Assert.Contains(Environment.NewLine + "Name=円グラフ" + Environment.NewLine, FileText());
            Assert.DoesNotContain("Fixed", FileText());
        }

        [Fact]
        public void A_value_back_at_its_default_deletes_only_its_own_key() {
            Plain other = new Plain { Name = "other", Count = 8 };
            NewStore("Other").Save(other);
            Plain plain = new Plain { Name = "plain", Count = 9 };
            NewStore("Plain").Save(plain);

            // At the default 5 again, this save drops the Plain section's Count=9 key but leaves
            // Count=8 in Other.
            plain.Count = 5;
            NewStore("Plain").Save(plain);

            Assert.DoesNotContain("Count=9", FileText());
            Assert.Contains("Count=8", FileText());
            Assert.Contains("Name=plain", FileText());
            // Count starts at 6 here, so reading 5 shows that the value came from the attribute
            // default and not from the field. Big was saved as 0 and reads back as 0.
            Plain loaded = new Plain { Count = 6 };
            NewStore("Plain").Load(loaded);
            Assert.Equal(5, loaded.Count);
            Assert.Equal(0L, loaded.Big);
        }

        private class Drawing {
            [Setting("Point")] public Point Point;
            [Setting("Size")] public Size Size;
            [Setting("SizeF")] public SizeF SizeF;
            [Setting("Font")] public Font Font = new Font(FontFamily.GenericSansSerif, 9f);
            [Setting("Color")] public Color Color;
        }

        [Fact]
        public void Points_sizes_fonts_and_colours_survive_a_save_and_a_load() {
            // A negative X, fractional SizeF parts and a combined font style check that signs,
            // decimals and style flags are kept.
            Drawing saved = new Drawing { Point = new Point(-3, 40), Size = new Size(500, 300), SizeF = new SizeF(1.5f, 2.25f), Font = new Font(FontFamily.GenericSerif, 14f, FontStyle.Bold | FontStyle.Italic), Color = Color.FromArgb(255, 10, 20, 30) };
            NewStore("Drawing").Save(saved);

            Drawing loaded = new Drawing();
            NewStore("Drawing").Load(loaded);

            Assert.Equal(saved.Point, loaded.Point);
            Assert.Equal(saved.Size, loaded.Size);
            Assert.Equal(saved.SizeF, loaded.SizeF);
            Assert.Equal(saved.Font.FontFamily.Name, loaded.Font.FontFamily.Name);
            Assert.Equal(14f, loaded.Font.Size);
            Assert.Equal(FontStyle.Bold | FontStyle.Italic, loaded.Font.Style);
            Assert.Equal(saved.Color.ToArgb(), loaded.Color.ToArgb());
        }

        private class Listing {
            public readonly ListView List = new ListView();
            /// <summary>
            /// The default Normal means a State of Normal leaves no key, which the end of the enum
            /// test checks.
            /// </summary>
            [Setting("State", FormWindowState.Normal)] public FormWindowState State;
            [Setting("View")] public View ViewMode = View.LargeIcon;
            [Setting("Columns")] public ListView.ColumnHeaderCollection Columns;

            public Listing() {
                List.Columns.Add("Name", 50);
                List.Columns.Add("Rate", 60);
                // Columns refers to the list's own collection, so widths that Load applies appear
                // on List.Columns.
                Columns = List.Columns;
            }
        }

        [Fact]
        public void Enum_values_and_column_widths_survive_a_save_and_a_load_and_a_default_enum_leaves_no_key() {
            Listing saved = new Listing { State = FormWindowState.Maximized, ViewMode = View.Details };
            // These widths differ from the constructor's 50 and 60, so a restore is visible.
            saved.List.Columns[0].Width = 120;
            saved.List.Columns[1].Width = 35;
            NewStore("List").Save(saved);

            Listing loaded = new Listing();
            NewStore("List").Load(loaded);
            Assert.Equal(FormWindowState.Maximized, loaded.State);
            Assert.Equal(View.Details, loaded.ViewMode);
            Assert.Equal(120, loaded.List.Columns[0].Width);
            Assert.Equal(35, loaded.List.Columns[1].Width);

            saved.State = FormWindowState.Normal;
            NewStore("List").Save(saved);
            Assert.DoesNotContain("State", FileText());
        }
    }
}
