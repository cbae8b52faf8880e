using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace VelaShell.Behaviors;

/// <summary>Keeps the input method off in a TextBox, so what is typed arrives as plain keys (passwords, tokens, hosts).</summary>
public sealed class EnglishInputLocale
{
    public static readonly AttachedProperty<bool> EnabledProperty =
        AvaloniaProperty.RegisterAttached<EnglishInputLocale, TextBox, bool>("Enabled");

    static EnglishInputLocale()
    {
        EnabledProperty.Changed.AddClassHandler<TextBox>((box, e) =>
            InputMethod.SetIsInputMethodEnabled(box, e.NewValue is not true));
    }

    public static bool GetEnabled(TextBox box) => box.GetValue(EnabledProperty);
    public static void SetEnabled(TextBox box, bool value) => box.SetValue(EnabledProperty, value);
}
