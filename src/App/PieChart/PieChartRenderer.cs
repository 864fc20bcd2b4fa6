/*
 * Draws a pie chart with a hand-drawn wobble onto a Graphics. Draw builds a jittered outline with
 * a point every 3 degrees and nudges the centre. DrawSlices then fills each slice as a polygon
 * from centre to outline and stores it on the slice. DrawLabels writes each label inside its slice
 * or beside the pie away from earlier labels, and DrawTitle writes the title near the bottom of
 * PieBounds. Slice values are percentages in list order; zeros are skipped and drawing stops at
 * the slice that pushes the total past 100.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;

namespace App.PieChart {
    /// <summary>
    /// 円グラフ設定
    /// </summary>
    internal partial class PieChartRenderer {

        /// <summary>
        /// 方向定義
        /// </summary>
        private struct AnglePoint {
            /// <summary>
            /// A point on the jittered outline and its angle in degrees, clockwise from the top.
            /// </summary>
            public PointF Location;
            
            public int Angle;

            public AnglePoint(PointF location, int angle) {
                Location = location;
                Angle = angle;
            }
        }

        private struct ArcPath {
            /// <summary>
            /// Points from the centre out to the outline; Angle is the outline angle the edge
            /// reached.
            /// </summary>
            public PointF[] EdgeLine;

            public int Angle;

            public ArcPath(PointF[] edgeLine, int angle) {
                EdgeLine = edgeLine;
                Angle = angle;
            }
        }

        /// <summary>
        /// 割合の項目
        /// </summary>
        internal class PieSlice {
            
            /// <summary>
            /// Percentage of the whole circle; a running total over the list decides where the
            /// slice starts and ends.
            /// </summary>
            public int Value;

            public string Label;

            public Color FillColor;

            /// <summary>
            /// Null means the renderer's LabelFont and LabelColor are used for this slice instead
            /// of its own.
            /// </summary>
            public Font LabelFont;

            public Color LabelColor;

            /// <summary>
            /// Closed polygon set by DrawSlices on each draw; DrawLabelInSlice fits the label
            /// inside it.
            /// </summary>
            public PointF[] OutlinePoints;

            public bool VerticalText;

            /// <summary>
            /// 割合の項目
            /// </summary>
            public PieSlice(int value, string label, Color fillColor, bool verticalText) {
                Value = value;
                Label = label;
                FillColor = fillColor;
                // With no font of its own the slice falls back to the renderer's font and colour,
                // so LabelColor is left at its default here.
                LabelFont = null;
                VerticalText = verticalText;
            }

            /// <summary>
            /// 割合の項目
            /// </summary>
            public PieSlice(int value, string label, Color fillColor, Font labelFont, Color labelColor, bool verticalText) {
                Value = value;
                Label = label;
                FillColor = fillColor;
                LabelFont = labelFont;
                LabelColor = labelColor;
                VerticalText = verticalText;
            }
        }

        /// <summary>
        /// 円グラフ領域
        /// </summary>
        public RectangleF PieBounds {
            get {
                return pieBounds;
            }
            set {
                pieBounds = value;
            }
        }
        /// <summary>
        /// Area the title is placed in; labels drawn beside the pie are shifted to stay inside it.
        /// </summary>
        private RectangleF pieBounds;

        /// <summary>
        /// 円領域
        /// </summary>
        public RectangleF OuterBounds {
            get {
                return outerBounds;
            }
            set {
                outerBounds = value;
            }
        }
        /// <summary>
        /// Bounding box of the pie's ellipse; its centre and half width and half height give the
        /// centre and radii.
        /// </summary>
        private RectangleF outerBounds;

        /// <summary>
        /// 割合リスト
        /// </summary>
        public List<PieSlice> Slices {
            get {
                return slices;
            }
            set {
                slices = value;
            }
        }
        private List<PieSlice> slices;

        /// <summary>
        /// 描画色
        /// </summary>
        public Pen BorderPen {
            get {
                return borderPen;
            }
            set {
                borderPen = value;
            }
        }
        /// <summary>
        /// Used for slice borders and, by its colour, for leader lines; it has no default and must
        /// be set before Draw.
        /// </summary>
        private Pen borderPen;

        /// <summary>
        /// 項目のフォント
        /// </summary>
        public Font LabelFont {
            get {
                return labelFont;
            }
            set {
                labelFont = value;
            }
        }
        /// <summary>
        /// No default; Draw needs it for any slice without a font of its own.
        /// </summary>
        private Font labelFont;

        /// <summary>
        /// 項目の文字色
        /// </summary>
        public Color LabelColor {
            get {
                return labelColor;
            }
            set {
                labelColor = value;
            }
        }
        private Color labelColor;

        /// <summary>
        /// 誤差
        /// </summary>
        public float JitterRange {
            get {
                return jitterRange;
            }
            set {
                jitterRange = value;
            }
        }
        /// <summary>
        /// Default 2: inner edge points move by up to 2 pixels, while outline points and the centre
        /// move by up to 4.
        /// </summary>
        private float jitterRange;

        /// <summary>
        /// タイトルの文字
        /// </summary>
        public string Title {
            get {
                return title;
            }
            set {
                title = value;
            }
        }
        private string title;

        /// <summary>
        /// タイトルのフォント
        /// </summary>
        public Font TitleFont {
            get {
                return titleFont;
            }
            set {
                titleFont = value;
            }
        }
        /// <summary>
        /// No default; DrawTitle measures and draws with it on every Draw.
        /// </summary>
        private Font titleFont;

        /// <summary>
        /// タイトルの文字の色
        /// </summary>
        public Color TitleColor {
            get {
                return titleColor;
            }
            set {
                titleColor = value;
            }
        }
        private Color titleColor;

        /// <summary>
        /// 説明見出しの位置を固定とする
        /// </summary>
        public bool LabelsInSlices {
            get {
                return labelsInSlices;
            }
            set {
                labelsInSlices = value;
            }
        }
        /// <summary>
        /// When true each label is first tried inside its slice, and labels that do not fit there
        /// are drawn beside the pie.
        /// </summary>
        private bool labelsInSlices;

        /// <summary>
        /// One generator for the renderer's lifetime, so each Draw gives a different wobble.
        /// </summary>
        private Random random;

        /// <summary>
        /// 円グラフ作成初期化。
        /// </summary>
        public PieChartRenderer() {
            slices = new List<PieSlice>();

            random = new Random();
            jitterRange = 2f;
            labelColor = Color.Black;
        }

        /// <summary>
        /// 割合追加
        /// </summary>
        public void AddSlice(PieSlice slice) {
            // Slices are drawn and labelled in the order added.
            slices.Add(slice);
        }

        /// <summary>
        /// 描画
        /// </summary>
        public void Draw(Graphics g) {

            // 円描画
            PointF center = new PointF(outerBounds.X + outerBounds.Width / 2, outerBounds.Y + outerBounds.Height / 2);
            // The outline is built around the exact centre of OuterBounds.
            SizeF radius = new SizeF(outerBounds.Width / 2, outerBounds.Height / 2);
            CreateOutline(g, borderPen, center, radius);

            // 見出し線設定
            center.X += Jitter(jitterRange * 2, 0);
            // The centre used for slice edges and labels moves by up to twice JitterRange each way
            // (±4 with the default 2), so slice edges meet slightly off the outline's own centre.
            center.Y += Jitter(jitterRange * 2, 0);
            DrawSlices(g, center, radius);

            // 割合描画
            DrawLabels(g, center, radius);

            // タイトル描画
            DrawTitle(g);
        }

        /// <summary>
        /// タイトルを描画
        /// </summary>
        private void DrawTitle(Graphics g) {

            // 大きさ
            SizeF size = g.MeasureString(this.title, this.titleFont);

            // 位置
            PointF location = new PointF(this.pieBounds.X + (this.pieBounds.Width - size.Width) / 2, this.pieBounds.Bottom - size.Height * 1.2f);

            // 描画
            using (SolidBrush brush = new SolidBrush(this.titleColor)) {
                // The top sits 1.2 text heights above the bottom of PieBounds: a 20-pixel title
                // with the bottom at 300 starts at 276 and ends at 296.
                g.DrawString(this.title, this.titleFont, brush, location);
            }
        }

        /// <summary>
        /// 円分割
        /// </summary>
        private void DrawSlices(Graphics g, PointF center, SizeF radius) {
            // 位置情報
            ArcPath first = GetEdge(g, borderPen, center, 0);
            // Angle 0 maps to the outline point at the top; this first edge is kept so the last
            // slice can close on exactly the same line.
            ArcPath previous = first;

            // 0 - 100% を描画
            int total = 0;
            // Each slice's end angle is the running total × 360 / 100 in integer arithmetic.
            foreach (PieSlice slice in slices) {
            
                // 割合ゼロは項目なし
                if (slice.Value == 0) {
                    continue;
                }
                total += slice.Value;

                // A slice that takes the total past 100 is not drawn, nor any after it, and their
                // OutlinePoints are not updated.
                if (100 < total) break;
                // Example: total 33 gives 11880 / 100 = 118 degrees, which GetEdge moves up to the
                // outline point at 120.
                ArcPath next = GetEdge(g, borderPen, center, total * 360 / 100);
                List<PointF> points = new List<PointF>();

                // 前
                points.AddRange(previous.EdgeLine);

                // 項目
                foreach (AnglePoint direction in directions) {
                    // Adds outline points from the previous edge's angle to the next edge's, both
                    // ends included, in increasing angle.
                    if (previous.Angle <= direction.Angle && direction.Angle <= next.Angle) {
                        points.Add(direction.Location);
                    }
                }

                // 次
                if (total == 100) {
                    // At exactly 100 the polygon closes along the first slice's starting edge,
                    // reversed, not a new jittered edge to the 360-degree point, so no gap or
                    // overlap appears at the top.
                    for (int i = first.EdgeLine.Length - 1; 0 <= i; i--) {
                        points.Add(first.EdgeLine[i]);
                    }
                } else {

                    // Walks the new edge from outline back to centre so the points run round the
                    // slice in one direction.
                    for (int j = next.EdgeLine.Length - 1; 0 <= j; j--) {
                        points.Add(next.EdgeLine[j]);
                    }
                }

                // ラインを閉じる
                points.Add(points[0]);
                // The repeated first point makes DrawLines draw the closing side as well.
                slice.OutlinePoints = points.ToArray();

                // 描画
                using (SolidBrush brush = new SolidBrush(slice.FillColor)) {
                    // FillClosedCurve fills a smooth curve through the points, while DrawLines
                    // below joins the same points with straight segments.
                    g.FillClosedCurve(brush, slice.OutlinePoints);
                }
                g.DrawLines(borderPen, slice.OutlinePoints);

                // The next slice starts on this slice's end edge, so neighbours share one
                // identical border line.
                previous = next;
            }
        }

        /// <summary>
        /// 円の割合
        /// </summary>
        private void DrawLabels(Graphics g, PointF center, SizeF radius) {

            // 位置
            List<RectangleF> placed = new List<RectangleF>();

            // 項目ループ
            int total = 0;
            // Uses the same running total and stopping rule as DrawSlices, so only drawn slices
            // get labels; placed collects rectangles of labels drawn by DrawLabel.
            foreach (PieSlice slice in slices) {

                // 割合ゼロは項目なし
                if (slice.Value == 0) {
                    continue;
                }

                total += slice.Value;

                if (100 < total) break;
                // Labels that are empty or made only of line breaks get nothing drawn.
                if (slice.Label.Replace("\r", "").Replace("\n", "").Length == 0) {
                    continue;
                }

                // 描画ルーチン
                if (this.labelsInSlices && DrawLabelInSlice(slice, g)) {
                    // A label that fits inside its slice adds nothing to placed.
                    continue;
                }
                DrawLabel(slice, total, g, center, radius, placed);
            }
        }

        /// <summary>
        /// グラフ描画
        /// </summary>
        private bool DrawLabelInSlice(PieSlice slice, Graphics g) {
            // Centres the text in the slice polygon with 3 pixels of padding; FittedTextRenderer
            // decides whether it fits.
            FittedTextRenderer renderer = new FittedTextRenderer();
            renderer.Format.Alignment = StringAlignment.Center;
            renderer.Format.LineAlignment = StringAlignment.Center;
            renderer.Padding = 3f;
            // A slice without its own font also takes the renderer's colour, so its own LabelColor
            // is not used.
            renderer.TextColor = slice.LabelFont == null ? this.labelColor : slice.LabelColor;
            renderer.TextFont = slice.LabelFont == null ? this.labelFont : slice.LabelFont;

            if (slice.VerticalText) {
                // If no vertical form of the font can be built, the error is swallowed and the
                // normal font is tried.
                try {
                    renderer.TextFont = new Font(renderer.TextFont.FontFamily, renderer.TextFont.Size, renderer.TextFont.Style, renderer.TextFont.Unit, renderer.TextFont.GdiCharSet, true);
                } catch { }
            }

            using (GraphicsPath path = new GraphicsPath()) {
                path.AddLines(slice.OutlinePoints);

                // False sends the label on to DrawLabel beside the pie.
                bool drawn = renderer.DrawFitted(g, path, slice.Label);
                // The format and the vertical font made above are this renderer's own.
                renderer.Format.Dispose();
                // Only a font created here differs from both; the renderer's and the slice's fonts
                // stay in use for later slices and are not disposed.
                if (renderer.TextFont != this.labelFont && renderer.TextFont != slice.LabelFont) {
                    renderer.TextFont.Dispose();
                }
                return drawn;
            }
        }

        /// <summary>
        /// 項目描画
        /// </summary>
        private void DrawLabel(PieSlice slice, int total, Graphics g, PointF center, SizeF radius, List<RectangleF> placed) {

            Font font = slice.LabelFont == null ? this.labelFont : slice.LabelFont;

            // 描画
            Pen pen = new Pen(borderPen.Color);

            // With total 45 and value 15, middle is 45 - 7 = 38 percent (integer halving) and
            // angle is 0.38 × 2π radians, clockwise from the top.
            int middle = total - slice.Value / 2;
            float angle = middle / 100f * 2 * (float)Math.PI;

            RectangleF bounds = RectangleF.Empty;
            // Slices under 10 percent get their label outside with a leader line; larger ones get
            // it at three quarters of the radius, with no overlap check.
            if (slice.Value < 10) {

                // 線
                PointF lineStart = default(PointF);
                // The line starts inside the slice at three quarters of the radius.
                lineStart.X = (float)Math.Sin(angle) * radius.Width * 0.75f + center.X;
                lineStart.Y = -(float)Math.Cos(angle) * radius.Height * 0.75f + center.Y;

                PointF lineEnd = default(PointF);

                // サークル位置探索
                for (float distance = 1.1f; distance < 2f; distance += 0.1f) {
                    // Tries rings from 1.1 radii outward in 0.1 steps while below 2; the line ends
                    // 0.05 radius short of the label's anchor. If every ring overlaps a placed
                    // label, the last ring tried is used anyway.
                    lineEnd.X = (float)Math.Sin(angle) * radius.Width * (distance - 0.05f) + center.X;
                    lineEnd.Y = -(float)Math.Cos(angle) * radius.Height * (distance - 0.05f) + center.Y;

                    bounds = GetLabelBounds(g, slice.Label, font, center, radius, angle, distance);

                    // 競合チェック
                    bool overlaps = false;
                    foreach (RectangleF other in placed) {
                        if (other.IntersectsWith(bounds)) {
                            overlaps = true;
                            break;
                        }
                    }
                    if (!overlaps) {
                        break;
                    }
                }

                // 描画
                if (font.Bold) {
                    // A bold label gets a 2-pixel leader line, otherwise 1 pixel.
                    pen.Width = 2;
                } else {
                    pen.Width = 1;
                }
                g.DrawLine(pen, lineStart, lineEnd);
            } else {
                bounds = GetLabelBounds(g, slice.Label, font, center, radius, angle, 0.75f);
            }
            using (SolidBrush brush = new SolidBrush(slice.LabelFont == null ? this.labelColor : slice.LabelColor)) {
                // Drawn into the measured rectangle, which may have been shifted to stay inside
                // PieBounds.
                g.DrawString(slice.Label, font, brush, bounds);
            }
            pen.Dispose();
            // Every label drawn here, outside or inside, is recorded so later small slices avoid
            // it.
            placed.Add(bounds);
        }

        /// <summary>
        /// デフォルト位置
        /// 4隅基準
        /// </summary>
        private RectangleF GetLabelBounds(Graphics g, string text, Font font, PointF center, SizeF radius, float angle, float distance) {

            // 大きさ
            SizeF size = g.MeasureString(text, font);

            // 位置
            PointF location = default(PointF);

            // The anchor is the point at this angle on an ellipse scaled by distance; 1 would be
            // the outline.
            location.X = (float)Math.Sin(angle) * radius.Width * distance + center.X;
            location.Y = -(float)Math.Cos(angle) * radius.Height * distance + center.Y;

            // 文字列サイズも計算
            if (location.X < center.X) {
                // Three quarters of the text lies away from the centre: left of centre the box
                // starts 0.75 widths left of the anchor, otherwise 0.25. A 40-wide label anchored
                // at x 100 left of centre spans 70 to 110.
                location.X -= size.Width * 0.75f;
            } else {
                location.X -= size.Width * 0.25f;
            }
            if (location.Y < center.Y) {
                location.Y -= size.Height * 0.75f;
            } else {
                location.Y -= size.Height * 0.25f;
            }

            RectangleF bounds = new RectangleF(location, size);

            // 見出しエリア内に収める
            bounds.X = Math.Max(bounds.Left, pieBounds.Left);
            // The right and bottom checks run last, so text larger than PieBounds keeps its right
            // or bottom edge inside and spills past the left or top.
            bounds.Y = Math.Max(bounds.Top, pieBounds.Top);
            if (pieBounds.Right < bounds.Right) {
                bounds.X = pieBounds.Right - size.Width;
            }
            if (pieBounds.Bottom < bounds.Bottom) {
                bounds.Y = pieBounds.Bottom - size.Height;
            }

            return bounds;
        }

        /// <summary>
        /// 円を描画
        /// </summary>
        private ArcPath GetEdge(Graphics g, Pen pen, PointF center, int angle) {
            // 検索
            foreach (AnglePoint direction in directions) {
                // directions is in increasing angle order, so this picks the first outline point
                // at or past the angle; angles from 0 to 360 always find one.
                if (angle <= direction.Angle) {
                    return new ArcPath(CreateEdgeLine(g, pen, center, direction.Location), direction.Angle);
                }
            }

            // Only an angle above 360 gets here, giving an edge with no points.
            return new ArcPath(null, 0);
        }

        /// <summary>
        /// 中心から外周までの線
        /// </summary>
        private PointF[] CreateEdgeLine(Graphics g, Pen pen, PointF center, PointF location) {
            // Four steps from the centre to the outline point. The inner points wobble by up to
            // jitterRange like the outline; the ends stay put, so every edge meets the centre and
            // the outline.
            PointF[] points = new PointF[5];
            // With centre (0, 0) and outline point (100, 0), the points before jitter are at x 0,
            // 25, 50, 75 and 100.
            for (int i = 0; i < points.Length; i++) {
                float rate = i / (float)(points.Length - 1);
                points[i] = new PointF(center.X + (location.X - center.X) * rate, center.Y + (location.Y - center.Y) * rate);
                if (0 < i && i < points.Length - 1) {
                    points[i].X += Jitter(jitterRange, 0);
                    points[i].Y += Jitter(jitterRange, 0);
                }
            }
            return points;
        }

        /// <summary>
        /// 円の座標を計算
        /// </summary>
        private void CreateOutline(Graphics g, Pen pen, PointF center, SizeF radius) {

            // 方向作成
            directions = new List<AnglePoint>();
            // Rebuilt on every Draw, so it always follows the current OuterBounds.
            int nextStep = 0;

            // オフセット作成
            float offset = 0;
            for (int angle = 0; angle < 360; angle += 3) {
                // A new offset is taken at the first 3-degree step at or past each multiple of 10
                // (0, 12, 21, 30, 42, 51, 60 and so on), so runs of three or four neighbouring
                // points share one offset.
                if (nextStep <= angle) {
                    // Adds half of the previous offset to the new random value, so successive
                    // offsets drift instead of jumping independently; each new value is within
                    // plus or minus jitterRange of that half.
                    offset = Jitter(jitterRange, offset / 2);
                    // Each offset is at most JitterRange plus half the previous, so it never
                    // exceeds twice JitterRange.
                    nextStep += 10;
                }

                // Degrees to radians: angle / 360 turns times 2π, so 90 becomes π/2.
                float radian = angle / 360f * 2 * (float)Math.PI;
                float x = (float)Math.Sin(radian) * radius.Width + center.X;
                float y = -(float)Math.Cos(radian) * radius.Height + center.Y;
                // The same offset goes to x and y, so each group of points moves along a diagonal.
                x += offset;
                y += offset;
                PointF point = new PointF(x, y);
                // 120 points at 0, 3, … 357 degrees.
                directions.Add(new AnglePoint(point, angle));
            }

            // 一周点
            directions.Add(new AnglePoint(directions[0].Location, 360));
        }

        /// <summary>
        /// Shared by CreateOutline, GetEdge and DrawSlices; the extra last entry at 360 repeats the
        /// 0-degree point so a slice ending at 100 percent finds an outline point. Null until the
        /// first Draw.
        /// </summary>
        private List<AnglePoint> directions;

        /// <summary>
        /// 誤差を求める
        /// </summary>
        private float Jitter(float range, float offset) {
            // NextDouble is in [0, 1), so the result lies in [offset - range, offset + range);
            // range 2 with offset 1 gives values from -1 up to 3.
            return (float)((this.random.NextDouble() * range) * 2 - range + offset);
        }
    }
}
