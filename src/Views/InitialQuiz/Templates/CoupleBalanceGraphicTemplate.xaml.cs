/*
 * A templated view that holds a bindable list of category models for its XAML template to draw.
 * Writes through the property wrapper skip a value equal to the current one, and a new value is
 * stored before a change notification is raised.
 */
using CommunityToolkit.Maui.Layouts;
using System.Text.Json;
using velvivan.Controls.Charts;
using velvivan.Models.Categories;

namespace velvivan.Views.InitialQuiz.Templates
{
    public partial class CoupleBalanceGraphicTemplate : TemplatedView
    {
        public static readonly BindableProperty InitialQuizStatsProperty = BindableProperty.Create(nameof(InitialQuizStats),
                                                                                                   typeof(List<CategoryModel>),
                                                                                                   typeof(CoupleBalanceGraphicTemplate));
        public List<CategoryModel> InitialQuizStats
        {
            get => (List<CategoryModel>)GetValue(InitialQuizStatsProperty);
            set
            {
                // List does not override Equals, so this compares references: a different list
                // with the same items is still stored.
                if (Equals(InitialQuizStats, value))
                    return;
                SetValue(InitialQuizStatsProperty, value);
                // With no argument, this reports the caller's name, InitialQuizStats.
                OnPropertyChanged();
            }
        }
        public CoupleBalanceGraphicTemplate()
        {
            InitializeComponent();
        }
    }
}
