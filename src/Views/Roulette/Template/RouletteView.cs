/*
 * Spins an SVG image while its bindable Spin flag is true and vibrates the device in step with the
 * spin. Setting Spin to true chains three rotation stages, each started from the previous stage's
 * finished callback, with the last stage repeating. Setting it to false aborts the running stage.
 * Every vibration loop reads one static flag, so it is shared by every instance of the view.
 */
using velvivan.Libraries.Session;

namespace velvivan.Views.Roulette.Template;

public class RouletteView: FFImageLoading.Svg.Maui.SvgCachedImage
{
    public bool Spin
    {
        get { return (bool)GetValue(SpinProperty); }
        set
        {
            if (Spin == value)
                return;
            SetValue(SpinProperty, value);
            OnPropertyChanged(RouletteView.SpinProperty.PropertyName);
        }
    }

    /// <summary>
    /// Static, so clearing it from any instance ends every running vibration loop.
    /// </summary>
    private static bool _isVibrating = false;

    public static readonly BindableProperty SpinProperty =
        BindableProperty.Create(nameof(Spin), typeof(bool), typeof(RouletteView), false,
            defaultBindingMode: BindingMode.OneWay, propertyChanged: SpinChanged);

    private static void SpinChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (RouletteView)bindable;
        if (control.Spin)
        {
            _isVibrating = true;
            // The first stage turns three full turns (1080°) in 3000 ms, easing in.
            Animation animation = new Animation(v => control.Rotation = v, 0, 1080.0);
            uint rotationTime = 3000;
            // Pulses every 3000 / 8 = 375 ms. Each call starts its own loop, which runs until the
            // flag is cleared.
            StartVibrationEffect((int)rotationTime / 8);
            animation.Commit(control, "rotate", 16, rotationTime, Easing.SpringIn,
                (s, e) =>
                {
                    // A cancelled stage does not start the next one.
                    if (e)
                        return;
                    Animation snd = new Animation(v => control.Rotation = v, 1080.0, 1800.0);
                    rotationTime = 3500;
                    StartVibrationEffect((int)rotationTime / 8);
                    snd.Commit(control, "rotate", 16, rotationTime, Easing.Linear, (ss, se) =>
                    {
                        if (se)
                            return;
                        Animation rem = new Animation(v => control.Rotation = v, 1800.0, 2160.0);
                        rotationTime = 4500;
                        StartVibrationEffect((int)rotationTime / 8);
                        // The repeat callback returns true, so this 360° stage loops. It starts
                        // and ends at multiples of 360°, so each loop continues without a visible
                        // jump.
                        rem.Commit(control, "rotate", 16, rotationTime, Easing.Linear, null, () => true);
                    }, () => false);
                }, () =>
                {
                    return false;
                });
        }
        else
        {
            _isVibrating = false;
            // Every stage uses the handle name "rotate", so this aborts whichever stage is
            // running.
            control.AbortAnimation("rotate");
        }
    }

    private static async void StartVibrationEffect(int interval = 1000)
    {
        try
        {
            while (_isVibrating)
            {
                // Each pulse vibrates for 40 ms.
                Microsoft.Maui.Devices.Vibration.Vibrate(40);
                await Task.Delay(interval);
            }
        }
        catch (FeatureNotSupportedException ex)
        {
            LocalEnv.Instance.Log.Error("FeatureNotSupportedException in StartVibrationEffect: " + ex.Message);
        }
        catch (Exception ex)
        {
            LocalEnv.Instance.Log.Error("Exception in StartVibrationEffect: " + ex.Message);
        }
    }
}
