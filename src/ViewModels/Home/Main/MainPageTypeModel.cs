namespace velvivan.ViewModels.Home.Main;

/// <summary>
/// The pages that have their own main dialogs; MainPageSource maps each name to its identifier.
/// </summary>
public enum MainPageTypeModel { DiscoverPage, JourneyPage }
