/*
 * Shows the results of a finished quiz for the user and, when present, for the couple. On first
 * navigation it takes a UserQuizModel from the navigation parameters and orders each stat list by
 * Progress from highest to lowest. It then turns each ordered list into chart slices through
 * CalculateStats, which writes a display name and a palette colour onto every stat it can match to
 * a quiz result. CalculateStats appends one ChartData per match, so each stat list and its chart
 * list stay in the same order. Returning to this page by back navigation leaves all of this state
 * untouched.
 */
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using velvivan.Controls.Charts;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.Quiz.UserQuiz;
using velvivan.Models.User;
using velvivan.Utils;

namespace velvivan.ViewModels.Learning
{
  public class PostQuizResultsPageViewModel : ViewModelBase
  {
    #region Constructor

    public PostQuizResultsPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, 
      IPopupService popupService, IUserSource userSource)
      : base(navigationService, eventAggregator, popupService, userSource)
    {
      // Palette of eight hex colours handed out in order to the matched stats. CalculateStats
      // wraps back to the first colour after the eighth, and an entry that SKColor.TryParse
      // rejects becomes a red slice.
      _colorsStats = new List<string>
      {
        "#FFD755",
        "#FFAD6C",
        "#FF7070",
        "#FF91D0",
        "#CBA2FC",
        "#63CDF5",
        "#82E0AE" ,
        "#C0E573"
      };
    }

    #endregion

    #region Properties

    public bool IsCompletedCouple { 
      get => _isCompletedCouple;
      set
      {
        if (_isCompletedCouple == value) return;
        _isCompletedCouple = value;
        OnPropertyChanged();
      }
    }
    public UserQuizModel UserQuiz
    {
      get => _userQuiz;
      set
      {
        if (Equals(_userQuiz, value)) return;
        _userQuiz = value;
        OnPropertyChanged();
      }
    }

    public List<UserQuizStatModel> SortedUserStatsResults
    {
      get => _sortedUserStatsResults;
      set
      {
        if (Equals(_sortedUserStatsResults, value)) return;
        _sortedUserStatsResults = value;
        OnPropertyChanged();
      }
    }

    public List<UserQuizStatModel> SortedCoupleStatsResults
    {
      get => _sortedCoupleStatsResults;
      set
      {
        if (Equals(_sortedCoupleStatsResults, value)) return;
        _sortedCoupleStatsResults = value;
        OnPropertyChanged();
      }
    }

    public List<ChartData> UserChartData
    {
      get => _userChartData;
      set
      {
        if (Equals(_userChartData, value)) return;
        _userChartData = value;
        OnPropertyChanged();
      }
    }

    public List<ChartData> CoupleChartData
    {
      get => _coupleChartData;
      set
      {
        if (Equals(_coupleChartData, value)) return;
        _coupleChartData = value;
        OnPropertyChanged();
      }
    }

    #endregion

    #region Public Overrides

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
      var navigationMode = parameters.GetNavigationMode();
      switch (navigationMode)
      {
        // Coming back from another page keeps the results already loaded instead of rebuilding
        // them.
        case NavigationMode.Back:
          break;
        case NavigationMode.New:
          await RunSafe(LoadPage(parameters));
          break;
      }
    }

    #endregion

    #region Private Methods

    private async Task LoadPage(INavigationParameters parameters)
    {
      // Without this key nothing is loaded, but the "IsPending" check below still runs.
      if (parameters.ContainsKey("ObjectForDialog"))
      {
        UserQuiz = NavigationUtil.GetValueNavigation<UserQuizModel>("ObjectForDialog", parameters);
        if (UserQuiz?.StatsResults != null)
        {
          // OrderByDescending is a stable sort, so stats with equal Progress keep their relative
          // order. ToList holds the same stat objects, so the Name and Color set later are also
          // visible through UserQuiz.StatsResults.
          SortedUserStatsResults = UserQuiz
            .StatsResults
            .OrderByDescending(statResult => statResult.Progress)
            .ToList();
          UserChartData = new List<ChartData>();
          CalculateStats(UserQuiz?.Quiz?.QuizResults, SortedUserStatsResults, UserChartData);
        }

        if (UserQuiz?.CoupleStatsResults != null)
        {
          SortedCoupleStatsResults = UserQuiz
            .CoupleStatsResults
            .OrderByDescending(statResult => statResult.Progress)
            .ToList();
          CoupleChartData = new List<ChartData>();
          CalculateStats(UserQuiz?.Quiz?.QuizResults, SortedCoupleStatsResults, CoupleChartData);
        }
      }

      // The page stays open only when "IsPending" is present; otherwise, even after a successful
      // load above, it navigates back at the end.
      if (parameters.ContainsKey("IsPending"))
      {
        IsCompletedCouple = parameters.GetValue<bool>("IsPending");
        return;
      }

      await GoBack(false, true);
    }

    private void CalculateStats(List<QuizResultModel> quizResults, List<UserQuizStatModel> statsResults, ICollection<ChartData> charData)
    {
      // A missing list on either side yields no chart data and leaves the stats without names or
      // colours.
      if (statsResults == null || quizResults == null) return;
      // Counts matched stats only, so a stat with no matching quiz result uses no colour. With ten
      // matched stats, the first eight take colours 0 to 7, then the counter resets and the ninth
      // and tenth take colours 0 and 1.
      var cont = 0;
      foreach (var statsResult in statsResults)
      {
        var resultModel = quizResults.Find(x => x.Id == statsResult.IdQuizResult);
        if (resultModel == null) continue;
        if (cont > _colorsStats.Count - 1)
        {
          cont = 0;
        }
        statsResult.Name = resultModel.Name;
        statsResult.Color = _colorsStats[cont];
        charData.Add(new ChartData(statsResult.Progress,
          SKColor.TryParse(statsResult.Color, out var skColorItem) ? skColorItem : SKColors.Red));

        cont++;
      }
    }

    #endregion

    #region Members

    private bool _isCompletedCouple;
    private UserQuizModel _userQuiz;
    private List<UserQuizStatModel> _sortedUserStatsResults;
    private List<UserQuizStatModel> _sortedCoupleStatsResults;
    private List<ChartData> _userChartData;
    private List<ChartData> _coupleChartData;
    private readonly List<string> _colorsStats;

    #endregion
  }
}
