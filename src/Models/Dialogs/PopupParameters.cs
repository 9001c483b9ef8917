/*
 * Carries the inputs for a popup in one object: text such as the title, subtitle, message and
 * button labels, media references, layout and state flags, and optional domain data such as a
 * category, user, user map, quiz stats or lists of dialogs, instructions and generic items. Every
 * member is optional, and anything left unset keeps its default of null or false, so a popup reads
 * only the fields it needs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using velvivan.Models.Categories;
using velvivan.Models.Quiz.InitialQuiz;
using velvivan.Models.User;
using velvivan.Models.UserMaps;

namespace velvivan.Models.Dialogs
{
    public class PopupParameters
    {
        /// <summary>
        /// Private, so code that builds the parameters cannot see or set it.
        /// </summary>
        private bool IsEnableButton { get; set; }
        public CategoryModel Category { get; set; }
        public GenericModel Object { get; set; }
        public InitialQuizStatsModel BalanceRelationship { get; set; }
        public List<GenericModel> Objects { get; set; }
        public ObservableCollection<DialogModel> Dialogs { get; set; }
        public ObservableCollection<GenericModel> Instructions { get; set; }
        public UserMapsModel UserMap { get; set; }
        public UserModel User { get; set; }
        public bool CenterButtons { get; set; }
        public bool CenterContent { get; set; }
        public bool Finished { get; set; }
        public bool IsLongTitle { get; set; }
        public bool IsPremium { get; set; }
        public bool IsSeeResult { get; set; }
        public bool IsWithoutCouple { get; set; }
        public bool NotificationDialog { get; set; }
        public bool PendingCouple { get; set; }
        public string Animation { get; set; }
        public string ButtonText { get; set; }
        public string Gif { get; set; }
        public string Image { get; set; }
        public string InstructionDescription { get; set; }
        public string InstructionTitle { get; set; }
        public string Message { get; set; }
        public string Name { get; set; }
        public string SecondaryButtonText { get; set; }
        public string SubTitle { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
    }
}
