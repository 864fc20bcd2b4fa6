/*
 * Supplies two SettingsStore value handlers: one stores any enum value by its name, the other the
 * widths of a list view's columns, one key per column. Enum values are removed from the store when
 * equal to the default, while column widths are written on every save.
 */
using System;
using System.Windows.Forms;

namespace Configuration {
    /// <summary>
    /// 初期値登録クラス
    /// 設定一覧ビューの構築 ビュー用
    /// </summary>
    internal class ListViewComparerProvider: IIniSectionLoader {

        public SettingsStore.ValueHandler[] CreateHandlers(SettingsStore store) {
            SettingsStore.ValueHandler[] handlers = new SettingsStore.ValueHandler[2];
            handlers[0] = new DefaultMatcher(store);
            handlers[1] = new ColumnHeaderMatcher(store);
            return handlers;
        }

        /// <summary>
        /// 列挙値 (a form's window state, a list view's View), stored by name
        /// </summary>
        private class DefaultMatcher: SettingsStore.ValueHandler {

            public DefaultMatcher(SettingsStore store): base(store) {
            }

            public override object LoadValue(string key, object defaultValue) {
                // Enum.Parse accepts a name, a comma-separated list of flag names or a number, and
                // throws ArgumentException for other text; a null default fails on GetType.
                return Enum.Parse(defaultValue.GetType(), Store.GetValue(key, defaultValue.ToString()));
            }

            public override void SaveValue(string key, object value, object defaultValue) {
                // A value equal to the default removes the key so loads fall back; otherwise the
                // name is written, such as "Maximized", or "A, B" for combined flags.
                if (value.Equals(defaultValue)) {
                    Store.DeleteValue(key);
                } else {
                    Store.SetValue(key, value.ToString());
                }
            }

            public override bool IsMatchingValue(object value) {
                return value is Enum;
            }

            public override bool IsMatchingType(Type type) {
                // Matches every enum type.
                return type.IsEnum;
            }

            /// <summary>
            /// Enums have no common default, so the caller's default is always used.
            /// </summary>
            protected override object DefaultValue {
                get {
                    return null;
                }
            }
        }

        /// <summary>
        /// 一覧ビューカラム
        /// </summary>
        private class ColumnHeaderMatcher: SettingsStore.ValueHandler {

            public ColumnHeaderMatcher(SettingsStore store): base(store) {
            }

            /// <summary>
            /// Applies the stored widths, one per column under the key with the column's index, to
            /// the collection handed in and returns it.
            /// </summary>
            public override object LoadValue(string key, object defaultValue) {
                // The collection passed in is changed in place and returned, so the default must
                // be the live collection.
                ListView.ColumnHeaderCollection columns = (ListView.ColumnHeaderCollection)defaultValue;
                foreach (ColumnHeader column in columns) {
                    int width;
                    // Keys are the setting key, an underscore and the column index: "Columns_0",
                    // "Columns_1". Missing or unreadable text keeps the current width.
                    if (int.TryParse(Store.GetValue(key + "_" + column.Index, column.Width.ToString()), out width)) {
                        column.Width = width;
                    }
                }
                return columns;
            }

            public override void SaveValue(string key, object value, object defaultValue) {
                foreach (ColumnHeader column in (ListView.ColumnHeaderCollection)value) {
                    // Every column is written on each save, unchanged or not, and defaultValue is
                    // not consulted, so these keys are not deleted here.
                    Store.SetValue(key + "_" + column.Index, column.Width.ToString());
                }
            }

            public override bool IsMatchingValue(object value) {
                return value is ListView.ColumnHeaderCollection;
            }

            public override bool IsMatchingType(Type type) {
                // Exact type match only.
                return type == typeof(ListView.ColumnHeaderCollection);
            }

            protected override object DefaultValue {
                get {
                    return null;
                }
            }
        }
    }
}
