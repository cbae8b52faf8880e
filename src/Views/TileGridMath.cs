/*
 * Works out how many fixed-size tiles fit in a row, which tile indices fall in a vertical range or
 * a rectangle, and where keyboard navigation moves the focus. Tiles are laid out row by row, so
 * index = row * columns + column. The methods are pure and share no state, and each one gets its
 * row count from Rows so that a partial last row still counts.
 */
using Avalonia.Input;

namespace VelaShell.Views;

/// <summary>
/// Grid layout, hit-range and keyboard navigation arithmetic for fixed-size tiles.
/// </summary>
internal static class TileGridMath
{
    public static int Columns(double width, double tileWidth)
    {
        if (tileWidth <= 0 || !double.IsFinite(width)) { return 1; }

        // The 0.001 tolerance stops rounding error from losing a column. For example, width
        // 299.9995 with tile width 100 still gives 3 columns.
        return Math.Max(1, (int)Math.Floor((width + 0.001) / tileWidth));
    }

    public static int Rows(int count, int columns)
        => count <= 0 || columns <= 0 ? 0 : (count - 1) / columns + 1;

    public static (int First, int Last) IndexRange(
        double top, double bottom, double tileHeight, int columns, int count)
    {
        var rows = Rows(count, columns);
        if (rows == 0 || tileHeight <= 0 || bottom <= top || bottom <= 0 || top >= rows * tileHeight)
        {
            return (-1, -1);
        }

        var firstRow = Math.Clamp((int)Math.Floor(Math.Max(top, 0) / tileHeight), 0, rows - 1);
        // Ceiling minus one keeps a bottom edge that lands exactly on a row boundary from
        // including the next row. For example, bottom 200 with tile height 100 gives row 1, not
        // row 2.
        var lastRow = Math.Clamp((int)Math.Ceiling(bottom / tileHeight) - 1, firstRow, rows - 1);

        // The range covers whole rows, capped at count - 1 for a partial last row. For example,
        // rows 1 to 2 with 3 columns and 7 tiles give (3, 6).
        return (firstRow * columns, Math.Min(count - 1, (lastRow + 1) * columns - 1));
    }

    public static IReadOnlyList<int> IndicesInRect(
        double x1, double y1, double x2, double y2,
        double tileWidth, double tileHeight, int columns, int count)
    {
        var rows = Rows(count, columns);
        if (rows == 0 || tileWidth <= 0 || tileHeight <= 0) { return Array.Empty<int>(); }

        var (left, right) = x1 <= x2 ? (x1, x2) : (x2, x1);
        var (top, bottom) = y1 <= y2 ? (y1, y2) : (y2, y1);

        if (right <= 0 || bottom <= 0 || left >= columns * tileWidth || top >= rows * tileHeight)
        {
            return Array.Empty<int>();
        }

        var firstColumn = Math.Clamp((int)Math.Floor(Math.Max(left, 0) / tileWidth), 0, columns - 1);
        var lastColumn = Math.Clamp((int)Math.Ceiling(right / tileWidth) - 1, firstColumn, columns - 1);
        var firstRow = Math.Clamp((int)Math.Floor(Math.Max(top, 0) / tileHeight), 0, rows - 1);
        var lastRow = Math.Clamp((int)Math.Ceiling(bottom / tileHeight) - 1, firstRow, rows - 1);
        var indices = new List<int>();

        for (var row = firstRow; row <= lastRow; row++)
        {
            for (var column = firstColumn; column <= lastColumn; column++)
            {
                var index = row * columns + column;
                // Only the last row can be partial, so once one index passes count, the rest of
                // that row would too.
                if (index >= count) { break; }
                indices.Add(index);
            }
        }

        return indices;
    }

    public static int Navigate(
        int from, NavigationDirection direction, int columns, int count, int pageRows, bool wrap)
    {
        if (count <= 0 || columns <= 0) { return -1; }

        // An out-of-range start is clamped, so navigation begins from the nearest valid tile.
        from = Math.Clamp(from, 0, count - 1);
        pageRows = Math.Max(1, pageRows);

        return direction switch
        {
            NavigationDirection.First => 0,
            NavigationDirection.Last => count - 1,
            NavigationDirection.Previous or NavigationDirection.Left => Step(from, -1, count, wrap),
            NavigationDirection.Next or NavigationDirection.Right =>
                Step(from, 1, count, wrap),
            NavigationDirection.Up => RowsUp(from, 1, columns),
            NavigationDirection.Down => RowsDown(from, 1, columns, count),
            NavigationDirection.PageUp => RowsUp(from, pageRows, columns),
            NavigationDirection.PageDown => RowsDown(from, pageRows, columns, count),
            _ => -1,
        };
    }

    private static int Step(int from, int delta, int count, bool wrap)
    {
        var candidate = from + delta;
        if (candidate >= 0 && candidate < count) { return candidate; }
        if (!wrap) { return from; }

        // With wrapping, -1 becomes count - 1 and count becomes 0.
        return (candidate + count) % count;
    }

    private static int RowsUp(int from, int rows, int columns)
        => from - columns * Math.Min(rows, from / columns);

    private static int RowsDown(int from, int rows, int columns, int count)
    {
        var moved = Math.Min(rows, (count - 1 - from) / columns);
        if (moved > 0) { return from + columns * moved; }

        // If no full row remains below, this goes to the last tile when that tile is on a later
        // row, and otherwise stays put. For example, from 2 with 3 columns and 5 tiles gives 4.
        return from / columns >= (count - 1) / columns ? from : count - 1;
    }
}
