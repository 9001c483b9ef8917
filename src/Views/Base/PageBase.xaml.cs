/*
 * Defines a base page that exposes a snackbar's message, image and open state as two-way bindable
 * properties that derived pages or XAML bindings can set and read. Each wrapper property reads
 * from the bindable store and, when set, returns early on an equal value before storing it and
 * raising a change notification.
 */
using velvivan.Views.Base.Templates;

namespace velvivan.Views.Base;

public partial class PageBase : ContentPage
{
    /// <summary>
    /// TwoWay mode lets changes made on the page flow back to a bound source; the default value is
    /// null.
    /// </summary>
    public static readonly BindableProperty MessageSnackBarProperty =
      BindableProperty.Create(nameof(MessageSnackBar), typeof(string), typeof(PageBase), default(string), BindingMode.TwoWay);

    public string MessageSnackBar
    {
        get { return (string)GetValue(MessageSnackBarProperty); }
        set
        {
            // The ordinal comparison is case-sensitive, so "Ok" replacing "OK" still counts as a
            // change.
            if (string.Equals(MessageSnackBar, value, StringComparison.Ordinal))
                return;

            SetValue(MessageSnackBarProperty, value);
            OnPropertyChanged(nameof(MessageSnackBar));
        }
    }

    public static readonly BindableProperty ImageSnackbarProperty =
      BindableProperty.Create(nameof(ImageSnackbar), typeof(string), typeof(PageBase), default(string), BindingMode.TwoWay);

    public string ImageSnackbar
    {
        get { return (string)GetValue(ImageSnackbarProperty); }
        set
        {
            if (string.Equals(ImageSnackbar, value, StringComparison.Ordinal))
                return;

            SetValue(ImageSnackbarProperty, value);
            OnPropertyChanged(nameof(ImageSnackbar));
        }
    }

    /// <summary>
    /// Defaults to false, so the snackbar starts closed until something sets it true.
    /// </summary>
    public static readonly BindableProperty IsOpenSnackBarProperty =
      BindableProperty.Create(nameof(IsOpenSnackBar), typeof(bool), typeof(PageBase), false, BindingMode.TwoWay);

    public bool IsOpenSnackBar
    {
        get { return (bool)GetValue(IsOpenSnackBarProperty); }
        set
        {
            if (IsOpenSnackBar == value)
                return;

            SetValue(IsOpenSnackBarProperty, value);
            OnPropertyChanged(nameof(IsOpenSnackBar));
        }
    }
    public PageBase()
    {
        // Builds the page's visual tree from its XAML markup.
        InitializeComponent();
    }

}
