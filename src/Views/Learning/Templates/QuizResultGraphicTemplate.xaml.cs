using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using velvivan.Controls.Charts;
using velvivan.Models.Quiz.UserQuiz;

namespace velvivan.Views.Learning.Templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class QuizResultGraphicTemplate : TemplatedView
{
    #region ChartData

    /// <summary>
    /// The ring chart reads this through TemplateBinding. Bindings call SetValue directly, so they
    /// skip the guarded setter below.
    /// </summary>
    public static readonly BindableProperty ChartDataProperty =
        BindableProperty.Create(
            nameof(ChartData),
            typeof(List<ChartData>),
            typeof(QuizResultGraphicTemplate));

    public List<ChartData> ChartData
    {
        get => (List<ChartData>)GetValue(ChartDataProperty);
        set
        {
            // List does not override Equals, so this returns only when the same instance is
            // assigned again. A list changed in place and reassigned raises no change.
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

    public string Avatar
    {
        get => (string)GetValue(AvatarProperty);
        set
        {
            // Ordinal comparison, so two nulls count as equal and raise nothing.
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
}
