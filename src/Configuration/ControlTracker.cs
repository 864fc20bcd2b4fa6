/*
 * Holds a settings store, a section name and a list of wrappers around forms, list views,
 * splitters or IAttachable objects, each able to attach to and detach from a store. Tracking a
 * form also hooks its Load and Closing events: on load AttachAll runs and Changed is raised, and
 * on closing DetachAll runs. Untrack drops every wrapper around a given object. Wrappers match by
 * reference, so an object tracked twice is held twice until untracked.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Configuration {
    internal partial class ControlTracker {

        // イベント用
        public event EventHandler Changed {
            add {
                // Handlers are kept in changedHandler and called by OnChanged after a tracked form
                // loads.
                changedHandler += value;
            }
            remove {
                changedHandler -= value;
            }
        }

        private EventHandler changedHandler;

        private SettingsStore settingsStore;

        private string sectionName;

        /// <summary>
        /// Wrappers in tracking order; the same object may appear more than once.
        /// </summary>
        private List<ITrackedControl> targets;

        private void OnChanged(EventArgs e) {
            if (changedHandler != null) {
                changedHandler(this, e);
            }
        }

        public ControlTracker(SettingsStore store, string section) {
            settingsStore = store;
            sectionName = section;
            targets = new List<ITrackedControl>();
        }

        /// <summary>
        /// フォーム
        /// </summary>
        public void TrackForm(System.Windows.Forms.Form form) {
            targets.Add(new FormTarget(form));
            form.Load += new EventHandler(OnFormLoad);
            // Untrack removes the wrapper but leaves these two event hooks on the form.
            form.Closing += new System.ComponentModel.CancelEventHandler(OnFormClosing);
        }

        /// <summary>
        /// 一覧ビュー
        /// </summary>
        public void TrackListView(System.Windows.Forms.ListView listView) {
            targets.Add(new ListViewTarget(listView));
        }

        /// <summary>
        /// スプリッター
        /// </summary>
        public void TrackSplitter(System.Windows.Forms.Splitter splitter) {
            targets.Add(new SplitterTarget(splitter));
        }

        /// <summary>
        /// インターフェース
        /// </summary>
        public void TrackAttachable(IAttachable attachable) {
            targets.Add(new AttachableTarget(attachable));
        }

        /// <summary>
        /// オブジェクト
        /// </summary>
        private void TrackObject(object target) {
            if (target is IAttachable) {
                // Objects that are not IAttachable are ignored without error.
                targets.Add(new AttachableTarget((IAttachable)target));
            }
        }

        /// <summary>
        /// 解除
        /// </summary>
        public void Untrack(object target) {
            // Walks backwards so RemoveAt cannot shift an unvisited wrapper into the current slot
            // and skip it; every match is removed, not only the first.
            for (int index = targets.Count - 1; 0 <= index; index--) {
                if (targets[index].Matches(target)) {
                    targets.RemoveAt(index);
                }
            }
        }



        private void OnFormLoad(object sender, EventArgs e) {

            AttachAll();

            // Raised once per load, after AttachAll returns.
            OnChanged(EventArgs.Empty);
        }

        private void OnFormClosing(object sender, System.ComponentModel.CancelEventArgs e) {

            DetachAll();
        }

        private partial class FormTarget: ITrackedControl {

            /// <summary>
            /// フォーム
            /// </summary>
            public readonly System.Windows.Forms.Form form;

            public FormTarget(System.Windows.Forms.Form form) {
                this.form = form;
            }

            public bool Matches(object target) {
                // == between a Form and an object compares references, so only the same instance
                // matches.
                return this.form == target;
            }
        }

        private partial class ListViewTarget : ITrackedControl {

            /// <summary>
            /// 一覧ビュー
            /// </summary>
            public readonly System.Windows.Forms.ListView listView;

            public ListViewTarget(System.Windows.Forms.ListView listView) {
                this.listView = listView;
            }

            public bool Matches(object target) {
                return this.listView == target;
            }
        }

        private partial class SplitterTarget : ITrackedControl {

            /// <summary>
            /// スプリッター
            /// </summary>
            public readonly System.Windows.Forms.Splitter splitter;

            public SplitterTarget(System.Windows.Forms.Splitter splitter) {
                this.splitter = splitter;
            }

            public bool Matches(object target) {
                return this.splitter == target;
            }
        }

        private class AttachableTarget : ITrackedControl {
            /// <summary>
            /// インターフェース
            /// </summary>
            public readonly IAttachable attachable;

            public AttachableTarget(IAttachable attachable) {
                this.attachable = attachable;
            }

            public bool Matches(object target) {
                return this.attachable == target;
            }

            public void Attach(SettingsStore store) {
                // Forwards to the wrapped object with whatever store the caller passes.
                attachable.Attach(store);
            }

            public void Detach(SettingsStore store) {
                attachable.Detach(store);
            }
        }

        /// <summary>
        /// Lets any object be tracked by taking the store in Attach and Detach.
        /// </summary>
        public interface IAttachable {
            void Detach(SettingsStore store);

            void Attach(SettingsStore store);
        }

        /// <summary>
        /// Each wrapper identifies its object and attaches or detaches it against a store.
        /// </summary>
        private interface ITrackedControl {
            bool Matches(object target);

            void Attach(SettingsStore store);

            void Detach(SettingsStore store);
        }
    }
}
