// Stand-in for the namespace UraniumUI.Dialogs, which the app imports but takes nothing from: it only makes the using compile.
namespace UraniumUI.Dialogs;

internal static class DialogsNamespace
{
}
