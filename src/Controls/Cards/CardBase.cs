/*
 * Abstract card view that builds a header, an image, a title label, a subtitle label and a button
 * with fixed margins, themes, alignment and named styles, but never sets Content itself. Disposal
 * is passed on to whatever Content a derived class assigns.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using velvivan.Libraries.Session;
using velvivan.Utils;
using velvivan.Views.Templates.Buttons;

namespace velvivan.Controls.Cards;

public abstract class CardBase : ContentView, IDisposable
{
    protected readonly CardHeaderTemplate header;
    
    protected readonly Image image;
    protected readonly Label title;
    protected readonly Label subtitle;

    protected readonly DefaultTemplate button;

    public void Dispose()
    {
        // Returns early without logging when Content is null or not disposable, so the log line
        // appears only after something was actually disposed.
        if(Content is not IDisposable disposableContent)
            return;
        
        disposableContent.Dispose();
        LocalEnv.Instance.Log.Info($"Disposing {GetType().Name}");
    }
    
    /// <summary>
    /// Static twenty-day span shared by every derived card type.
    /// </summary>
    protected static readonly TimeSpan DurationCache = TimeSpan.FromDays(20);

    protected CardBase()
    {
        // The header has no bottom margin, so the element placed below it sits flush against it.
        header = new CardHeaderTemplate
        {
            Margin = new Thickness(24, 24, 24, 0),
                
            Theme = CardHeaderTemplate.ThemeMode.Light,
            VerticalOptions = LayoutOptions.Start
        };

        image = new Image
        {
            Aspect = Aspect.AspectFit,
            VerticalOptions = LayoutOptions.Fill
        };

        // Both label styles are looked up by resource key each time a card is constructed.
        title = new Label
        {
            Style = ResourcesUtils.GetStyleByKey("DisplayMSemiboldCondensed"),
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
        };
        
        subtitle = new Label
        {
            Style = ResourcesUtils.GetStyleByKey("DisplaySLightCondensed"),
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
        };

        button = new DefaultTemplate
        {
            HorizontalOptions = LayoutOptions.Center,
            Theme = DefaultTemplate.ThemeMode.Dark,
            VerticalOptions = LayoutOptions.End
        };
    }
}
