/*
 * Runs the page's lifecycle: on appearing it resets the stack of overlaid elements, shows the
 * header instead of the back/save bar, and starts a loop polling the user's premium flag. On
 * disappearing, if any element is stacked, the top one fades out and is removed, and the next one
 * fades back in. When the stack empties, the app bar returns to header mode. Navigating away
 * clears the stack first, so no fade runs.
 */
using System.Threading.Tasks;
using Prism.Commands;
using velvivan.Models.User;
using velvivan.Resources.Languages;
using velvivan.ViewModels.Home;

namespace velvivan.Views.Home;

public partial class MePage : ContentPage
{
    public MePage(MePageViewModel viewModel)
    {
        ViewModel = viewModel;
        BindingContext = ViewModel;
        InitializeComponent();
    }

    /// <summary>
    /// Stored only as BindingContext, so this reads null if the binding context is set to another
    /// type.
    /// </summary>
    public MePageViewModel ViewModel { get => BindingContext as MePageViewModel; private set => BindingContext = value; }
    private readonly Stack<VisualElement> _elementDisappearStack = new Stack<VisualElement>();

    protected override void OnAppearing()
    {
        // Clearing here means no overlay state survives a return to the page.
        _elementDisappearStack.Clear();
        
        AppBarGoBack.IsVisible = false;
        AppBarSave.IsVisible = false;
        UpdateAppBar(false);
        
        ViewModel.ViewIsDisappearing = false;
        // Not awaited; the loop stops only after ViewIsDisappearing turns true, noticed up to
        // three seconds later.
        CheckUserStatus();
        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        // Detener el bucle cuando la página deja de ser visible
        ViewModel.ViewIsDisappearing = true;

        if(_elementDisappearStack is null || !_elementDisappearStack.Any())
            return;
        
        HandleDisappear();
    }

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        // Clearing before calling OnDisappearing makes it return early, so no fade animation runs
        // during navigation.
        _elementDisappearStack.Clear();
        
        ViewModel.ViewIsDisappearing = true;
        OnDisappearing();
        UpdateAppBar(false);
        base.OnNavigatedFrom(args);
    }

    private void UpdateAppBar(bool viewIsVisible)
    {
        AppBarGoBack.IsVisible = viewIsVisible;
        AppBarSave.IsVisible = viewIsVisible;
        pageHeader.IsVisible = !viewIsVisible;
        
        // True shows the back arrow and hides the header; false shows the cancel icon and the
        // header.
        ViewModel.LogoLeft = velvivan.Resources.Styles.ImageSourceExtension.Get(viewIsVisible ? "left_arrow_v3.png" : "circle_cancel_v3.png");
    }

    private async void HandleDisappear(){
        if(_elementDisappearStack.TryPeek(out var element)){
            
            VisualElement? parent = null;
            // The ancestors are captured before the fade and pop.
            VisualElement? grandparent = null;
            if(element.Parent is not null){
                parent = (VisualElement) element.Parent;
                if(parent.Parent is not null){
                    grandparent = (VisualElement) parent.Parent;
                }
            } 
            await element.FadeTo(0, 200, Easing.CubicInOut);
            _elementDisappearStack.Pop();
            
            if(grandparent != null){
                // The grandparent is hidden only when it has two further ancestors.
                if(grandparent.Parent != null && grandparent.Parent.Parent != null){
                    grandparent.IsVisible = false;
                }
            }
            // With two stacked elements, the top fades to 0 and is popped, then the remaining one
            // fades to 1.
            if(_elementDisappearStack.TryPeek(out var element2)){
                await element2.FadeTo(1, 200, Easing.CubicInOut);
            }
        
            if (_elementDisappearStack.Count == 0)
            {
                UpdateAppBar(false);
            }
        } else {
            UpdateAppBar(false);
        }
    }

    private async void CheckUserStatus()
    {
        while (!ViewModel.ViewIsDisappearing)
        {
            // A null User counts as not premium, and IsPremium is assigned only when the value
            // changes.
            bool newIsPremium = ViewModel.User?.IsPremium ?? false;

            if (newIsPremium != ViewModel.IsPremium)
            {
                ViewModel.IsPremium = newIsPremium;
            }

            await Task.Delay(3000);
        }
    }
}
