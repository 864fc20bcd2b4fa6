/*
 * Draws a string inside a closed outline by trying a series of layouts and drawing the best one
 * line by line. DrawFitted picks a horizontal or vertical fitter from the font, then walks the
 * fitter's candidate areas. It keeps the layout with the fewest lines and the last layout the
 * fitter reports as unbalanced. TextFont must be set before drawing, because the constructor
 * leaves it null.
 */
using System;
using System.Collections.Generic;

namespace App.PieChart
{
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Drawing.Text;

  class FittedTextRenderer
  {
    private StringFormat format;
    private Font textFont;
    private Color textColor;
    private Single padding;
    public StringFormat Format { get { return format; } set { format = value; } }
    public Font TextFont { get { return textFont; } set { textFont = value; } }
    public Color TextColor { get { return textColor; } set { textColor = value; } }
    public Single Padding { get { return padding; } set { padding = value; } }
    public FittedTextRenderer()
    {
      format = new StringFormat();
      textFont = null;
      padding = 1;
    }
    public Boolean DrawFitted(Graphics canvas, GraphicsPath outline, String text)
    {
      TextFitterBase fitter;
      if (textFont.GdiVerticalFont) { fitter = new VerticalFitter(canvas, outline, textFont, padding); } else { fitter = new HorizontalFitter(canvas, outline, textFont, padding); }

      // The first character's size sets the step between candidate areas and drives the one-line
      // test, so text must hold at least one character.
      SizeF charSize = canvas.MeasureString(text[0].ToString(), textFont);
      Boolean fitsOnOneLine = fitter.FitsOnOneLine(charSize);

      List<TextFitterBase.TextLine> chosen = null;
      List<TextFitterBase.TextLine> shortest = null;
      Boolean balanced = false;
      Boolean minimal = false;
      foreach (RectangleF area in fitter.CandidateAreas(charSize))
      {
        // Passing the shortest count caps later layouts: Layout gives up with TooLong once it
        // would need more lines than the best layout so far.
        List<TextFitterBase.TextLine> lines = fitter.Layout(area, text, shortest == null ? Int32.MaxValue : shortest.Count);

        if (fitter.State == TextFitterBase.FitState.Exhausted) { break; }
        if (fitter.State == TextFitterBase.FitState.TooLong) { continue; }

        if (shortest == null || lines.Count < shortest.Count)
        {
          shortest = lines;
          // Minimal marks the lowest count the loop looks for: one line when a single character
          // fits across the outline, else two.
          if (fitsOnOneLine && shortest.Count == 1) { minimal = true; }
          if (!fitsOnOneLine && shortest.Count == 2) { minimal = true; }
        }

        // Unbalanced layouts overwrite chosen, so it ends as the last unbalanced one. The search
        // stops once a minimal layout exists and some balanced layout has been seen.
        if (fitter.IsBalanced(lines)) { balanced = true; } else { chosen = lines; }

        if (minimal)
        {
          if (balanced) { break; }
        }
      }
      // Fails only when no layout fit. When every layout that fit was balanced, the shortest is
      // drawn.
      if (shortest == null) { return false; }
      // Fewer lines win, so a shorter layout replaces the last unbalanced one.
      if (chosen == null || shortest.Count < chosen.Count) { chosen = shortest; }
      foreach (TextFitterBase.TextLine line in chosen)
      {
        this.DrawLine(canvas, line.Text, line.Bounds);
      }
      return true;
    }
    private void DrawLine(Graphics canvas, String text, RectangleF bounds)
    {
      if (textFont.GdiVerticalFont)
      {
        format.FormatFlags = StringFormatFlags.DirectionVertical;
        using (SolidBrush brush = new SolidBrush(textColor)) { canvas.DrawString(text, textFont, brush, bounds, format); }
      }
      else
      {
        // The format is shared, so a vertical flag left by an earlier vertical font is cleared.
        format.FormatFlags &= ~StringFormatFlags.DirectionVertical;
        using (SolidBrush brush = new SolidBrush(textColor)) { canvas.DrawString(text, textFont, brush, bounds, format); }
      }
    }
  }
}
