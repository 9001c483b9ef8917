/*
 * Shows quiz results as a chart: assigning UserQuizStatsList hooks each stat's PropertyChanged and
 * rebuilds ChartData, and any later change on a stat rebuilds it again. Handlers move with the
 * list, so a replaced list's stats are released before the new ones are attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using velvivan.Controls.Charts;
using velvivan.Models.Quiz.UserQuiz;
using SkiaSharp;

namespace velvivan.Views.Learning.Templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class QuizResultGraphicTemplate : TemplatedView
{
    #region ChartData

    public static readonly BindableProperty ChartDataProperty =
        BindableProperty.Create(
            nameof(ChartData),
            typeof(List<ChartData>),
            typeof(QuizResultGraphicTemplate));

    /// <summary>
    /// Compared by reference, and each rebuild creates a new list, so a rebuild always gets past
    /// the equality check.
    /// </summary>
    public List<ChartData> ChartData
    {
        get => (List<ChartData>)GetValue(ChartDataProperty);
        set
        {
            if (Equals(ChartData, value))
                return;

            SetValue(ChartDataProperty, value);
            OnPropertyChanged();
        }
    }

    #endregion

    #region UserQuizStatList

    public static readonly BindableProperty UserQuizStatsListProperty =
        BindableProperty.Create(
            nameof(UserQuizStatsList),
            typeof(List<UserQuizStatModel>),
            typeof(QuizResultGraphicTemplate),
            propertyChanged: UpdateUserQuizStatsList);

    /// <summary>
    /// Only replacing the list triggers a rebuild; adding or removing items in the same instance
    /// goes unnoticed, since only each stat's own PropertyChanged is watched.
    /// </summary>
    public List<UserQuizStatModel> UserQuizStatsList
    {
        get => (List<UserQuizStatModel>)GetValue(UserQuizStatsListProperty);
        set
        {
            if (Equals(UserQuizStatsList, value))
                return;

            SetValue(UserQuizStatsListProperty, value);
            OnPropertyChanged();
        }
    }

    #endregion

    #region Avatar

    public static readonly BindableProperty AvatarProperty =
        BindableProperty.Create(
            nameof(Avatar),
            typeof(string),
            typeof(QuizResultGraphicTemplate));

    /// <summary>
    /// The ordinal comparison means a value that differs only in letter case still counts as a
    /// change.
    /// </summary>
    public string Avatar
    {
        get => (string)GetValue(AvatarProperty);
        set
        {
            if (string.Equals(Avatar, value, StringComparison.Ordinal))
                return;

            SetValue(AvatarProperty, value);
            OnPropertyChanged();
        }
    }

    #endregion

    public QuizResultGraphicTemplate()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Draws the stats: ChartData gets one slice per stat that has a colour, sized by its progress.
    /// The page colours the stats after handing the list over, so the slices are rebuilt whenever a
    /// stat changes.
    /// </summary>
    private static void UpdateUserQuizStatsList(BindableObject bindable, object oldValue, object newValue)
    {
        // Unhooking the old stats first keeps a discarded list from still redrawing this chart.
        var template = (QuizResultGraphicTemplate)bindable;

        if (oldValue is List<UserQuizStatModel> oldStats)
            foreach (var stat in oldStats)
                stat.PropertyChanged -= template.OnUserQuizStatChanged;

        if (newValue is not List<UserQuizStatModel> stats)
            return;

        foreach (var stat in stats)
            stat.PropertyChanged += template.OnUserQuizStatChanged;

        template.UpdateChartData();
    }

    /// <summary>
    /// A change to any property of a watched stat rebuilds every slice.
    /// </summary>
    private void OnUserQuizStatChanged(object sender, PropertyChangedEventArgs e) => UpdateChartData();

    /// <summary>
    /// For stats coloured "#00FF00", null and "xyz", ChartData gets two slices, green for the first
    /// and red for the third, each sized by its Progress, and the null one is dropped.
    /// </summary>
    private void UpdateChartData()
    {
        // A colour that fails to parse draws red, as the results page does.
        ChartData = UserQuizStatsList
            .Where(stat => stat.Color != null)
            .Select(stat => new ChartData(stat.Progress,
                SKColor.TryParse(stat.Color, out var color) ? color : SKColors.Red))
            .ToList();
    }
}
