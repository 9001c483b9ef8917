/*
 * Item view for one user map entry, exposing bindable properties for the map model, a category
 * color, a Right/Left layout side and a command with its parameter. Assigning UserMap, by setter
 * or binding, runs a static change callback that sets ItemType from the parity of the model's
 * PositionInMap, so consecutive items alternate sides. Each wrapper setter returns early on an
 * equal value, otherwise calls SetValue and then OnPropertyChanged. Dispose only clears Command.
 */
using System.Windows.Input;
using velvivan.Models.UserMaps;
using velvivan.Views.Templates.Milestones;

namespace velvivan.Views.Journeys.Templates;

public partial class MapItemTemplate : TemplatedView, IDisposable
{
		/// <summary>
		/// Two-way with UserMapPropertyChanged as change callback, so ItemType is recomputed
		/// whenever this property changes, not only when the wrapper setter is used.
		/// </summary>
		public static readonly BindableProperty UserMapProperty = BindableProperty.Create("UserMap", typeof (UserMapsModel), typeof (MapItemTemplate), null, BindingMode.TwoWay, null, UserMapPropertyChanged);
		public UserMapsModel UserMap
		{
			get => (UserMapsModel)GetValue(UserMapProperty);
			set
			{
				// Returning on equal values keeps the extra OnPropertyChanged from firing for a
				// repeated assignment.
				if (object.Equals(this.UserMap, value))
				{
					return;
				}
				SetValue(UserMapProperty, value);
				OnPropertyChanged();
			}
		}
		public enum TypeMode
		{Right, Left}
		public static readonly BindableProperty CategoryColorProperty = BindableProperty.Create("CategoryColor", typeof (Color), typeof (MapItemTemplate), Color.FromArgb("#151515"), BindingMode.TwoWay, null, null);
		public Color CategoryColor
		{
			get => (Color)GetValue(CategoryColorProperty);
			set
			{
				if (object.Equals(this.CategoryColor, value))
				{
					return;
				}
				SetValue(CategoryColorProperty, value);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Registered under the name "ItemType", which bindings must use; defaults to Right.
		/// </summary>
		public static readonly BindableProperty TypeProperty = BindableProperty.Create("ItemType", typeof (TypeMode), typeof (MapItemTemplate), TypeMode.Right, BindingMode.TwoWay, null, null);
		public TypeMode ItemType
		{
			get => (TypeMode)GetValue(TypeProperty);
			set
			{
				if (this.ItemType == value)
				{
					return;
				}
				SetValue(TypeProperty, value);
				OnPropertyChanged();
			}
		}
		
		public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof (ICommand), typeof (MapItemTemplate), null, BindingMode.TwoWay, null, null);
		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set
			{
				if (object.Equals(this.Command, value))
				{
					return;
				}
				SetValue(CommandProperty, value);
				OnPropertyChanged();
			}
		}
		public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof (object), typeof (MapItemTemplate), null, BindingMode.TwoWay, null, null);
		public object CommandParameter
		{
			get => GetValue(CommandParameterProperty);
			set
			{
				if (object.Equals(this.CommandParameter, value))
				{
					return;
				}
				SetValue(CommandParameterProperty, value);
				OnPropertyChanged();
			}
		}

		public MapItemTemplate()
		{
			this.InitializeComponent();
		}

		static void UserMapPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is MapItemTemplate b && newValue is UserMapsModel model)
			{
				// Even positions go Right, odd go Left: PositionInMap 4 gives 4 % 2 == 0, so
				// Right; 3 gives Left, and so does -3 because its remainder is -1. A null or
				// non-model value leaves ItemType unchanged.
				b.ItemType = model.PositionInMap % 2 == 0 ? TypeMode.Right : TypeMode.Left;
			}
		}
		
		public void Dispose()
		{
			Command = null;
		}
}
