// Usings the sources rely on without writing them (some files have none at all), and two aliases
// that settle names MAUI's implicit usings share with Prism and MediaManager.
global using Controls.UserDialogs.Maui;
global using Microsoft.AppCenter.Crashes;
global using Prism.Commands;
global using Prism.Events;
global using Prism.Ioc;
global using Prism.Navigation;
global using velvivan.Events;
global using velvivan.Libraries.Extensions;
global using velvivan.Libraries.Services.Dialogs;
global using velvivan.Libraries.Services.Firebase;
global using velvivan.Libraries.Session;
global using velvivan.Models.Notification;
global using velvivan.Models.Quiz.InitialQuiz;
global using velvivan.Models.User;
global using velvivan.Resources.Languages;
global using velvivan.Utils;
global using velvivan.ViewModels.Home.Journey;
global using NavigationMode = Prism.Navigation.NavigationMode;
global using PositionChangedEventArgs = MediaManager.Playback.PositionChangedEventArgs;
