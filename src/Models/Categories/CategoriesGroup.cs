/*
 * A bindable group of category options that carries a name and raises a change notification for
 * Name only when the new value differs by ordinal comparison.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace velvivan.Models.Categories
{
    public class CategoriesGroup : ObservableCollection<CategoryOptionModel>
    {
        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal))
                    return;
                name = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Name)));
            }
        }
    }
}
