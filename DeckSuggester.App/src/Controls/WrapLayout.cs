/*
 * Measuring and layout share one pass, Arrange. OnMeasure runs it without placing anything to
 * learn the size needed, and LayoutChildren runs it again with a callback that places each child
 * offset by the layout's origin. Rows fill left to right, and each row is as tall as its tallest
 * child.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace DeckSuggester.App.Controls
{
    /// <summary>
    /// Lays its children out left to right and wraps them to a new row when a row is full.
    /// </summary>
    public class WrapLayout : Layout<View>
    {
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var size = Arrange(widthConstraint, null);
            return new SizeRequest(size);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            Arrange(width, (child, bounds) => LayoutChildIntoBoundingRegion(child, new Rectangle(x + bounds.X, y + bounds.Y, bounds.Width, bounds.Height)));
        }

        private Size Arrange(double width, Action<View, Rectangle> place)
        {
            double rowX = 0, rowY = 0, rowHeight = 0, usedWidth = 0;
            foreach (var child in Children.Where(c => c.IsVisible))
            {
                var size = child.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
                // The rowX > 0 test puts a child that is wider than the row alone on its own row
                // instead of wrapping it forever; width 100 with children of 60, 50 and 120 gives
                // rows [60], [50], [120].
                if (rowX > 0 && rowX + size.Width > width)
                {
                    rowY += rowHeight;
                    rowX = rowHeight = 0;
                }

                place?.Invoke(child, new Rectangle(rowX, rowY, size.Width, size.Height));
                rowX += size.Width;
                rowHeight = Math.Max(rowHeight, size.Height);
                usedWidth = Math.Max(usedWidth, rowX);
            }

            // The width is the widest row and the height is the sum of the row heights; with no
            // visible children the size is 0 by 0.
            return new Size(usedWidth, rowY + rowHeight);
        }
    }
}
