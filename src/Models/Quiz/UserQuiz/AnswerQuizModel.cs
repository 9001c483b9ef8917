/*
 * Represents one answer choice of a user quiz, read from JSON as an id, a guid, a name and a
 * quiz_result value. It also has a Selected flag that lives only in memory. Each setter returns
 * early when the value is unchanged, and otherwise stores the value and raises PropertyChanged
 * with its own name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using velvivan.Constants.Enums;
using velvivan.Utils;

namespace velvivan.Models.Quiz.UserQuiz
{
    public class AnswerQuizModel : INotifyPropertyChanged
    {
        private int? _id;
        private string _guid;
        private string _name;
        /// <summary>
        /// Nullable, so a missing or null quiz_result stays null instead of becoming 0.
        /// </summary>
        private int? _quizResult;
        private bool _selected;
        
        #region [ Properties ]

        [JsonProperty("id")]
        public int? Id
        {
            get => _id;
            set
            {
                if (_id == value) return;
                _id = value;
                OnPropertyChanged();
            }
        }
        
        [JsonProperty("guid")]
        public string Guid
        {
            get => _guid;
            set
            {
                if (_guid == value) return;
                _guid = value;
                OnPropertyChanged();
            }
        }
        
        [JsonProperty("name")]
        public string Name
        {
            get => _name;
            set
            {
                if (_name == value) return;
                _name = value;
                OnPropertyChanged();
            }
        }
        
        [JsonProperty("quiz_result")]
        public int? QuizResult
        {
            get => _quizResult;
            set
            {
                if (_quizResult == value) return;
                _quizResult = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Marked JsonIgnore, so the selection state is never read from or written to JSON.
        /// </summary>
        [JsonIgnore]
        public bool Selected
        {
            get => _selected;
            set
            {
                // This guard keeps repeated assignments of the same state from raising change
                // events again.
                if (_selected == value) return;
                _selected = value;
                OnPropertyChanged();
            }
        }
        
        #endregion
        
        #region [ Interfaces Implementation ]
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        #endregion

        #region [ Events Trigger Functions ]

        /// <summary>
        /// Private, so a derived class cannot raise PropertyChanged through this method.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
