// Stand-in for Xe.AcrylicView's AcrylicView: a Border holding content under a tinted acrylic effect (effect style, tint colour and opacity).
namespace Xe.AcrylicView;

public class AcrylicView : Border
{
    public static readonly BindableProperty EffectStyleProperty = BindableProperty.Create(nameof(EffectStyle), typeof(int), typeof(AcrylicView), 0);

    public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(AcrylicView));

    public static readonly BindableProperty TintOpacityProperty = BindableProperty.Create(nameof(TintOpacity), typeof(double), typeof(AcrylicView), 1d);

    public int EffectStyle { get => (int)GetValue(EffectStyleProperty); set => SetValue(EffectStyleProperty, value); }

    public Color TintColor { get => (Color)GetValue(TintColorProperty); set => SetValue(TintColorProperty, value); }

    public double TintOpacity { get => (double)GetValue(TintOpacityProperty); set => SetValue(TintOpacityProperty, value); }
}
