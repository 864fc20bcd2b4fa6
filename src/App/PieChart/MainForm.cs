/*
 * Builds a pie chart image from the chart options and seven area editors, shows it on a panel,
 * saves it as PNG, JPEG or BMP, and copies a text list of the areas to the clipboard. The
 * constructor binds a settings store to an INI file beside the executable, tracks the window and
 * splitter, and loads saved values into the Setting-marked properties and into each editor's own
 * section. _TestDraw_Click renders into _image, which the paint and save handlers then reuse, so
 * neither does anything until a chart has been drawn. With auto balance on, editing one rate moves
 * the others a point at a time toward a total of 100. Settings are written back when the form
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using Configuration;
using PieSlice = App.PieChart.PieChartRenderer.PieSlice;

namespace App.PieChart {
partial class MainForm : Form {
/// <summary>
/// Last rendered chart, null until the first draw; the form owns it and disposes it on each redraw.
/// </summary>
private Image _image;
private SettingsStore _settings;
private ControlTracker _tracker;
private List<AreaSettingEditor> _areaSettings;

public MainForm() {
InitializeComponent();
string path = Path.Combine(Application.StartupPath, "BMCreator.ini");
_settings = new IniFileStore(path);
_settings.RegisterLoader<ComparerProvider>();
_settings.RegisterLoader<ListViewComparerProvider>();
_tracker = new ControlTracker(_settings, "Window");
_tracker.TrackSplitter(_CenterSplitter);
_tracker.TrackForm(this);
// This order is the slice and clipboard order whenever auto sort is off.
_areaSettings = new List<AreaSettingEditor>(new AreaSettingEditor[] {
areaSetting1, areaSetting2, areaSetting3, areaSetting4, areaSetting5, areaSetting6, areaSetting7 });
// Needs _areaSettings to be filled first, since loading walks every editor.
LoadSettings();
}

private void _TestDraw_Click(object sender, EventArgs e) {
PieChartRenderer renderer = new PieChartRenderer();
renderer.BorderPen = new Pen(Color.Black, (int)_LineWidth.Value);
renderer.PieBounds = new RectangleF(0f, 0f, (int)_ImageWidth.Value, (int)_ImageHeight.Value);
// Centers the graph inside the image, e.g. image 400 wide and graph 300 gives x = (400 - 300) / 2
// = 50; an odd difference loses half a pixel to integer division.
renderer.OuterBounds = new RectangleF(
((int)_ImageWidth.Value - (int)_GraphWidth.Value) / 2,
((int)_ImageHeight.Value - (int)_GraphHeight.Value) / 2,
(int)_GraphWidth.Value,
(int)_GraphHeight.Value);
renderer.LabelFont = _FontName.Font;
renderer.LabelColor = _FontName.ForeColor;
// The combo's position is passed as the range, so the order of its items sets the amount.
renderer.JitterRange = _YurakiCombo.SelectedIndex;
renderer.TitleFont = _Title.Font;
renderer.TitleColor = _Title.ForeColor;
renderer.LabelsInSlices = _StringInGraph.Checked;
renderer.Title = _Title.Text;
// A copy, so sorting for this draw leaves the editors' stored order untouched.
List<AreaSettingEditor> settings = new List<AreaSettingEditor>(_areaSettings);
if (_AutoSort.Checked) {
settings.Sort();
}
foreach (AreaSettingEditor setting in settings) {
// Editors with their own font pass it and its color; the rest use the renderer's label font.
if (setting.LocalFont) {
renderer.AddSlice(new PieSlice(setting.Rate, setting.Text, setting.SliceColor, setting.LabelFont, setting.LabelColor, setting.VerticalText));
} else {
renderer.AddSlice(new PieSlice(setting.Rate, setting.Text, setting.SliceColor, setting.VerticalText));
}
}
// The last image is released before the new one takes its place.
if (_image != null) {
_image.Dispose();
}
_image = new Bitmap((int)_ImageWidth.Value, (int)_ImageHeight.Value);
using (Graphics graphics = Graphics.FromImage(_image)) {
graphics.SmoothingMode = SmoothingMode.HighQuality;
// Windows 2000 (NT 5.0) gets plain anti-aliasing; later systems get ClearType grid fitting.
if (IsWindows2000()) {
graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
} else {
graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
}
using (SolidBrush brush = new SolidBrush(_DrawPanel.BackColor)) {
// PieBounds spans the whole image, so every pixel starts as the panel's background.
graphics.FillRectangle(brush, renderer.PieBounds);
}
renderer.Draw(graphics);
}
// Only the pen was created here; the fonts belong to the controls and stay alive.
renderer.BorderPen.Dispose();
// Shows the result at once; later repaints come from _DrawPanel_Paint.
using (Graphics graphics = _DrawPanel.CreateGraphics()) {
graphics.DrawImage(_image, new Point(0, 0));
}
}

private void _FontSelect_Click(object sender, EventArgs e) {
SelectFont(_FontName);
}

private void _TitleFontChange_Click(object sender, EventArgs e) {
SelectFont(_Title);
}

private void OutputFileSave_Click(object sender, EventArgs e) {
if (_image == null) {
return;
}
using (SaveFileDialog dialog = new SaveFileDialog()) {
dialog.Filter = "PNG - PNG|*.png|JPG - JPEG|*.jpg|BMP - ビットマップ|*.bmp";
dialog.AddExtension = true;
// Suggests a timestamp name such as 20240131-154500.
dialog.FileName = DateTime.Now.ToString("yyyyMMdd-HHmmss");
if (dialog.ShowDialog() == DialogResult.Cancel) {
return;
}
ImageFormat format = ImageFormat.Png;
// Only .jpg and .bmp change the format; .png, no extension or any other extension saves as PNG.
switch (Path.GetExtension(dialog.FileName).ToLower()) {
case ".jpg":
format = ImageFormat.Jpeg;
break;
case ".bmp":
format = ImageFormat.Bmp;
break;
}
_image.Save(dialog.FileName, format);
}
}

private void _DrawPanel_Paint(object sender, PaintEventArgs e) {
if (_image != null) {
using (Graphics graphics = _DrawPanel.CreateGraphics()) {
graphics.DrawImage(_image, new Point(0, 0));
}
}
}

private void MainForm_FormClosed(object sender, FormClosedEventArgs e) {
SaveSettings();
}

private void ImageSize_ValueChanged(object sender, EventArgs e) {
_DrawPanel.Width = (int)_ImageWidth.Value;
_DrawPanel.Height = (int)_ImageHeight.Value;
}

private void SelectFont(Control control) {
using (FontDialog dialog = new FontDialog()) {
dialog.Font = control.Font;
dialog.Color = control.ForeColor;
dialog.ShowColor = true;
dialog.AllowVerticalFonts = false;
if (dialog.ShowDialog() != DialogResult.OK) {
return;
}
control.Font = dialog.Font;
control.ForeColor = dialog.Color;
}
}

private void AreaSetting_Changed(object sender, EventArgs e) {
if (!_AutoBalance.Checked) {
return;
}
// Rebalance trace: changed at 50, others 30 and 30, total 60, so step is -1 and the queue takes
// one point from each in turn until they reach 25 and 25.
AreaSettingEditor changed = (AreaSettingEditor)sender;
Queue<AreaSettingEditor> others = new Queue<AreaSettingEditor>();
List<AreaSettingEditor> sorted = new List<AreaSettingEditor>(_areaSettings);
sorted.Sort();
int total = 0;
foreach (AreaSettingEditor setting in sorted) {
// As in LoadSettings, suppression keeps the rate changes made below from starting another balance.
setting.IsSuppressed = true;
// Editors at 0 are left out, so balancing never raises a zero area.
if (!ReferenceEquals(setting, changed) && setting.Rate != 0) {
others.Enqueue(setting);
total += setting.Rate;
}
}
// Below 100 the others grow, otherwise they shrink.
int step = total + changed.Rate < 100 ? 1 : -1;
// Stops at 100 or when no editor can change, so the total can stay off 100, e.g. when the changed
// editor is the only nonzero one.
while (total + changed.Rate != 100 && others.Count != 0) {
AreaSettingEditor setting = others.Dequeue();
setting.Rate += step;
total += step;
// An editor that reaches 0 leaves the queue and is not lowered further.
if (setting.Rate != 0) {
others.Enqueue(setting);
}
}
foreach (AreaSettingEditor setting in _areaSettings) {
setting.IsSuppressed = false;
}
}

private bool IsWindows2000() {
OperatingSystem os = Environment.OSVersion;
return os.Platform == PlatformID.Win32NT && os.Version.Major == 5 && os.Version.Minor == 0;
}

private void _TextToClipBord_Click(object sender, EventArgs e) {
// Title line, then a bulleted line per area with a nonzero rate, each ending in CRLF.
string text = _Title.Text + "\r\n";
List<AreaSettingEditor> settings = new List<AreaSettingEditor>(_areaSettings);
if (_AutoSort.Checked) {
settings.Sort();
}
foreach (AreaSettingEditor setting in settings) {
if (setting.Rate != 0) {
text = text + "・" + setting.Text + "\r\n";
}
}
Clipboard.SetText(text);
}

// Every input of the chart, restored by LoadSettings and saved by SaveSettings.
[Setting("Title")]
private string TitleText { get { return _Title.Text; } set { _Title.Text = value; } }
[Setting("TitleFont")]
private Font TitleFont { get { return _Title.Font; } set { _Title.Font = value; } }
[Setting("TitleColor")]
private Color TitleColor { get { return _Title.ForeColor; } set { _Title.ForeColor = value; } }
[Setting("LabelFont")]
private Font LabelFont { get { return _FontName.Font; } set { _FontName.Font = value; } }
[Setting("LabelColor")]
private Color LabelColor { get { return _FontName.ForeColor; } set { _FontName.ForeColor = value; } }
[Setting("ImageWidth")]
private int ImageWidth { get { return (int)_ImageWidth.Value; } set { _ImageWidth.Value = value; } }
[Setting("ImageHeight")]
private int ImageHeight { get { return (int)_ImageHeight.Value; } set { _ImageHeight.Value = value; } }
[Setting("GraphWidth")]
private int GraphWidth { get { return (int)_GraphWidth.Value; } set { _GraphWidth.Value = value; } }
[Setting("GraphHeight")]
private int GraphHeight { get { return (int)_GraphHeight.Value; } set { _GraphHeight.Value = value; } }
[Setting("LineWidth")]
private int LineWidth { get { return (int)_LineWidth.Value; } set { _LineWidth.Value = value; } }
/// <summary>
/// Stores the jitter combo's index under this key.
/// </summary>
[Setting("Clumsiness")]
private int Clumsiness { get { return _YurakiCombo.SelectedIndex; } set { _YurakiCombo.SelectedIndex = value; } }
[Setting("AutoBalance")]
private bool AutoBalance { get { return _AutoBalance.Checked; } set { _AutoBalance.Checked = value; } }
[Setting("AutoSort")]
private bool AutoSort { get { return _AutoSort.Checked; } set { _AutoSort.Checked = value; } }
[Setting("StringInGraph")]
private bool StringInGraph { get { return _StringInGraph.Checked; } set { _StringInGraph.Checked = value; } }

private void LoadSettings() {
// Section must be set before each Load; each editor reads from "Area" plus its number.
_settings.Section = "Setting";
_settings.Load(this);
foreach (AreaSettingEditor setting in _areaSettings) {
// Suppressed while it loads, so that auto balance leaves the saved rates as they are.
setting.IsSuppressed = true;
_settings.Section = "Area" + setting.Number;
_settings.Load(setting);
setting.IsSuppressed = false;
}
}

/// <summary>
/// Mirrors LoadSettings section by section, so saved values load back into the same places.
/// </summary>
private void SaveSettings() {
_settings.Section = "Setting";
_settings.Save(this);
foreach (AreaSettingEditor setting in _areaSettings) {
_settings.Section = "Area" + setting.Number;
_settings.Save(setting);
}
}
}
}
