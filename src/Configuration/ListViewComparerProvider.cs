using System;
using System.Windows.Forms;

namespace Configuration {
    /// <summary>
    /// 初期値登録クラス
    /// 設定一覧ビューの構築 ビュー用
    /// </summary>
    internal class ListViewComparerProvider: IIniSectionLoader {

        /// <summary>
        /// The order matters when the store looks through handlers in sequence: the plain handler
        /// comes first and the column handler second.
        /// </summary>
        public SettingsStore.ValueHandler[] LoadSections(SettingsStore store) {
            SettingsStore.ValueHandler[] handlers = new SettingsStore.ValueHandler[2];
            handlers[0] = new DefaultMatcher(store);
            handlers[1] = new ColumnHeaderMatcher(store);
            return handlers;
        }

        private class DefaultMatcher: SettingsStore.ValueHandler {

            public DefaultMatcher(SettingsStore store): base(store) {
            }
        }

        /// <summary>
        /// 一覧ビューカラム
        /// </summary>
        private class ColumnHeaderMatcher: SettingsStore.ValueHandler {

            public ColumnHeaderMatcher(SettingsStore store): base(store) {
            }

            /// <summary>
            /// Every column collection matches this handler, whatever list view owns it.
            /// </summary>
            public override bool IsMatchingValue(object value) {
                return value is ListView.ColumnHeaderCollection;
            }

            public override bool IsMatchingType(Type type) {
                return type == typeof(ListView.ColumnHeaderCollection);
            }

            /// <summary>
            /// No default exists for columns, so a missing entry yields null.
            /// </summary>
            protected override object DefaultValue {
                get {
                    return null;
                }
            }
        }
    }
}
