// Stand-in for UraniumUI.Material's TextField: an InputField holding an Entry whose Text is bound two-way to the field's Text.
using System.Windows.Input;

namespace UraniumUI.Material.Controls;

public class TextField : InputField
{
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TextField), null, BindingMode.TwoWay);

    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TextField));

    public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(TextField));

    public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(TextField), Keyboard.Default);

    public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(TextField), ReturnType.Default);

    public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create(nameof(ReturnCommand), typeof(ICommand), typeof(TextField));

    public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(TextField), false);

    public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(TextField), int.MaxValue);

    public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(TextField), false);

    public TextField()
    {
        EntryView = new Entry();
        EntryView.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
        EntryView.SetBinding(Entry.TextColorProperty, new Binding(nameof(TextColor), source: this));
        EntryView.SetBinding(Entry.FontFamilyProperty, new Binding(nameof(FontFamily), source: this));
        EntryView.SetBinding(InputView.KeyboardProperty, new Binding(nameof(Keyboard), source: this));
        EntryView.SetBinding(Entry.ReturnTypeProperty, new Binding(nameof(ReturnType), source: this));
        EntryView.SetBinding(Entry.ReturnCommandProperty, new Binding(nameof(ReturnCommand), source: this));
        EntryView.SetBinding(Entry.IsPasswordProperty, new Binding(nameof(IsPassword), source: this));
        EntryView.SetBinding(InputView.MaxLengthProperty, new Binding(nameof(MaxLength), source: this));
        EntryView.SetBinding(InputView.IsReadOnlyProperty, new Binding(nameof(IsReadOnly), source: this));
        EntryView.TextChanged += (_, e) => TextChanged?.Invoke(this, e);
        // The entry sits in the row under the title, which stays visible above it. The library's
        // field instead shows the title inside the empty box and moves it up on focus or text.
        Root.Add(EntryView, 0, 1);
    }

    public event EventHandler<TextChangedEventArgs> TextChanged;

    public Entry EntryView { get; }

    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }

    public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }

    public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }

    public ReturnType ReturnType { get => (ReturnType)GetValue(ReturnTypeProperty); set => SetValue(ReturnTypeProperty, value); }

    public ICommand ReturnCommand { get => (ICommand)GetValue(ReturnCommandProperty); set => SetValue(ReturnCommandProperty, value); }

    public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }

    public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }

    public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }

    /// <summary>True when the text passes every validation in <see cref="InputField.Validations"/>.</summary>
    public bool IsValid => Validations.All(v => v.Validate(Text));
}
