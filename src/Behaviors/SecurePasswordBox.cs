using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;

namespace VelaShell.Behaviors;

/// <summary>Turns a TextBox into a masked password box whose text is bound through <c>Password</c>.</summary>
public sealed class SecurePasswordBox
{
    private const char Mask = '•';

    public static readonly AttachedProperty<bool> EnabledProperty =
        AvaloniaProperty.RegisterAttached<SecurePasswordBox, TextBox, bool>("Enabled");

    public static readonly AttachedProperty<string?> PasswordProperty =
        AvaloniaProperty.RegisterAttached<SecurePasswordBox, TextBox, string?>("Password", defaultBindingMode: BindingMode.TwoWay);

    public static readonly AttachedProperty<bool> RevealProperty =
        AvaloniaProperty.RegisterAttached<SecurePasswordBox, TextBox, bool>("Reveal");

    static SecurePasswordBox()
    {
        EnabledProperty.Changed.AddClassHandler<TextBox>((box, e) =>
        {
            if (e.NewValue is not true)
                return;
            box.PasswordChar = GetReveal(box) ? '\0' : Mask;
            box.TextChanged += (_, _) =>
            {
                if (GetPassword(box) != box.Text)
                    SetPassword(box, box.Text);
            };
        });
        PasswordProperty.Changed.AddClassHandler<TextBox>((box, e) =>
        {
            var value = e.NewValue as string;
            if (box.Text != value)
                box.Text = value;
        });
        RevealProperty.Changed.AddClassHandler<TextBox>((box, e) =>
        {
            if (GetEnabled(box))
                box.PasswordChar = e.NewValue is true ? '\0' : Mask;
        });
    }

    public static bool GetEnabled(TextBox box) => box.GetValue(EnabledProperty);
    public static void SetEnabled(TextBox box, bool value) => box.SetValue(EnabledProperty, value);
    public static string? GetPassword(TextBox box) => box.GetValue(PasswordProperty);
    public static void SetPassword(TextBox box, string? value) => box.SetValue(PasswordProperty, value);
    public static bool GetReveal(TextBox box) => box.GetValue(RevealProperty);
    public static void SetReveal(TextBox box, bool value) => box.SetValue(RevealProperty, value);
}
