/*
 * Shows a card whose Type string chooses its title, subtitle and image. Setting Type runs
 * TypePropertyChanged, which for three known keys fills TitleText and Subtitle with translated
 * texts and sets Image to a fixed file name. Any other value leaves the existing texts and image
 * as they were. Each property setter returns early on an equal value, otherwise calls SetValue and
 * then OnPropertyChanged.
 */
using System.Windows.Input;
using velvivan.Libraries.i18n;

namespace velvivan.Views.Templates.Base;

public partial class NextStepsCardTemplate : TemplatedView
{
    /// <summary>
    /// The change callback on Type is what fills the other three properties, so a card is normally
    /// set up by binding or assigning only Type.
    /// </summary>
    public static readonly BindableProperty TypeProperty =
        BindableProperty.Create(nameof(Type), typeof(string), typeof(NextStepsCardTemplate), defaultBindingMode: BindingMode.TwoWay,propertyChanged:TypePropertyChanged);

    public static readonly BindableProperty TitleTextProperty =
        BindableProperty.Create(nameof(TitleText), typeof(string), typeof(NextStepsCardTemplate), defaultBindingMode: BindingMode.TwoWay);
    
    public static readonly BindableProperty SubtitleProperty =
        BindableProperty.Create(nameof(Subtitle), typeof(string), typeof(NextStepsCardTemplate), defaultBindingMode: BindingMode.TwoWay);
    
    /// <summary>
    /// Because this field is private, other classes cannot set Image through it by property, though
    /// the public Image property can still be read and set.
    /// </summary>
    private static readonly BindableProperty ImageProperty =
        BindableProperty.Create(nameof(Image), typeof(string), typeof(NextStepsCardTemplate), defaultBindingMode: BindingMode.TwoWay);
    
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(NextStepsCardTemplate), defaultBindingMode: BindingMode.TwoWay);
    
    public string Type
    {
        get => (string)GetValue(TypeProperty);
        set
        {
            // Strings compare by value, so assigning the same text again is a no-op and raises no
            // extra change notification.
            if (Type == value)
                return;
            
            SetValue(TypeProperty, value);
            OnPropertyChanged();
        }
    }
    
    public string TitleText
    {
        get => (string)GetValue(TitleTextProperty);
        set
        {
            if (TitleText == value)
                return;
            
            SetValue(TitleTextProperty, value);
            OnPropertyChanged();
        }
    }
    
    public string Subtitle
    {
        get => (string)GetValue(SubtitleProperty);
        set
        {
            if (Subtitle == value)
                return;
            
            SetValue(SubtitleProperty, value);
            OnPropertyChanged();
        }
    }
    
    public string Image
    {
        get => (string)GetValue(ImageProperty);
        set
        {
            if (Image == value)
                return;
            
            SetValue(ImageProperty, value);
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Gets or sets the command.
    /// </summary>
    /// <value>The command.</value>
    public ICommand Command {
        get => (ICommand)GetValue(CommandProperty);
        set {
            // Static Equals handles null and otherwise uses the command's own Equals, which is
            // reference identity unless the command type overrides it.
            if (Equals(Command, value)) {
                return;
            }

            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }
    
    public NextStepsCardTemplate() => InitializeComponent();
    
    private static void TypePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var view = bindable as NextStepsCardTemplate;

        // A null or non-string value returns here, so clearing Type keeps the last card's texts
        // and image.
        if (view == null || !(newValue is string typeProperty)) return;
        
        // Matching is exact and case-sensitive. For example, "GoPro" sets TitleText to the
        // translation of "NextStepsGoProTitle" and Image to "go_pro_dark.png", while "gopro"
        // matches no case and changes nothing.
        switch (typeProperty)
        {
            case "InvitePartner":
                view.TitleText = Translate.Text("NextStepsInviteCoupleTitle");
                view.Subtitle = Translate.Text("NextStepsInviteCoupleText");
                view.Image = "pair_partner_dark.png";
                break;
            case "GoPro":
                view.TitleText = Translate.Text("NextStepsGoProTitle");
                view.Subtitle = Translate.Text("NextStepsGoProText");
                view.Image = "go_pro_dark.png";
                break;
            case "GoStable":
                view.TitleText = Translate.Text("NextStepsGoStableTitle");
                view.Subtitle = Translate.Text("NextStepsGoStableText");
                view.Image = "go_stable_dark.png";
                break;
        }
    }
}
