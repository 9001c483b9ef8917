/*
 * A templated view that shows a title, description and button text for one of five
 * relationship-test states, along with a bindable button command. The texts are not bound from
 * outside. Changes to Type or User fire static callbacks that call SetTextsInControl, which picks
 * localized strings through Translate.Text and inserts the partner's name where needed. A Type
 * change produces texts only once User is set. IsUsPage has no callback and is read only during
 * that recomputation, so it must be set before Type or User to take effect.
 */
namespace velvivan.Views.Journeys.Templates;

using velvivan.Libraries.i18n;
using velvivan.Models.User;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BalanceRelationshipTemplate : TemplatedView
{
    /// <summary>
    /// Possible view types.
    /// </summary>
    public enum TypeEnum
    {
        /// <summary>
        /// MakeTest is the default, and a default value fires no change callback, so Title,
        /// Description and ButtonText stay null until Type or User is assigned.
        /// </summary>
        MakeTest,
        LinkCouple,
        /// <summary>
        /// NotifyCouple and PendingTest are the only states whose texts include the partner's name.
        /// </summary>
        NotifyCouple,
        PendingTest,
        SeeResults,
    }

    /// <summary>
    /// The type of the current view.
    /// </summary>
    public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(TypeEnum), typeof(BalanceRelationshipTemplate), TypeEnum.MakeTest, defaultBindingMode: BindingMode.TwoWay, propertyChanged: TypePropertyChanged);
    /// <summary>
    /// The setter skips SetValue when the value is unchanged, so the change callback and both
    /// notifications run only on a real change; OnPropertyChanged raises one under this property's
    /// name besides the one SetValue raises.
    /// </summary>
    public TypeEnum Type
    {
        get => (TypeEnum)GetValue(TypeProperty);

        set
        {
            if (Type == value)
                return;

            this.SetValue(TypeProperty, value);
            this.OnPropertyChanged();
        }
    }

    /// <summary>
    /// A value indicating whether the current view is shown on the Us page.
    /// </summary>
    public static readonly BindableProperty IsUsPageProperty = BindableProperty.Create(nameof(IsUsPage), typeof(bool), typeof(BalanceRelationshipTemplate), false, defaultBindingMode: BindingMode.TwoWay);
    /// <summary>
    /// Changing this alone does not refresh the texts; it only alters the LinkCouple, NotifyCouple
    /// and PendingTest branches the next time Type or User changes.
    /// </summary>
    public bool IsUsPage
    {
        get => (bool)GetValue(IsUsPageProperty);

        set
        {
            if (IsUsPage == value)
                return;

            this.SetValue(IsUsPageProperty, value);
            this.OnPropertyChanged();
        }
    }

    /// <summary>
    /// The user.
    /// </summary>
    public static readonly BindableProperty UserProperty = BindableProperty.Create(nameof(User), typeof(UserModel), typeof(BalanceRelationshipTemplate), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: UserPropertyChanged);
    /// <summary>
    /// Assigning a User that Equals treats as different reruns text selection with the current
    /// Type, so an edited CoupleName on the same instance is not picked up by itself.
    /// </summary>
    public UserModel User
    {
        get => (UserModel)GetValue(UserProperty);

        set
        {
            if (Equals(User, value))
                return;

            this.SetValue(UserProperty, value);
            this.OnPropertyChanged();
        }
    }

    /// <summary>
    /// The title.
    /// </summary>
    private static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(BalanceRelationshipTemplate), null, defaultBindingMode: BindingMode.TwoWay);
    /// <summary>
    /// Title, Description and ButtonText are outputs written by SetTextsInControl; values set from
    /// outside are overwritten on the next Type or User change.
    /// </summary>
    public string Title
    {
        get => (string)GetValue(TitleProperty);

        set
        {
            if (string.Equals(Title, value, StringComparison.Ordinal))
                return;

            this.SetValue(TitleProperty, value);
            this.OnPropertyChanged();
        }
    }

    /// <summary>
    /// The description.
    /// </summary>
    private static readonly BindableProperty DescriptionProperty = BindableProperty.Create(nameof(Description), typeof(string), typeof(BalanceRelationshipTemplate), null, defaultBindingMode: BindingMode.TwoWay);
    public string Description
    {
        get => (string)GetValue(DescriptionProperty);

        set
        {
            if (string.Equals(Description, value, StringComparison.Ordinal))
                return;

            this.SetValue(DescriptionProperty, value);
            this.OnPropertyChanged();
        }
    }

    /// <summary>
    /// The button text.
    /// </summary>
    private static readonly BindableProperty ButtonTextProperty = BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(BalanceRelationshipTemplate), null, defaultBindingMode: BindingMode.TwoWay);
    public string ButtonText
    {
        get => (string)GetValue(ButtonTextProperty);

        set
        {
            if (string.Equals(ButtonText, value, StringComparison.Ordinal))
                return;

            this.SetValue(ButtonTextProperty, value);
            this.OnPropertyChanged();
        }
    }

    /// <summary>
    /// The button command.
    /// </summary>
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(BalanceRelationshipTemplate), null, defaultBindingMode: BindingMode.TwoWay);
    /// <summary>
    /// The template only stores this command for the XAML button; nothing in this class executes
    /// it.
    /// </summary>
    public System.Windows.Input.ICommand Command
    {
        get => (System.Windows.Input.ICommand)GetValue(CommandProperty);

        set
        {
            if (Equals(Command, value))
                return;

            this.SetValue(CommandProperty, value);
            this.OnPropertyChanged();
        }
    }


    public BalanceRelationshipTemplate()
        => this.InitializeComponent();


    /// <summary>
    /// To call when the type changes.
    /// </summary>
    private static void TypePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // With no User, the texts are left as they are; once User arrives, UserPropertyChanged
        // applies whatever Type is current.
        if (bindable is not BalanceRelationshipTemplate templatedView ||
            newValue is not TypeEnum type || templatedView.User is null)
            return;

        SetTextsInControl(templatedView, type, templatedView.User.CoupleName);
    }

    /// <summary>
    /// To call when the user changes.
    /// </summary>
    private static void UserPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null newValue fails the pattern, so clearing User keeps the last texts on screen.
        if (bindable is not BalanceRelationshipTemplate templatedView ||
            newValue is not UserModel user)
            return;

        SetTextsInControl(templatedView, templatedView.Type, user.CoupleName);
    }

    /// <summary>
    /// Allows to set the texts in the control.
    /// </summary>
    /// <param name="control">the control</param>
    /// <param name="type">the type</param>
    private static void SetTextsInControl(BalanceRelationshipTemplate control, TypeEnum type, string? coupleName)
    {
        // Only null is replaced by the translated placeholder; an empty name is passed on
        // unchanged into the formatted strings.
        coupleName ??= Translate.Text("YourPartner");

        // There is no default branch, so an undefined enum value leaves the previous texts in
        // place.
        switch (type)
        {
            case TypeEnum.MakeTest:
                control.Title = Translate.Text("RelationshipTitleMakeTest");
                control.Description = Translate.Text("RelationshipDescriptionMakeTest");
                control.ButtonText = Translate.Text("DoTest");
                break;

            case TypeEnum.LinkCouple:
                // On the Us page, LinkCouple, NotifyCouple and PendingTest share one title key and
                // differ only in their description.
                if (control.IsUsPage)
                {
                    control.Title = Translate.Text("UsPageInitialTestTitle");
                    control.Description = Translate.Text("UsPageInitialTestLinkCoupleText");
                }
                else
                {
                    control.Title = Translate.Text("RelationshipTitleLinkCouple");
                    control.Description = Translate.Text("RelationshipDescriptionLinkCouple");
                }
                control.ButtonText = Translate.Text("LinkPartner");
                break;

            case TypeEnum.NotifyCouple:
                if (control.IsUsPage)
                {
                    control.Title = Translate.Text("UsPageInitialTestTitle");
                    // string.Format puts coupleName into the {0} slot of the translated text, so a
                    // null CoupleName shows the YourPartner text there; a translation with a
                    // malformed placeholder throws FormatException.
                    control.Description = string.Format(Translate.Text("UsPageInitialTestNotifyCoupleText"), coupleName);
                }
                else
                {
                    control.Title = string.Format(Translate.Text("RelationshipTitleNotifyCouple"), coupleName);
                    control.Description = Translate.Text("RelationshipDescriptionNotifyCouple");
                }
                // The button names the partner in both page modes, unlike the title and
                // description, which swap between branches.
                control.ButtonText = string.Format(Translate.Text("NotifyTo"), coupleName);
                break;

            case TypeEnum.PendingTest:
                if (control.IsUsPage)
                {
                    control.Title = Translate.Text("UsPageInitialTestTitle");
                    // Both branches format the same description key, so only the title depends on
                    // IsUsPage here.
                    control.Description = string.Format(Translate.Text("RelationshipDescriptionPendingTest"), coupleName);
                }
                else
                {
                    control.Title = Translate.Text("RelationshipTitlePendingTest");
                    control.Description = string.Format(Translate.Text("RelationshipDescriptionPendingTest"), coupleName);
                }
                control.ButtonText = Translate.Text("DoTest");
                break;

            case TypeEnum.SeeResults:
                // SeeResults, like MakeTest, ignores both IsUsPage and coupleName, so its texts
                // change only with the language.
                control.Title = Translate.Text("BalanceOfTheRelationship");
                control.Description = Translate.Text("RelationshipDescriptionSeeResult");
                control.ButtonText = Translate.Text("ShowResults");
                break;
        }
    }
}
