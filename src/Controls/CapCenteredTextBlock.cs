using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace VelaShell.Controls;

/// <summary>A TextBlock centred on the height of its capital letters rather than on its line box, for tight bars.</summary>
public class CapCenteredTextBlock : TextBlock
{
    private const double CapHeightRatio = 0.7;

    protected override Type StyleKeyOverride => typeof(TextBlock);

    public CapCenteredTextBlock()
    {
        VerticalAlignment = VerticalAlignment.Center;
    }

    protected override void RenderTextLayout(DrawingContext context, Point origin)
    {
        var layout = TextLayout;
        var shift = layout.Height / 2 - (layout.Baseline - CapHeightRatio * FontSize / 2);
        base.RenderTextLayout(context, origin + new Point(0, Math.Round(shift)));
    }
}
