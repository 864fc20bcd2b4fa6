/*
 * Holds the state and helpers shared by both fitters: the outline's bounding box, a measurement
 * cache and a corner test against the outline. The constructor scans the path points once to find
 * the box, and the subclasses build their candidate areas from it. Each Layout call sets State for
 * the caller to read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace App.PieChart
{
  abstract class TextFitterBase
  {
    /// <summary>
    /// The bounds start at opposite extremes, so the first point sets both ends. With no points the
    /// box stays inverted, and both fitters yield no candidate area.
    /// </summary>
    protected readonly Single MinY = Single.MaxValue;
    protected readonly Single MinX = Single.MaxValue;
    protected readonly Single MaxY = -Single.MaxValue;
    protected readonly Single MaxX = -Single.MaxValue;
    private Dictionary<String, SizeF> sizeCache = new Dictionary<String, SizeF>();
    protected Font TextFont;
    protected Graphics Canvas;
    protected GraphicsPath OutlinePath;
    protected Single Padding;
    public FitState State { get; protected set; }
    public TextFitterBase(Graphics canvas, GraphicsPath outline, Font font, Single padding)
    {
      TextFont = font;
      Canvas = canvas;
      OutlinePath = outline;
      Padding = padding;
      State = FitState.Unset;

      foreach (PointF point in outline.PathPoints)
      {
        if (point.Y < MinY) { MinY = point.Y; }
        if (MaxY < point.Y) { MaxY = point.Y; }
        if (point.X < MinX) { MinX = point.X; }
        if (MaxX < point.X) { MaxX = point.X; }
      }
    }
    public abstract Boolean FitsOnOneLine(SizeF size);
    public abstract Boolean IsBalanced(List<TextLine> lines);
    public abstract IEnumerable<RectangleF> CandidateAreas(SizeF charSize);
    public abstract List<TextLine> Layout(RectangleF area, String text, Int32 maxLines);
    protected Boolean IsInside(RectangleF rect)
    {
      // A rectangle counts as inside when all four corners fall in the path's fill region; its
      // edges between the corners are not tested.
      if (!OutlinePath.IsVisible(rect.X, rect.Y)) { return false; }
      if (!OutlinePath.IsVisible(rect.Right, rect.Y)) { return false; }
      if (!OutlinePath.IsVisible(rect.X, rect.Bottom)) { return false; }
      if (!OutlinePath.IsVisible(rect.Right, rect.Bottom)) { return false; }
      return true;
    }
    protected SizeF MeasureCached(String text, Font font, Int32 width, StringFormat format)
    {
      SizeF size;
      // The cache is keyed by the string alone. The font is fixed per fitter, and each DrawFitted
      // call builds a new fitter.
      if (sizeCache.TryGetValue(text, out size)) { return size; }
      size = this.MeasureText(text, font, width, format);
      sizeCache.Add(text, size);
      return size;
    }
    protected abstract SizeF MeasureText(String text, Font font, Int32 width, StringFormat format);

    public class TextLine
    {
      public readonly String Text;
      /// <summary>
      /// Bounds stays writable so Layout can stretch it after placement.
      /// </summary>
      public RectangleF Bounds;
      public TextLine(String text, RectangleF bounds)
      {
        Text = text;
        Bounds = bounds;
      }
    }
    public enum FitState
    {
      Unset,
      Fit,
      TooLong,
      Exhausted
    }
  }
}
