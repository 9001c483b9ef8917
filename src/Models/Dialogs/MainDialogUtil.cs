/*
 * Keeps one static, shared list of page names; SetMainDialogPage adds a name only if it is absent,
 * and ClearMainDialogPage empties the list.
 */
using System.Collections.Generic;

namespace velvivan.Models.Dialogs
{
    public class MainDialogUtil
    {
        public static List<string> MainPage { get; set; } = new List<string>();

        public static void SetMainDialogPage(string page)
        {
            if (MainPage.FindIndex(x => x == page) == -1)
            {
                MainPage.Add(page);
            }
        }

        public static void ClearMainDialogPage()
        {
            MainPage.Clear();
        }
    }
}
