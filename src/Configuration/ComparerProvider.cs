/*
 * Supplies SettingsStore value handlers for Point, Size, SizeF, Font, Color and print settings.
 * Each handler splits a value into parts saved under the setting key plus a suffix, and reads each
 * part back with the default's part as fallback. On save it removes all parts when the value
 * equals the default, so later loads fall back again. IsMatchingValue checks an object's runtime
 * type and IsMatchingType a declared type. SaveParts, LoadInt and LoadFloat carry the
 * key-and-suffix scheme the handlers share.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;

namespace Configuration {
    /// <summary>
    /// 初期値登録クラス
    /// 設定一覧ビューの構築
    /// </summary>
    internal class ComparerProvider: IIniSectionLoader {

        public SettingsStore.ValueHandler[] CreateHandlers(SettingsStore store) {
            // A new array of six handlers, each bound to the given store, is built on every call.
            return new SettingsStore.ValueHandler[] {
                new PointMatcher(store),
                new SizeMatcher(store),
                new SizeFMatcher(store),
                new FontMatcher(store),
                new PrintDocumentMatcher(store),
                new ColorMatcher(store)
            };
        }

        /// <summary>
        /// Writes each part under the key followed by its suffix, or deletes them all when the
        /// value equals its default.
        /// </summary>
        private static void SaveParts(SettingsStore store, string key, bool isDefault, string[] suffixes, params object[] parts) {
            // suffixes and parts pair up by index, so parts needs an entry for each suffix; key
            // "Pos" with "_X" and "_Y" gives "Pos_X" and "Pos_Y".
            for (int index = 0; index < suffixes.Length; index++) {
                if (isDefault) {
                    // Removing rather than writing the default means a load falls back to whatever
                    // default the caller then passes.
                    store.DeleteValue(key + suffixes[index]);
                } else {
                    store.SetValue(key + suffixes[index], SettingsStore.ToText(parts[index]));
                }
            }
        }

        /// <summary>
        /// Unreadable text gives the default, as a missing key does.
        /// </summary>
        private static int LoadInt(SettingsStore store, string key, int defaultValue) {
            int value;
            // A missing key comes back as the default's own text, which parses to the default;
            // text such as "abc" yields the default too.
            return int.TryParse(store.GetValue(key, defaultValue.ToString()), out value) ? value : defaultValue;
        }

        private static float LoadFloat(SettingsStore store, string key, float defaultValue) {
            float value;
            // float.TryParse without a format provider reads with the current culture's number
            // format.
            return float.TryParse(store.GetValue(key, SettingsStore.ToText(defaultValue)), out value) ? value : defaultValue;
        }

        /// <summary>
        /// Stores a point as two numbers, under the key with the "_X" and "_Y" suffixes.
        /// </summary>
        private class PointMatcher: SettingsStore.ValueHandler {
            private const string XSuffix = "_X";

            private const string YSuffix = "_Y";

            public PointMatcher(SettingsStore store): base(store) {
            }

            public override object LoadValue(string key, object defaultValue) {
                Point point = (Point)defaultValue;
                // Each coordinate falls back on its own, so a stored "_X" with no "_Y" keeps the
                // default's Y. A null default fails when unboxed.
                return new Point(LoadInt(Store, key + XSuffix, point.X), LoadInt(Store, key + YSuffix, point.Y));
            }

            public override void SaveValue(string key, object value, object defaultValue) {
                Point point = (Point)value;
                // Equals against the boxed default compares both coordinates; a null default never
                // equals, so both parts are written.
                SaveParts(Store, key, point.Equals(defaultValue), new string[] { XSuffix, YSuffix }, point.X, point.Y);
            }

            public override bool IsMatchingValue(object value) {
                // Exact runtime-type match; a null value throws here.
                return value.GetType() == typeof(Point);
            }

            public override bool IsMatchingType(Type type) {
                return type == typeof(Point);
            }

            protected override object DefaultValue {
                get {
                    return Point.Empty;
                }
            }
        }

        private class SizeMatcher: SettingsStore.ValueHandler {

            public SizeMatcher(SettingsStore store): base(store) {
            }

            public override object LoadValue(string key, object defaultValue) {
                Size size = (Size)defaultValue;
                // Width and height fall back on their own to the default's, under "_Width" and
                // "_Height".
                return new Size(LoadInt(Store, key + "_Width", size.Width), LoadInt(Store, key + "_Height", size.Height));
            }

            public override void SaveValue(string key, object value, object defaultValue) {
                Size size = (Size)value;
                // A null default counts as different, and both parts are written.
                SaveParts(Store, key, defaultValue != null && AreEqual(size, (Size)defaultValue), new string[] { "_Width", "_Height" }, size.Width, size.Height);
            }

            private bool AreEqual(Size first, Size second) {
                if (first.Width != second.Width) {
                    return false;
                }

                if (first.Height != second.Height) {
                    return false;
                }

                return true;
            }

            public override bool IsMatchingValue(object value) {
                return value.GetType() == typeof(Size);
            }

            public override bool IsMatchingType(Type type) {
                return type == typeof(Size);
            }

            protected override object DefaultValue {
                get {
                    return Size.Empty;
                }
            }
        }

        private class SizeFMatcher: SettingsStore.ValueHandler {

            public SizeFMatcher(SettingsStore store): base(store) {
            }

            public override object LoadValue(string key, object defaultValue) {
                SizeF size = (SizeF)defaultValue;
                return new SizeF(LoadFloat(Store, key + "_Width", size.Width), LoadFloat(Store, key + "_Height", size.Height));
            }

            public override void SaveValue(string key, object value, object defaultValue) {
                SizeF size = (SizeF)value;
                SaveParts(Store, key, defaultValue != null && AreEqual(size, (SizeF)defaultValue), new string[] { "_Width", "_Height" }, size.Width, size.Height);
            }

            private bool AreEqual(SizeF first, SizeF second) {
                // Exact float comparison: 10.5 and 10.50001 differ, so the size is written.
                if (first.Width != second.Width) {
                    return false;
                }

                if (first.Height != second.Height) {
                    return false;
                }

                return true;
            }

            public override bool IsMatchingValue(object value) {
                return value.GetType() == typeof(SizeF);
            }

            public override bool IsMatchingType(Type type) {
                return type == typeof(SizeF);
            }

            protected override object DefaultValue {
                get {
                    return SizeF.Empty;
                }
            }
        }

        private class FontMatcher: SettingsStore.ValueHandler {
            /// <summary>
            /// Returned by DefaultValue; one instance shared by every FontMatcher.
            /// </summary>
            private static Font defaultFont = new Font("MS UI Gothic", 9, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));

            public FontMatcher(SettingsStore store): base(store) {
            }

            /// <summary>
            /// The stored family, size and style are read into a font of the default's unit and
            /// character set.
            /// </summary>
            public override object LoadValue(string key, object defaultValue) {
                Font font = (Font)defaultValue;
                // Name, size and style each fall back on their own, and style is read from its
                // saved integer. Each call builds a new Font.
                return new Font(Store.GetValue(key + "_Name", font.FontFamily.Name), LoadFloat(Store, key + "_Size", font.Size), (FontStyle)LoadInt(Store, key + "_Style", (int)font.Style), font.Unit, font.GdiCharSet);
            }

            public override void SaveValue(string key, object value, object defaultValue) {
                Font font = (Font)value;
                // Style is saved as its integer value, so combined styles such as bold with italic
                // round-trip as one number.
                SaveParts(Store, key, defaultValue != null && AreEqual(font, (Font)defaultValue), new string[] { "_Name", "_Size", "_Style" }, font.FontFamily.Name, font.Size, (int)font.Style);
            }

            /// <summary>
            /// Unit and character set are not compared, so fonts differing only in those count as
            /// equal and their parts are deleted.
            /// </summary>
            private bool AreEqual(Font first, Font second) {
                if (first.FontFamily.Name != second.FontFamily.Name) {
                    return false;
                }
                if (first.Size != second.Size) {
                    return false;
                }
                if (first.Style != second.Style) {
                    return false;
                }
                return true;
            }

            public override bool IsMatchingValue(object value) {
                return value.GetType() == typeof(Font);
            }

            public override bool IsMatchingType(Type type) {
                return type == typeof(Font);
            }

            protected override object DefaultValue {
                get {
                    return defaultFont;
                }
            }
        }

        private class PrintDocumentMatcher: SettingsStore.ValueHandler {

            public PrintDocumentMatcher(SettingsStore store): base(store) {
            }

            /// <summary>
            /// Applies the stored margins, orientation and paper kind to the document handed in
            /// and returns it.
            /// </summary>
            public override object LoadValue(string key, object defaultValue) {
                // The default must be a PrintDocument; its page settings are changed in place, so
                // the caller's own document is altered and returned.
                PrintDocument document = (PrintDocument)defaultValue;
                PageSettings page = document.DefaultPageSettings;
                page.Margins = new Margins(LoadInt(Store, key + "_Left", page.Margins.Left), LoadInt(Store, key + "_Right", page.Margins.Right), LoadInt(Store, key + "_Top", page.Margins.Top), LoadInt(Store, key + "_Bottom", page.Margins.Bottom));
                // Landscape only when the stored text equals bool.TrueString; any other text means
                // portrait.
                page.Landscape = Store.GetValue(key + "_Landscape", page.Landscape.ToString()) == bool.TrueString;
                PaperKind kind = (PaperKind)LoadInt(Store, key + "_PaperKind", (int)page.PaperSize.Kind);
                // The stored paper kind is looked up among the printer's sizes; the last match
                // wins, and with no match the current paper size stays.
                foreach (PaperSize paperSize in document.PrinterSettings.PaperSizes) {
                    if (paperSize.Kind == kind) {
                        page.PaperSize = paperSize;
                    }
                }
                return document;
            }

            public override void SaveValue(string key, object value, object defaultValue) {
                PageSettings page = ((PrintDocument)value).DefaultPageSettings;
                // Margins, orientation and paper kind are paired with the suffixes in this order,
                // each under its own key.
                SaveParts(Store, key, defaultValue != null && AreEqual((PrintDocument)value, (PrintDocument)defaultValue), new string[] { "_Left", "_Right", "_Top", "_Bottom", "_Landscape", "_PaperKind" },
                    page.Margins.Left, page.Margins.Right, page.Margins.Top, page.Margins.Bottom, page.Landscape, (int)page.PaperSize.Kind);
            }

            private bool AreEqual(PrintDocument first, PrintDocument second) {
                // Only these six page values are compared, not the printer.
                if (first.DefaultPageSettings.Margins.Left != second.DefaultPageSettings.Margins.Left) {
                    return false;
                }
                if (first.DefaultPageSettings.Margins.Top != second.DefaultPageSettings.Margins.Top) {
                    return false;
                }
                if (first.DefaultPageSettings.Margins.Right != second.DefaultPageSettings.Margins.Right) {
                    return false;
                }
                if (first.DefaultPageSettings.Margins.Bottom != second.DefaultPageSettings.Margins.Bottom) {
                    return false;
                }
                if (first.DefaultPageSettings.Landscape != second.DefaultPageSettings.Landscape) {
                    return false;
                }
                if (first.DefaultPageSettings.PaperSize.Kind != second.DefaultPageSettings.PaperSize.Kind) {
                    return false;
                }
                return true;
            }

            public override bool IsMatchingValue(object value) {
                return value is PrintDocument;
            }

            public override bool IsMatchingType(Type type) {
                // Print documents are chosen only from an actual value, never by a declared type.
                return false;
            }

            protected override object DefaultValue {
                get {
                    return null;
                }
            }
        }

        private class ColorMatcher: SettingsStore.ValueHandler {

            public ColorMatcher(SettingsStore store): base(store) {
            }

            public override object LoadValue(string key, object defaultValue) {
                // Stored as one signed ARGB integer under the key itself: opaque white is -1,
                // opaque black -16777216. The colour read back is built from those numbers alone.
                return Color.FromArgb(LoadInt(Store, key, ((Color)defaultValue).ToArgb()));
            }

            public override void SaveValue(string key, object value, object defaultValue) {
                // The empty suffix makes SaveParts write or delete the key itself.
                SaveParts(Store, key, value.Equals(defaultValue), new string[] { string.Empty }, ((Color)value).ToArgb());
            }

            public override bool IsMatchingValue(object value) {
                return value.GetType() == typeof(Color);
            }

            public override bool IsMatchingType(Type type) {
                return type == typeof(Color);
            }

            protected override object DefaultValue {
                get {
                    return Color.Black;
                }
            }
        }
    }
}
