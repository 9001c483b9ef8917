/*
 * Reads all dialogs as a sequence, and marks one dialog as read. Marking as read takes both the
 * dialog id and the user id, so the read state is recorded against a particular user.
 */
using Prism.Mvvm;
using velvivan.Models.Cards;
using velvivan.Models.UserMaps;
using velvivan.Models.Product;
using velvivan.Models.Notification;
using velvivan.Models.User;
using velvivan.Models.FeelU;
using velvivan.Models.Quiz.InitialQuiz;
using velvivan.Constants;
using velvivan.Libraries.Services.Pages;
using velvivan.Constants.Enums;

namespace velvivan.Models.Dialogs
{
	public interface IDialogSource
	{
		Task<IEnumerable<DialogModel>> Gets();
		Task MarkAsRead(int dialogId, int userId);
	}
}
