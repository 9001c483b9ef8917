/*
 * Shows one image source through two inner image views, an ordinary one and an SVG one, and makes
 * only one of them visible. Whether a source is SVG is chosen by its file-name ending. Each
 * bindable property has a change callback that copies the new value onto both inner views, or onto
 * the control or its circle shape. Setting `ImageBackgroundColor` or a non-null `Source` applies
 * the background colour. `Dispose` detaches the content.
 */
namespace velvivan.Views.Templates.Base;

public partial class SvgPngImageTemplate : ContentView, IDisposable
{
	/// <summary>
	/// MAUI calls property-changed callbacks only when a value actually changes, so the defaults
	/// here are never pushed to the inner views. For example, `AspectFit` reaches them only once
	/// `Aspect` is set to a different value and back.
	/// </summary>
	public static readonly BindableProperty SourceProperty = BindableProperty.Create(
		nameof(Source),
		typeof(string),
		typeof(SvgPngImageTemplate),
		defaultValue: null,
		propertyChanged: OnSourceChanged);

	public static readonly BindableProperty ErrorPlaceholderProperty = BindableProperty.Create(
		nameof(ErrorPlaceholder),
		typeof(string),
		typeof(SvgPngImageTemplate),
		defaultValue: null,
		propertyChanged: OnErrorPlaceholderChanged);

	public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(
		nameof(LoadingPlaceholder),
		typeof(string),
		typeof(SvgPngImageTemplate),
		defaultValue: null,
		propertyChanged: OnLoadingPlaceholderChanged);

	public static readonly BindableProperty AspectProperty = BindableProperty.Create(
		nameof(Aspect),
		typeof(Aspect),
		typeof(SvgPngImageTemplate),
		defaultValue: Aspect.AspectFit,
		propertyChanged: OnAspectChanged);

	/// <summary>
	/// The default is null, so until this is set the inner views keep whatever transformation lists
	/// they already have.
	/// </summary>
	public static readonly BindableProperty TransformationsProperty = BindableProperty.Create(
		nameof(Transformations),
		typeof(List<FFImageLoading.Work.ITransformation>),
		typeof(SvgPngImageTemplate),
		defaultValue: null,
		propertyChanged: OnTransformationsChanged);

	/// <summary>
	/// This default reaches the control's `BackgroundColor` only through `OnSourceChanged`, because
	/// the change callback does not run for a default value.
	/// </summary>
	public static readonly BindableProperty ImageBackgroundColorProperty = BindableProperty.Create(
		nameof(ImageBackgroundColor),
		typeof(Color),
		typeof(SvgPngImageTemplate),
		defaultValue: Color.Parse("#F6F3F0"),
		propertyChanged: OnImageBackgroundColorChanged);

	public static readonly BindableProperty CircleBackgroundColorProperty = BindableProperty.Create(
		nameof(CircleBackgroundColor),
		typeof(Color),
		typeof(SvgPngImageTemplate),
		defaultValue: Colors.Transparent,
		propertyChanged: CircleBackgroundColorChanged);

	/// <summary>
	/// Only a change to true has an effect. Setting it back to false leaves any added circle
	/// transformations in place.
	/// </summary>
	public static readonly BindableProperty IsCircleTransformationProperty = BindableProperty.Create(
	nameof(IsCircleTransformation),
	typeof(bool),
	typeof(SvgPngImageTemplate),
	defaultValue: false,
	propertyChanged: IsCircleTransformationChanged);

	/// <summary>
	/// A single int is used as a uniform margin for both inner images.
	/// </summary>
	public static readonly BindableProperty MarginImageProperty = BindableProperty.Create(
		nameof(MarginImage),
		typeof(int),
		typeof(SvgPngImageTemplate),
		defaultValue: 0,
		propertyChanged: MarginImageChanged);

	/// <summary>
	/// This wrapper and the others below skip equal values before calling `SetValue`. XAML bindings
	/// call `SetValue` directly, so that check applies only when the property is set from code.
	/// </summary>
	public string Source
	{
		get => (string)GetValue(SourceProperty);
		set
		{
			if (string.Equals(Source, value, StringComparison.Ordinal))
				return;

			SetValue(SourceProperty, value);
			OnPropertyChanged();
		}
	}

	public string ErrorPlaceholder
	{
		get => (string)GetValue(ErrorPlaceholderProperty);
		set
		{
			if (string.Equals(ErrorPlaceholder, value, StringComparison.Ordinal))
				return;

			SetValue(ErrorPlaceholderProperty, value);
			OnPropertyChanged();
		}
	}

	public string LoadingPlaceholder
	{
		get => (string)GetValue(LoadingPlaceholderProperty);
		set
		{
			if (string.Equals(LoadingPlaceholder, value, StringComparison.Ordinal))
				return;

			SetValue(LoadingPlaceholderProperty, value);
			OnPropertyChanged();
		}
	}

