using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace VelaShell.Controls;

/// <summary>Draws the start splash in one of its styles: 0 Classic, 1 Terminal, 2 Constellation, 3 Prompt, 4 Mascot, 5 None.</summary>
public sealed class SplashPreview : Control
{
    public static readonly StyledProperty<int> SplashStyleProperty = AvaloniaProperty.Register<SplashPreview, int>(nameof(SplashStyle));
    public static readonly StyledProperty<string?> ThemeIdProperty = AvaloniaProperty.Register<SplashPreview, string?>(nameof(ThemeId));
    public static readonly StyledProperty<string?> AccentColorProperty = AvaloniaProperty.Register<SplashPreview, string?>(nameof(AccentColor));

    static SplashPreview() => AffectsRender<SplashPreview>(SplashStyleProperty, ThemeIdProperty, AccentColorProperty);

    public SplashPreview() => Height = 200;

    public int SplashStyle { get => GetValue(SplashStyleProperty); set => SetValue(SplashStyleProperty, value); }
    public string? ThemeId { get => GetValue(ThemeIdProperty); set => SetValue(ThemeIdProperty, value); }
    public string? AccentColor { get => GetValue(AccentColorProperty); set => SetValue(AccentColorProperty, value); }

    public override void Render(DrawingContext context)
    {
        if (SplashStyle == 5)
            return;
        var light = ThemeId == "white";
        var accent = new SolidColorBrush(Color.TryParse(AccentColor, out var a) ? a : Color.Parse("#8B7CF6"));
        var text = light ? Brushes.Black : Brushes.White;
        var bounds = new Rect(Bounds.Size);
        context.DrawRectangle(new SolidColorBrush(Color.Parse(light ? "#F4F5F7" : "#16181D")), null, bounds, 8, 8);
        var center = bounds.Center;
        switch (SplashStyle)
        {
            case 1:
                Write(context, "$ velashell --start", new Point(20, 20), 13, accent, true);
                Write(context, "loading sessions ... ok", new Point(20, 42), 13, text, true);
                break;
            case 2:
                var stars = new[] { new Point(0.2, 0.3), new Point(0.35, 0.7), new Point(0.6, 0.25), new Point(0.8, 0.6) };
                var pen = new Pen(accent, 1);
                for (var i = 0; i < stars.Length; i++)
                {
                    var p = new Point(stars[i].X * bounds.Width, stars[i].Y * bounds.Height);
                    context.DrawEllipse(accent, null, p, 3, 3);
                    if (i > 0)
                        context.DrawLine(pen, new Point(stars[i - 1].X * bounds.Width, stars[i - 1].Y * bounds.Height), p);
                }
                break;
            case 3:
                Write(context, "❯", new Point(center.X - 70, center.Y - 14), 22, accent, true);
                break;
            case 4:
                context.DrawEllipse(accent, null, new Point(center.X, center.Y - 40), 24, 24);
                break;
        }
        Write(context, "VelaShell", new Point(center.X - 50, center.Y - 12), 22, SplashStyle == 0 ? accent : text, false);
    }

    private static void Write(DrawingContext context, string value, Point at, double size, IBrush brush, bool mono) =>
        context.DrawText(new FormattedText(value, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
            new Typeface(mono ? "DejaVu Sans Mono" : "DejaVu Sans"), size, brush), at);
}
