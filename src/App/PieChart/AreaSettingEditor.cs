/*
 * Edits one pie-chart item in a single fixed-height row: a multiline label, a rate spinner, a
 * colour swatch that opens a colour dialog, a font button with a "local font" box, and a
 * vertical-text box. The Setting-tagged properties read and write the child controls directly.
 * LabelFont and LabelColor are the exception: they live in fields and show on the text box only
 * while the local-font box is checked. Only a change of the rate raises Changed, and IsSuppressed
 * can hold that back. CompareTo orders editors by rate, largest first.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Configuration;

namespace App.PieChart {
    /// <summary>
    /// 割合の項目 コントロール
    /// </summary>
    internal class AreaSettingEditor: UserControl, System.IComparable {

        /// <summary>
        /// コンポーネント デザイナ変数
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Panel colorPanel;

        private System.Windows.Forms.NumericUpDown rateUpDown;

        private System.Windows.Forms.TextBox textBox;

        private System.Windows.Forms.Label numberLabel;

        private System.Windows.Forms.Button fontButton;

        private System.Windows.Forms.CheckBox localFontCheckBox;

        private System.Windows.Forms.ToolTip toolTip;

        private System.Windows.Forms.CheckBox verticalCheckBox;



        // イベント用
        public event EventHandler Changed {
            add {
                // Handlers are kept in changedHandler and called by OnChanged.
                changedHandler += value;
            }
            remove {
                changedHandler -= value;
            }
        }



        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナのサポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            colorPanel = new System.Windows.Forms.Panel();
            rateUpDown = new System.Windows.Forms.NumericUpDown();
            textBox = new System.Windows.Forms.TextBox();
            numberLabel = new System.Windows.Forms.Label();
            fontButton = new System.Windows.Forms.Button();
            localFontCheckBox = new System.Windows.Forms.CheckBox();
            toolTip = new System.Windows.Forms.ToolTip(this.components);
            verticalCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.rateUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // _Color
            // 
            colorPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            colorPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            colorPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            colorPanel.Location = new System.Drawing.Point(222, 0);
            colorPanel.Name = "_Color";
            colorPanel.Size = new System.Drawing.Size(49, 19);
            colorPanel.TabIndex = 17;
            this.toolTip.SetToolTip(colorPanel, "この項目の円グラフでの色を設定します\r\nクリックするとカラー選択のダイアログが表示されます");
            colorPanel.Click += new System.EventHandler(this.colorPanel_Click);
            // 
            // _Rate
            // 
            rateUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            rateUpDown.ImeMode = System.Windows.Forms.ImeMode.Off;
            rateUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            rateUpDown.Location = new System.Drawing.Point(164, 0);
            rateUpDown.Name = "_Rate";
            rateUpDown.Size = new System.Drawing.Size(52, 19);
            rateUpDown.TabIndex = 16;
            rateUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.toolTip.SetToolTip(rateUpDown, "この項目の比率を設定します");
            rateUpDown.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            rateUpDown.ValueChanged += new System.EventHandler(this.rateUpDown_ValueChanged);
            // 
            // _Text
            // 
            textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            textBox.Location = new System.Drawing.Point(20, 0);
            textBox.Multiline = true;
            textBox.Name = "_Text";
            textBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            textBox.Size = new System.Drawing.Size(138, 37);
            textBox.TabIndex = 15;
            this.toolTip.SetToolTip(textBox, "円グラフに出力される項目の文字列を設定します");
            // 
            // _Label
            // 
            numberLabel.AutoSize = true;
            numberLabel.Location = new System.Drawing.Point(1, 3);
            numberLabel.Name = "_Label";
            numberLabel.Size = new System.Drawing.Size(13, 12);
            numberLabel.TabIndex = 14;
            numberLabel.Text = "1.";
            // 
            // _TitleFontChange
            // 
            fontButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            fontButton.Location = new System.Drawing.Point(277, 0);
            fontButton.Name = "_TitleFontChange";
            fontButton.Size = new System.Drawing.Size(59, 19);
            fontButton.TabIndex = 43;
            fontButton.Text = "フォント";
            this.toolTip.SetToolTip(fontButton, "この項目の文字で使用するフォントを設定します");
            fontButton.UseVisualStyleBackColor = true;
            fontButton.Click += new System.EventHandler(this.fontButton_Click);
            // 
            // _LocalFont
            // 
            localFontCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            localFontCheckBox.AutoSize = true;
            localFontCheckBox.Location = new System.Drawing.Point(281, 21);
            localFontCheckBox.Name = "_LocalFont";
            localFontCheckBox.Size = new System.Drawing.Size(48, 16);
            localFontCheckBox.TabIndex = 44;
            localFontCheckBox.Text = "個別";
            this.toolTip.SetToolTip(localFontCheckBox, "項目別に使用するフォントを変更する場合にチェックを入れます");
            localFontCheckBox.UseVisualStyleBackColor = true;
            localFontCheckBox.CheckedChanged += new System.EventHandler(this.localFontCheckBox_CheckedChanged);
            // 
            // _StringVertical
            // 
            verticalCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            verticalCheckBox.AutoSize = true;
            verticalCheckBox.Location = new System.Drawing.Point(222, 21);
            verticalCheckBox.Name = "_StringVertical";
            verticalCheckBox.Size = new System.Drawing.Size(48, 16);
            verticalCheckBox.TabIndex = 45;
            verticalCheckBox.Text = "縦書";
            this.toolTip.SetToolTip(verticalCheckBox, "項目内の文字を縦書で配置します");
            verticalCheckBox.UseVisualStyleBackColor = true;
            // 
            // AreaSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(verticalCheckBox);
            this.Controls.Add(localFontCheckBox);
            this.Controls.Add(fontButton);
            this.Controls.Add(colorPanel);
            this.Controls.Add(rateUpDown);
            this.Controls.Add(textBox);
            this.Controls.Add(numberLabel);
            this.Name = "AreaSetting";
            this.Size = new System.Drawing.Size(337, 37);
            ((System.ComponentModel.ISupportInitialize)(this.rateUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// 割合の変更で再描画が行わないように一時制御します
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsSuppressed {
            get {
                return isSuppressed;
            }
            set {
                // While true, rate changes reach no Changed handler, so a caller can set several
                // rates and raise nothing until it clears the flag.
                isSuppressed = value;
            }
        }
        private bool isSuppressed;

        public int Number {
            get {
                return number;
            }
            set {
                number = value;
                // For example 3 shows "3." in the row's number label.
                numberLabel.Text = number.ToString()  + ".";
            }
        }
        private int number;

        [Setting("Text")]
        public new string Text {
            get {
                // The text box is multiline, so the text can hold line breaks.
                return textBox.Text;
            }
            set {
                textBox.Text = value;
            }
        }

        /// <summary>
        /// 割合
        /// </summary>
        [Setting("Rate")]
        public int Rate {
            get {
                // The spinner keeps the default of no decimal places, so the cast keeps the whole
                // number it displays.
                return (int)rateUpDown.Value;
            }
            set {
                // The spinner keeps NumericUpDown's default range of 0 to 100, and a value outside
                // it throws ArgumentOutOfRangeException. A new value raises ValueChanged and so
                // Changed, unless IsSuppressed is set.
                rateUpDown.Value = value;
            }
        }

        /// <summary>
        /// 項目の色
        /// </summary>
        [Setting("Color")]
        public Color SliceColor {
            get {
                return colorPanel.BackColor;
            }
            set {
                colorPanel.BackColor = value;
            }
        }

        /// <summary>
        /// 項目のフォント
        /// </summary>
        [Setting("Font")]
        public Font LabelFont {
            get {
                return labelFont;
            }
            set {
                labelFont = value;
                // Refreshes the text box so a checked local-font box shows the new font at once.
                UpdateTextFont();
            }
        }
        private Font labelFont;
        
        /// <summary>
        /// 項目の文字色
        /// </summary>
        [Setting("FontColor")]
        public Color LabelColor {
            get {
                return labelColor;
            }
            set {
                labelColor = value;
                // Same refresh as for the font, since colour and font are shown together.
                UpdateTextFont();
            }
        }
        private Color labelColor;

        /// <summary>
        /// 項目ごとのフォントを使用
        /// </summary>
        [Setting("LocalFont")]
        public bool LocalFont {
            get {
                return localFontCheckBox.Checked;
            }
            set {
                localFontCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// 項目内の文字を縦書で配置
        /// </summary>
        [Setting("Vertical")]
        public bool VerticalText {
            get {
                return verticalCheckBox.Checked;
            }
            set {
                verticalCheckBox.Checked = value;
            }
        }

        public AreaSettingEditor() {
            // このメソッドはデザイナ サポートに必要です。
            // このメソッドの内容を
            // コード エディタで変更しないでください。
            InitializeComponent();

            // Starts the item font from the control's own font, so the font dialog opens on it
            // before any font is chosen.
            labelFont = this.Font;
        }


        /// <summary>
        /// 色選択ボタンのクリック
        /// </summary>
        private void colorPanel_Click(object sender, EventArgs e) {
            // Only the colour swatch is wired to this handler, so the sender is that panel.
            // Cancelling keeps the current colour, and a chosen colour raises no Changed.
            Panel panel = (Panel)sender;

            using (ColorDialog dialog = new ColorDialog()) {
                dialog.Color = panel.BackColor;
                DialogResult result = dialog.ShowDialog();
                if (result != DialogResult.OK) {
                    return;
                }
                panel.BackColor = dialog.Color;
            }
        }

        /// <summary>
        /// フォームのサイズ変更制御
        /// </summary>
        protected override void OnResize(EventArgs e) {
            // Forces the height to 37 before the base handling so only the width follows resizing;
            // once the height is 37 the assignment changes nothing.
            this.Height = 37;

            base.OnResize(e);
        }

        /// <summary>
        /// フォーム変更のチェックの変更
        /// </summary>
        private void localFontCheckBox_CheckedChanged(object sender, EventArgs e) {
            // Switches the text box between the item font and the control's default look.
            UpdateTextFont();
        }

        /// <summary>
        /// Lets the user pick font and text colour together; vertical fonts are hidden from the
        /// list because vertical layout is the separate check box. On cancel both stay as they
        /// were, and the result shows on the text box only while the local-font box is checked.
        /// </summary>
        private void fontButton_Click(object sender, EventArgs e) {
            using (FontDialog dialog = new FontDialog()) {
                dialog.Font = labelFont;
                dialog.Color = labelColor;
                dialog.ShowColor = true;
                dialog.AllowVerticalFonts = false;
                DialogResult result = dialog.ShowDialog();
                if (result != DialogResult.OK) {
                    return;
                }

                labelFont = dialog.Font;
                labelColor = dialog.Color;

                UpdateTextFont();
            }
        }

        private void UpdateTextFont() {
            // Checked shows the item font and colour; unchecked shows the control's font and
            // window-text colour, leaving labelFont and labelColor untouched for when it is
            // checked again.
            if (localFontCheckBox.Checked) {
                textBox.Font = labelFont;
                textBox.ForeColor = labelColor;
            } else {
                textBox.Font = this.Font;
                textBox.ForeColor = SystemColors.WindowText;
            }
        }

        /// <summary>
        /// 変更を通知
        /// </summary>
        private void OnChanged(System.EventArgs e) {
            if (changedHandler != null) {
                changedHandler(this, e);
            }
        }
        private EventHandler changedHandler;

        /// <summary>
        /// 割合の変更で再描画が行われないように
        /// </summary>
        private void rateUpDown_ValueChanged(object sender, EventArgs e) {
            // Runs on the spinner's ValueChanged, whether the user or the Rate setter changed it.
            if (isSuppressed) {
                return;
            }
            OnChanged(EventArgs.Empty);
        }

        public int CompareTo(object obj) {
            // Compares the other editor's rate with this one's, reversed, so sorting puts higher
            // rates first: this 20 against another 30 gives 1, placing this after it. Any argument
            // other than an AreaSettingEditor fails the cast.
            return ((AreaSettingEditor)obj).Rate.CompareTo(this.Rate);
        }
    }
}
