/*
 * Checks that a form and its splitter, tracked through an INI file at a random temporary path, get
 * back their location, size and split position. The check opens a second form built the same way,
 * after the first has closed. Each test instance has its own file, which Dispose deletes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Configuration;
using Xunit;

namespace PieChart.Tests {
    public class ControlTrackerTests : IDisposable {
        private readonly string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini");

        public void Dispose() {
            File.Delete(path);
        }

        /// <summary>
        /// A form laid out like MainForm: a panel docked left, its splitter and a filled panel,
        /// tracked the way MainForm tracks itself.
        /// </summary>
        private Form NewTrackedForm(out Splitter splitter) {
            Form form = new Form();
            // With Manual placement, Windows Forms does not choose the position itself, so the
            // second form shows the restored Location.
            form.StartPosition = FormStartPosition.Manual;
            form.Controls.Add(new Panel { Dock = DockStyle.Fill });
            splitter = new Splitter();
            form.Controls.Add(splitter);
            form.Controls.Add(new Panel { Dock = DockStyle.Left, Width = 200 });
            IniFileStore store = new IniFileStore(path);
            store.RegisterLoader<ComparerProvider>();
            store.RegisterLoader<ListViewComparerProvider>();
            ControlTracker tracker = new ControlTracker(store, "Window");
            tracker.TrackSplitter(splitter);
            tracker.TrackForm(form);
            return form;
        }

        [Fact]
        public void A_tracked_form_and_splitter_come_back_where_they_were_closed() {
            Splitter splitter;
            using (Form form = NewTrackedForm(out splitter)) {
                form.Show();
                form.Location = new Point(130, 70);
                form.Size = new Size(640, 480);
                splitter.SplitPosition = 150;
                // Closing is the only step between the changes and the check for [Window], so
                // closing is what writes the file.
                form.Close();
            }
            Assert.Contains("[Window]", File.ReadAllText(path));

            // A new form and tracker read the same file, so the asserted values can only come from
            // it.
            using (Form form = NewTrackedForm(out splitter)) {
                form.Show();
                Assert.Equal(new Point(130, 70), form.Location);
                Assert.Equal(new Size(640, 480), form.Size);
                Assert.Equal(150, splitter.SplitPosition);
                form.Close();
            }
        }
    }
}
