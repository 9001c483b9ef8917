/*
 * What a popup returns: which action was taken, plus a text value.
 */
namespace velvivan.Models.Dialogs
{
    public class PopupResults
    {
        public bool Action { get; set; }
        public bool SecondaryAction { get; set; }
        public string Value { get; set; }
    }
}
