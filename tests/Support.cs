using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using App.PieChart;
using Xunit;

// Forms and the INI file next to the program are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PieChart.Tests {
    /// <summary>
    /// Reaches MainForm's controls and handlers as the designer joins them.
    /// </summary>
    internal static class Support {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// MainForm keeps its INI file next to the program that runs it, here the test runner.
        /// </summary>
        public static readonly string IniPath = Path.Combine(Application.StartupPath, "BMCreator.ini");

        /// <summary>
        /// A first start: no INI file, so the form shows what the designer sets.
        /// </summary>
        public static MainForm NewMainForm() {
            File.Delete(IniPath);
            return new MainForm();
        }

        public static T Get<T>(object target, string name) {
            return (T)target.GetType().GetField(name, Private).GetValue(target);
        }

        public static AreaSettingEditor Item(MainForm form, int number) {
            return Get<System.Collections.Generic.List<AreaSettingEditor>>(form, "_areaSettings")[number - 1];
        }

        public static void Click(object target, string handler) {
            target.GetType().GetMethod(handler, Private).Invoke(target, new object[] { null, EventArgs.Empty });
        }

        public static void Call(object target, string method) {
            target.GetType().GetMethod(method, Private).Invoke(target, null);
        }

        /// <summary>
        /// Sets the rates of items 1 to 7 with auto balance off, so they stay as given.
        /// </summary>
        public static void SetRates(MainForm form, params int[] rates) {
            Get<CheckBox>(form, "_AutoBalance").Checked = false;
            for (int index = 0; index < rates.Length; index++) {
                Item(form, index + 1).Rate = rates[index];
            }
        }
    }
}
