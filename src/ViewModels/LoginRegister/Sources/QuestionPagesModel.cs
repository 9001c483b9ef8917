/*
 * Holds the data for one question page (ids, question and help text, page type, options and
 * images) and notifies bound views when any of it changes. Each setter compares the new value with
 * the stored one and returns early on a match, so PropertyChanged fires only on a real change.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using velvivan.Constants.Enums;
using velvivan.Models;

namespace velvivan.ViewModels.LoginRegister.Sources;

public class QuestionPagesModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    int _id;
    public int Id
    {
        get => _id;
        set
        {
            if (_id == value)
                return;

            _id = value;
            OnPropertyChanged();
        }
    }

    int _value;
    public int Value
    {
        get => _value;
        set
        {
            if (_value == value)
                return;

            _value = value;
            OnPropertyChanged();
        }
    }

    string _question = string.Empty;
    public string Question
    {
        get => _question;
        set
        {
            // Ordinal comparison means case differences count as changes, so "Yes" to "yes" raises
            // an event.
            if (string.Equals(_question, value, StringComparison.Ordinal))
                return;

            _question = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Unlike Question, which starts empty, CustomQuestion and HelpText start as null.
    /// </summary>
    string _customQuestion;
    public string CustomQuestion
    {
        get => _customQuestion;
        set
        {
            if (string.Equals(_customQuestion, value, StringComparison.Ordinal))
                return;

            _customQuestion = value;
            OnPropertyChanged();
        }
    }

    string _helpText;
    public string HelpText
    {
        get => _helpText;
        set
        {
            if (string.Equals(_helpText, value, StringComparison.Ordinal))
                return;

            _helpText = value;
            OnPropertyChanged();
        }
    }

    PagesTypeEnum _pageType;
    public PagesTypeEnum PageType
    {
        get => _pageType;
        set
        {
            if (_pageType == value)
                return;

            _pageType = value;
            OnPropertyChanged();
        }
    }

    ObservableCollection<GenericModel> _options;
    public ObservableCollection<GenericModel> Options
    {
        get => _options;
        set
        {
            // Equals here compares references, so assigning a new collection with the same items
            // still raises. Adding items to the existing collection raises only the collection's
            // own CollectionChanged.
            if (Equals(_options, value))
                return;

            _options = value;
            OnPropertyChanged();
        }
    }

    Dictionary<string, string> _images;

    public Dictionary<string, string> Images
    {
        get => _images;
        set
        {
            // Changing the dictionary in place raises nothing, because only replacing the whole
            // Images reference is detected.
            if (Equals(_images, value))
                return;

            _images = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// CallerMemberName supplies the calling property's name, such as "PageType". With no
    /// subscribers, the null-conditional skips the call.
    /// </summary>
    void OnPropertyChanged([CallerMemberName] string name = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
