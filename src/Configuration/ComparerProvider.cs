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

        /// <summary>
        /// Declares only the "_X" and "_Y" suffixes and inherits all matching from the base
        /// handler.
        /// </summary>
        private class PointMatcher: SettingsStore.ValueHandler {
            private const string XSuffix = "_X";

            private const string YSuffix = "_Y";

            public PointMatcher(SettingsStore store): base(store) {
            }
        }

        private class SizeMatcher: SettingsStore.ValueHandler {

            public SizeMatcher(SettingsStore store): base(store) {
            }

            /// <summary>
            /// Compares by width and height only.
            /// </summary>
            private bool AreEqual(Size first, Size second) {
                if (first.Width != second.Width) {
                    return false;
                }

                if (first.Height != second.Height) {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Matches the exact runtime type, so a subclass would not be handled here; a null
            /// value throws.
            /// </summary>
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

            /// <summary>
            /// Exact float comparison, so values that differ only by rounding count as different.
            /// </summary>
            private bool AreEqual(SizeF first, SizeF second) {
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
            /// Shared by every instance; it is returned as the default whenever no font is stored.
            /// </summary>
            private static Font defaultFont = new Font("MS UI Gothic", 9, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));

            public FontMatcher(SettingsStore store): base(store) {
            }

            /// <summary>
            /// Two fonts count as equal when family name, size and style agree; unit and character
            /// set are not compared.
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
            /// Print documents count as equal when margins, orientation and paper kind agree;
            /// printer name and other page settings are not compared.
            /// </summary>
            private bool AreEqual(PrintDocument first, PrintDocument second) {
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
                // A PrintDocument is accepted as a value, but IsMatchingType returns false, so no
                // type is ever routed to this handler for reading.
                return value is PrintDocument;
            }

            public override bool IsMatchingType(Type type) {
                return false;
            }

            /// <summary>
            /// There is no default document, so callers get null when nothing is stored.
            /// </summary>
            protected override object DefaultValue {
                get {
                    return null;
                }
            }
        }

        private class ColorMatcher: SettingsStore.ValueHandler {

            public ColorMatcher(SettingsStore store): base(store) {
            }

            public override bool IsMatchingValue(object value) {
                return value.GetType() == typeof(Color);
            }

            public override bool IsMatchingType(Type type) {
                return type == typeof(Color);
            }

            protected override object DefaultValue {
                get {
                    // Black is used when no colour is stored.
                    return Color.Black;
                }
            }
        }
    }
}
