/*
 * Holds one quiz question read from JSON through the Newtonsoft attributes, and raises
 * PropertyChanged whenever a property really changes so that bound views refresh. Setting
 * QuestionNegative to a new value replaces the answer option list with the one ApiStaticData
 * builds for that value. UpdateResponse then marks one option as chosen by its Id, and
 * GetSelection reads that option back as a QuizAnswerEnum through QuizAnswerHelper. If
 * question_negative is missing or null in the JSON, the setter sees no change and returns early,
 * so the options stay null unless they are assigned directly.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using velvivan.Constants.Enums;
using velvivan.Libraries.Session;
using velvivan.Models.Activities;
using velvivan.Utils;

namespace velvivan.Models.Quiz
{
    public class QuizQuestionModel : INotifyPropertyChanged
    {
        private int _id;
        private string _resourceType;
        private string _question;
        private bool? _questionNegative;
        private List<OptionsModel> _initialQuizOptions;
        
        #region [ Properties ]
        
        [JsonProperty("id")]
        public int Id
        {
            get => _id;
            set
            {
                if (_id == value) return;
                _id = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("resourcetype")]
        public string ResourceType
        {
            get => _resourceType;
            set
            {
                if (_resourceType == value) return;
                _resourceType = value;
                OnPropertyChanged();
            }
        }
        
        [JsonProperty("question")]
        public string Question
        {
            get => _question;
            set
            {
                if (_question == value) return;
                _question = value;
                OnPropertyChanged();
            }
        }
        
        [JsonProperty("question_negative")]
        public bool? QuestionNegative
        {
            get => _questionNegative;
            set
            {
                if (_questionNegative == value) return;
                _questionNegative = value;
                // Assigning a new list drops any selection made on the old one. The
                // InitialQuizOptions notification fires before the QuestionNegative one.
                InitialQuizOptions = ApiStaticData.InitialQuizOptions(_questionNegative);
                OnPropertyChanged();
            }
        }

        [JsonIgnore]
        public List<OptionsModel> InitialQuizOptions
        {
            get => _initialQuizOptions;
            set
            {
                // This compares references, so changing items inside the same list raises no
                // notification.
                if (_initialQuizOptions == value) return;
                _initialQuizOptions = value;
                OnPropertyChanged();
            }
        }
        
        #endregion
        
        #region [ Interfaces Implementation ]

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region [ Functions ]
        
        public void UpdateResponse(int listIndex)
        {
            // Options are null when QuestionNegative was never set to a non-null value, so the
            // response is logged and ignored.
            if (InitialQuizOptions == null)
            {
                LocalEnv.Instance.Log.Error($"Initial quiz option is null for question '{Question}'");
                return;
            }

            foreach (var option in InitialQuizOptions)
            {
                // Each option is set or cleared. If no Id equals listIndex, or an Id is null,
                // nothing ends up selected.
                option.Selected = option.Id == listIndex;
            }
        }

        public QuizAnswerEnum GetSelection()
        {
            var selectedQuestion = InitialQuizOptions?.FirstOrDefault(x => x.Selected);
            // Only the first selected option counts. A null Id is passed on as 0.
            if (selectedQuestion != null) return QuizAnswerHelper.GetEnumFromValue(selectedQuestion.Id.GetValueOrDefault());
            
            // This is also returned when the options are null or nothing is selected.
            return QuizAnswerEnum.NoAnswer;
        }
        
        #endregion
        
        #region [ Events Trigger Functions ]

        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so each setter calls this
        /// with no argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
