/*
 * A templated view that exposes five bindable properties for its XAML template to bind against:
 * icon size, image string, an opacity flag, a progress flag and a frame color. Each property
 * wrapper reads through GetValue. Its setter returns early when the value is unchanged; otherwise
 * it stores the value and raises a change notification under the same name.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Xaml;
using System;

namespace velvivan.Views.Templates.Base
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class SimpleIconTemplate : TemplatedView
	{
		/// <summary>
		/// Every property here binds two-way by default and has no validation or change callback.
		/// Size starts at Sizes.Default and FrameColorStatic starts at opaque white.
		/// </summary>
		public static readonly BindableProperty SizeProperty = BindableProperty.Create ("Size", typeof(SimpleIconTemplate.Sizes), typeof(SimpleIconTemplate), SimpleIconTemplate.Sizes.Default, BindingMode.TwoWay, null, null, null, null, null);
		public static readonly BindableProperty IsOpacityProperty = BindableProperty.Create ("IsOpacity", typeof(bool), typeof(SimpleIconTemplate), false, BindingMode.TwoWay, null, null, null, null, null);
		public static readonly BindableProperty ImageProperty = BindableProperty.Create ("Image", typeof(string), typeof(SimpleIconTemplate), null, BindingMode.TwoWay, null, null, null, null, null);
		public static readonly BindableProperty ShowProgressProperty = BindableProperty.Create ("ShowProgress", typeof(bool), typeof(SimpleIconTemplate), false, BindingMode.TwoWay, null, null, null, null, null);
		public static readonly BindableProperty FrameColorStaticProperty = BindableProperty.Create ("FrameColorStatic", typeof(Color), typeof(SimpleIconTemplate), Color.FromArgb ("#FFFFFF"), BindingMode.TwoWay, null, null, null, null, null);
		public SimpleIconTemplate.Sizes Size {
			get {
				return (SimpleIconTemplate.Sizes)GetValue (SimpleIconTemplate.SizeProperty);
			}
			set {
				// Bindings write through SetValue directly, so this guard and the notification
				// below run only when code assigns the property.
				if (Size == value)
					return;
				SetValue (SimpleIconTemplate.SizeProperty, value);
				OnPropertyChanged ("Size");
			}
		}

		public string Image {
			get {
				return (string)GetValue (SimpleIconTemplate.ImageProperty);
			}
			set {
				// Ordinal comparison is case-sensitive, and two nulls count as equal, so assigning
				// null again does nothing.
				if (string.Equals (Image, value, StringComparison.Ordinal))
					return;
				SetValue (SimpleIconTemplate.ImageProperty, value);
				OnPropertyChanged ("Image");
			}
		}

		public bool IsOpacity {
			get {
				return (bool)GetValue (SimpleIconTemplate.IsOpacityProperty);
			}
			set {
				if (IsOpacity == value)
					return;
				SetValue (SimpleIconTemplate.IsOpacityProperty, value);
				OnPropertyChanged ("IsOpacity");
			}
		}

		public bool ShowProgress {
			get {
				return (bool)GetValue (SimpleIconTemplate.ShowProgressProperty);
			}
			set {
				if (ShowProgress == value)
					return;
				SetValue (SimpleIconTemplate.ShowProgressProperty, value);
				OnPropertyChanged ("ShowProgress");
			}
		}

		public Color FrameColorStatic {
			get {
				return (Color)GetValue (SimpleIconTemplate.FrameColorStaticProperty);
			}
			set {
				// object.Equals copes with a null Color on either side.
				if (object.Equals (FrameColorStatic, value))
					return;
				SetValue (SimpleIconTemplate.FrameColorStaticProperty, value);
				OnPropertyChanged ("FrameColorStatic");
			}
		}

		public SimpleIconTemplate ()
		{
			// Builds the content declared in the compiled XAML markup for this view.
			this.InitializeComponent ();
		}

		/// <summary>
		/// Default is the zero member and matches the default given to SizeProperty.
		/// </summary>
		public enum Sizes {
			Default,
			Small
		}
	}
}