	public Aspect Aspect
	{
		get => (Aspect)GetValue(AspectProperty);
		set
		{
			if (Aspect == value)
				return;

			SetValue(AspectProperty, value);
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// The comparison is by reference, so passing a different list with the same items still counts
	/// as a change.
	/// </summary>
	public List<FFImageLoading.Work.ITransformation> Transformations
	{
		get => (List<FFImageLoading.Work.ITransformation>)GetValue(TransformationsProperty);
		set
		{
			if (Equals(Transformations, value))
				return;

			SetValue(TransformationsProperty, value);
			OnPropertyChanged();
		}
	}

	public Color ImageBackgroundColor
	{
		get => (Color)GetValue(ImageBackgroundColorProperty);
		set
		{
			if (Equals(ImageBackgroundColor, value))
				return;

			SetValue(ImageBackgroundColorProperty, value);
			OnPropertyChanged();
		}
	}

	public Color CircleBackgroundColor
	{
		get => (Color)GetValue(CircleBackgroundColorProperty);
		set
		{
			if (Equals(CircleBackgroundColor, value))
				return;

			SetValue(CircleBackgroundColorProperty, value);
			OnPropertyChanged();
		}
	}

	public bool IsCircleTransformation
	{
		get => (bool)GetValue(IsCircleTransformationProperty);
		set
		{
			if (IsCircleTransformation == value)
				return;

			SetValue(IsCircleTransformationProperty, value);
			OnPropertyChanged();
		}
	}

	public int MarginImage
	{
		get => (int)GetValue(MarginImageProperty);
		set
		{
			if (MarginImage == value)
				return;

			SetValue(MarginImageProperty, value);
			OnPropertyChanged();
		}
	}

	public SvgPngImageTemplate()
	{
		InitializeComponent();
	}
	static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
	{
		// A null source clears both views and keeps the visibility in place.
		if (bindable is not SvgPngImageTemplate imageTemplate)
			return;
		if (newValue is not string source)
		{
			imageTemplate.ImagePlain.Source = null;
			imageTemplate.ImageSvg.Source = null;
			return;
		}

		imageTemplate.ImagePlain.Source = source;
		imageTemplate.ImageSvg.Source = source;
		// The check is case-sensitive and looks only at the end of the string. "logo.svg" selects
		// the SVG view, while "logo.SVG" or "logo.svg?x=1" selects the plain view.
		var isSvg = source.EndsWith(".svg");
		imageTemplate.ImagePlain.IsVisible = !isSvg;
		imageTemplate.ImageSvg.IsVisible = isSvg;
		// The background is applied again here so that the default `ImageBackgroundColor` takes
		// effect once a real source arrives.
		imageTemplate.BackgroundColor = imageTemplate.ImageBackgroundColor;
	}


	static void OnErrorPlaceholderChanged(BindableObject bindable, object oldValue, object newValue)
	{
		// A null value fails the type pattern, so clearing a placeholder leaves the inner views
		// with their previous placeholder.
		if (bindable is not SvgPngImageTemplate imageTemplate
			|| newValue is not string errorPlaceholder)
			return;
		imageTemplate.ImagePlain.ErrorPlaceholder = errorPlaceholder;
		imageTemplate.ImageSvg.ErrorPlaceholder = errorPlaceholder;

	}
	static void OnLoadingPlaceholderChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is not SvgPngImageTemplate imageTemplate
			|| newValue is not string loadingPlaceholder)
			return;
		imageTemplate.ImagePlain.LoadingPlaceholder = loadingPlaceholder;
		imageTemplate.ImageSvg.LoadingPlaceholder = loadingPlaceholder;

	}
	static void OnAspectChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is not SvgPngImageTemplate imageTemplate
			|| newValue is not Aspect aspect)
			return;
		imageTemplate.ImagePlain.Aspect = aspect;
		imageTemplate.ImageSvg.Aspect = aspect;

	}
	static void OnTransformationsChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is not SvgPngImageTemplate imageTemplate
			|| newValue is not List<FFImageLoading.Work.ITransformation> transformations)
			return;
		// Both views receive the same list instance, so any later change to that list affects both
		// images.
		imageTemplate.ImagePlain.Transformations = transformations;
		imageTemplate.ImageSvg.Transformations = transformations;

	}
	static void OnImageBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is not SvgPngImageTemplate imageTemplate
			|| newValue is not Color imageBackgroundColor)
			return;
		// This sets the background of the whole control, not of the inner images.
		imageTemplate.BackgroundColor = imageBackgroundColor;
	}

	static void CircleBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is not SvgPngImageTemplate imageTemplate
			|| newValue is not Color color)
			return;

		// The `Color` converts implicitly to a solid brush for the shape's fill.
		imageTemplate.Circle.Fill = color;
	}
	static void IsCircleTransformationChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is not SvgPngImageTemplate imageTemplate
			|| newValue is not bool isCircleTransformation)
			return;

		if (!isCircleTransformation)
			return;
		// Each call adds a new `CircleTransformation` to whatever list each inner view currently
		// holds. When both views share one list from `Transformations`, both additions go into
		// that same list.
		imageTemplate.ImageSvg.Transformations.Add(new FFImageLoading.Transformations.CircleTransformation());
		imageTemplate.ImagePlain.Transformations.Add(new FFImageLoading.Transformations.CircleTransformation());

	}

	static void MarginImageChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is not SvgPngImageTemplate imageTemplate
			|| newValue is not int marginImage)
			return;

		// The int converts implicitly to a uniform `Thickness`, so a value of 8 puts 8 on all four
		// sides of each image.
		imageTemplate.ImageSvg.Margin = marginImage;
		imageTemplate.ImagePlain.Margin = marginImage;
	}

	/// <summary>
	/// Setting `Content` to null removes the inner views from the control's visual tree. The
	/// bindable property values stay in place.
	/// </summary>
	public void Dispose()
	{
		Content = null;
	}
}
