using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using velvivan.Models.Activities;

namespace velvivan.Models;

/// <summary>
/// One row of a list of choices (pickers, option lists, tabs, numbered instructions). Only
/// Selected notifies, because it is the one value the views change after the row is built.
/// </summary>
public class GenericModel : INotifyPropertyChanged
{
    private bool _selected;

    public event PropertyChangedEventHandler PropertyChanged;

    public int Id { get; set; }

    public string Value { get; set; }

    public string Text { get; set; }

    public string Description { get; set; }

    public string Image { get; set; }

    public string PrimaryColor { get; set; }

    /// <summary>
    /// Options that belong together, e.g. the options sharing one link id.
    /// </summary>
    public List<OptionsModel> Options { get; set; }

    public bool Selected
    {
        get => _selected;
        set
        {
            if (_selected == value) return;
            _selected = value;
            OnPropertyChanged();
        }
    }

    protected void OnPropertyChanged([CallerMemberName] string name = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
