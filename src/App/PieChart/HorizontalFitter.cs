/*
 * Lays out text inside an outline one character at a time. HorizontalFitter fills rows left to
 * right, and VerticalFitter fills columns top to bottom, moving right to left. Each Layout grows
 * the current line while its padded box stays inside the outline; otherwise it closes the line and
 * moves the pen on. A layout ends as Fit, as TooLong when it would exceed maxLines, or as
 * Exhausted when the pen leaves the area, and State reports which.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace App.PieChart
{
  class HorizontalFitter : TextFitterBase
  {
    public HorizontalFitter(Graphics canvas, GraphicsPath outline, Font font, Single padding) : base(canvas, outline, font, padding) { }
    public override Boolean FitsOnOneLine(SizeF size)
    {
      if (size.Width < (MaxX - MinX)) { return true; }
      return false;
    }
    public override Boolean IsBalanced(List<TextLine> lines)
    {
      Single topGap = lines[0].Bounds.Top - MinY;
      Single bottomGap = MaxY - lines[lines.Count - 1].Bounds.Bottom;

      // Balanced once the text sits below centre. For example, with an outline spanning Y 0 to
      // 100, a first top of 20 and a last bottom of 60 give gaps of 20 and 40, so this returns
      // false.
      if (bottomGap < topGap) { return true; }
      return false;
    }
    public override IEnumerable<RectangleF> CandidateAreas(SizeF charSize)
    {
      // Each area starts half a character height lower than the last and keeps the same bottom, so
      // the areas shrink from the top until the offset reaches the outline height.
      for (Single offset = 0; offset < MaxY - MinY; offset += charSize.Height / 2)
      {
        yield return new RectangleF { X = MinX, Y = MinY + offset, Width = MaxX - MinX, Height = MaxY - MinY - offset };
      }
    }
    public override List<TextLine> Layout(RectangleF area, String text, Int32 maxLines)
    {
      // CRLF collapses to a lone CR, which forces a new row.
      List<Char> chars = new List<Char>(text.Replace("\r\n", "\r").ToCharArray());
      PointF position = area.Location;

      List<TextLine> lines = new List<TextLine>();

      // When a character doesn't fit and no line was closed, the pen creeps 2.5 units along to
      // hunt for a spot inside the outline.
      Single advanceX = 2.5f;
      Single advanceY = 2.5f;

      String current = String.Empty;
      RectangleF currentBounds = RectangleF.Empty;
      while (chars.Count != 0)
      {
        // 行数に引っかかったらやめる
        if (maxLines <= lines.Count)
        {
          State = FitState.TooLong;
          return null;
        }

        // 一文字取得
        Char next = chars[0];

        // +1文字したStringを取得
        String candidate = current + next.ToString();

        // 描画サイズ取得
        SizeF size = this.MeasureCached(candidate, TextFont, 0, null);

        // 矩形取得
        RectangleF bounds = new RectangleF(position, size);
        // Padding widens the box on both sides, so a line must clear the outline by that margin to
        // fit.
        bounds.X -= Padding;
        bounds.Width += Padding * 2;

        if (next == '\r')
        {
          chars.RemoveAt(0);
        }
        else if (IsInside(bounds))
        {
          current = candidate;
          currentBounds = bounds;
          chars.RemoveAt(0);
          continue;
        }

        // その矩形が配置可能ではなかったorもう一文字無いorここで改行

        // 文字列が空ではない、つまり行追加できるやつだ。って時に追加する
        if (current.Length != 0)
        {
          lines.Add(new TextLine(current, currentBounds));
          current = String.Empty;
          // After a line closes, the pen jumps by the failed candidate's width, so another line
          // may start farther along the same row. The next row drops by that candidate's height.
          advanceX = bounds.Width;
          advanceY = bounds.Height;
        }
        position.X += advanceX;
        advanceX = 2.5f;
        // The row step is the height taken from the last closed line, or 2.5 if no line has closed
        // since the last row change.
        if (area.Right < position.X || next == '\r')
        {
          position.Y += advanceY;
          position.X = area.Left;
          advanceY = 2.5f;
        }

        // 外に出たら失敗
        if (area.Bottom < position.Y)
        {
          // DrawFitted stops trying further areas on this state.
          this.State = FitState.Exhausted;
          return null;
        }
      }

      // The last line is added without the maxLines check, so a layout can finish with exactly
      // maxLines lines.
      if (current.Length != 0)
      {
        lines.Add(new TextLine(current, currentBounds));
      }

      // Each box is stretched right in steps of 5 until it would leave the outline, then backed
      // off one step. The drawn line gets the widest room the outline allows on that row.
      foreach (TextLine line in lines)
      {
        RectangleF widened = line.Bounds;
        widened.Width += 5;
        while (IsInside(widened)) { widened.Width += 5; }
        widened.Width -= 5;
        line.Bounds = widened;
      }

      this.State = FitState.Fit;
      return lines;
    }
    protected override SizeF MeasureText(String text, Font font, Int32 width, StringFormat format)
    {
      // Horizontal measurement ignores the width and format arguments.
      return Canvas.MeasureString(text, font);
    }
  }
  class VerticalFitter : TextFitterBase
  {
    public VerticalFitter(Graphics canvas, GraphicsPath outline, Font font, Single padding) : base(canvas, outline, font, padding) { }
    public override Boolean FitsOnOneLine(SizeF size)
    {
      if (size.Width < (MaxY - MinY)) { return true; }
      return false;
    }
    public override Boolean IsBalanced(List<TextLine> lines)
    {
      Single rightGap = MaxX - lines[0].Bounds.Right;
      Single leftGap = lines[lines.Count - 1].Bounds.Left - MinX;

      // Mirrors the horizontal test across columns: the layout is balanced once the gap on the
      // right exceeds the gap on the left.
      if (leftGap < rightGap) { return true; }
      return false;
    }
    public override IEnumerable<RectangleF> CandidateAreas(SizeF charSize)
    {
      // Areas shrink from the right edge by half a character width per step.
      for (Single offset = 0; offset < MaxX - MinX; offset += charSize.Width / 2)
      {
        yield return new RectangleF { X = MinX, Y = MinY, Width = MaxX - MinX - offset, Height = MaxY - MinY };
      }
    }
    public override List<TextLine> Layout(RectangleF area, String text, Int32 maxLines)
    {
      List<Char> chars = new List<Char>(text.Replace("\r\n", "\r").ToCharArray());
      PointF position = new PointF(area.Right, area.Top);

      List<TextLine> lines = new List<TextLine>();

      Single advanceX = 2.5f;
      Single advanceY = 2.5f;

      String current = String.Empty;
      RectangleF currentBounds = RectangleF.Empty;
      // Vertical measurement uses this format, which is disposed before each of the three returns.
      StringFormat verticalFormat = new StringFormat();
      verticalFormat.FormatFlags = StringFormatFlags.DirectionVertical;
      while (chars.Count != 0)
      {
        // 行数に引っかかったらやめる
        if (maxLines <= lines.Count)
        {
          State = FitState.TooLong;
          verticalFormat.Dispose();
          return null;
        }

        // 一文字取得
        Char next = chars[0];

        // +1文字したStringを取得
        String candidate = current + next.ToString();

        // 描画サイズ取得
        SizeF size = this.MeasureCached(candidate, TextFont, (Int32)area.Width, verticalFormat);

        // 矩形取得
        RectangleF bounds = new RectangleF(position, size);
        // The column ends at the right edge, so it starts its own width to the left.
        bounds.X -= size.Width;
        bounds.Y -= Padding;
        bounds.Height += Padding * 2;

        if (next == '\r')
        {
          chars.RemoveAt(0);
        }
        else if (IsInside(bounds))
        {
          current = candidate;
          currentBounds = bounds;
          chars.RemoveAt(0);
          continue;
        }

        // その矩形が配置可能ではなかったorもう一文字無いorここで改行

        // 文字列が空ではない、つまり行追加できるやつだ。って時に追加する
        if (current.Length != 0)
        {
          lines.Add(new TextLine(current, currentBounds));
          current = String.Empty;
          advanceX = bounds.Width;
          advanceY = bounds.Height;
        }
        // The pen moves down the column by the closed line's height, or by 2.5 when no line
        // closed. A new column shifts left by the width taken from the last closed line.
        position.Y += advanceY;
        advanceY = 2.5f;
        if (area.Bottom < position.Y || next == '\r')
        {
          position.X -= advanceX;
          position.Y = area.Top;
          advanceX = 2.5f;
        }

        // 外に出たら失敗
        if (position.X < area.Left)
        {
          this.State = FitState.Exhausted;
          verticalFormat.Dispose();
          return null;
        }
      }

      if (current.Length != 0)
      {
        lines.Add(new TextLine(current, currentBounds));
      }

      // Heights grow downward in steps of 5 while the box stays inside, then back off one step.
      foreach (TextLine line in lines)
      {
        RectangleF extended = line.Bounds;
        extended.Height += 5;
        while (IsInside(extended)) { extended.Height += 5; }
        extended.Height -= 5;
        line.Bounds = extended;
      }

      this.State = FitState.Fit;
      verticalFormat.Dispose();
      return lines;
    }
    protected override SizeF MeasureText(String text, Font font, Int32 width, StringFormat format)
    {
      return Canvas.MeasureString(text, font, width, format);
    }
  }
}
