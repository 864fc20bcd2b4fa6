/*
 * Moves control state between the tracked targets and the settings store. AttachAll restores every
 * target from sectionName, and DetachAll saves every target back to it. The form, list view and
 * splitter targets expose their control's state as private [Setting] properties. The store finds
 * these properties by reflection and reads or writes them, so a new tracked value needs one more
 * such property.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Configuration {
    internal partial class ControlTracker {

        /// <summary>
        /// 復元
        /// </summary>
        private void AttachAll() {
            // The section is set before the loop because the store holds it as shared state for
            // every Load and Save. A section left from other use would send the values elsewhere.
            settingsStore.Section = sectionName;
            foreach (ITrackedControl target in targets) {
                target.Attach(settingsStore);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void DetachAll() {
            // This uses the same section as AttachAll, so saved values land where they are later
            // restored.
            settingsStore.Section = sectionName;
            foreach (ITrackedControl target in targets) {
                target.Detach(settingsStore);
            }
        }

        /// <summary>
        /// Restores and saves the target's [Setting] members through the store.
        /// </summary>
        private abstract class StoredTarget {

            public void Attach(SettingsStore store) {
                store.Load(this);
            }

            public void Detach(SettingsStore store) {
                store.Save(this);
            }
        }

        private partial class FormTarget: StoredTarget {

            [Setting("Location")]
            private Point Location {
                get { return form.Location; }
                set { form.Location = value; }
            }

            [Setting("Size")]
            private Size Size {
                get { return form.Size; }
                set { form.Size = value; }
            }

            [Setting("WindowState")]
            private FormWindowState WindowState {
                get { return form.WindowState; }
                set { form.WindowState = value; }
            }
        }

        private partial class ListViewTarget: StoredTarget {

            /// <summary>
            /// The widths are applied to the list view's own columns, so nothing is set here.
            /// </summary>
            [Setting("Columns")]
            private ListView.ColumnHeaderCollection Columns {
                // Setting("Columns") has one argument, so Load hands the handler this getter's
                // live collection as the current value.
                get { return listView.Columns; }
                set { }
            }
        }

        private partial class SplitterTarget: StoredTarget {

            [Setting("SplitPosition")]
            private int SplitPosition {
                get { return splitter.SplitPosition; }
                set { splitter.SplitPosition = value; }
            }
        }
    }
}
