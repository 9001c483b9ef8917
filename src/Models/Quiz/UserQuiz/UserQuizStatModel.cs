/*
 * Holds one progress figure for a quiz result, and raises PropertyChanged when any property
 * changes to a new value. IdQuizResult and Progress come from JSON under snake_case keys.
 * ProgressPercentage has no attribute, so Newtonsoft maps it by its member name. Name and Color
 * are never serialized, so they stay null until code assigns them. The ints are not nullable, so a
 * missing key leaves them at 0.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace velvivan.Models.Quiz.UserQuiz
{
    public class UserQuizStatModel : INotifyPropertyChanged
    {
        private int _idQuizResult;
        private int _progress;
        private int _progressPercentage;
        private string _name;
        private string _color;

        #region [ Properties ]
        
        [JsonProperty("id_quiz_result")]
        public int IdQuizResult
        {
            get => _idQuizResult;
            set
            {
                if (_idQuizResult == value) return;
                _idQuizResult = value;
                OnPropertyChanged();
            }
        }
        
        [JsonProperty("progress")]
        public int Progress
        {
            get => _progress;
            set
            {
                if (_progress == value) return;
                _progress = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// This property has no JsonProperty or JsonIgnore attribute, so it is serialized under the
        /// key "ProgressPercentage", and it is also matched from that key when reading.
        /// </summary>
        public int ProgressPercentage
        {
            get => _progressPercentage;
            set
            {
                if (_progressPercentage == value) return;
                _progressPercentage = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Excluded from JSON, so it stays null until code assigns it.
        /// </summary>
        [JsonIgnore]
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
        
        /// <summary>
        /// Also excluded from JSON; its text is stored as assigned, with no format check.
        /// </summary>
        [JsonIgnore]
        public string Color
        {
            get => _color;
            set
            {
                if (_color == value) return;
                _color = value;
                OnPropertyChanged();
            }
        }
        
        #endregion
        
        #region [ Interfaces Implementation ]
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        #endregion

        #region [ Events Trigger Functions ]

        /// <summary>
        /// The name comes from CallerMemberName, so each setter raises the event with its own
        /// property name.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
