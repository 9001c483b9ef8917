/*
 * Templated view holding a bindable MakeProCommand; the constructor loads its XAML-defined
 * content.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace velvivan.Views.Learning.Templates
{
    public partial class MakeProLockTemplate : TemplatedView
    {
        /// <summary>
        /// Bindings set the value through this field with SetValue, bypassing the wrapper's setter
        /// below.
        /// </summary>
        public static readonly BindableProperty MakeProCommandProperty =
            BindableProperty.Create("MakeProCommand", typeof(ICommand), typeof(MakeProLockTemplate)); 
        
        public ICommand MakeProCommand
        {
            get { return (ICommand)GetValue(MakeProCommandProperty); }
            set
            {
                // Returns early when the command is unchanged, so the extra notification is
                // skipped.
                if (Equals(MakeProCommand, value)) return;
                SetValue(MakeProCommandProperty, value);
                OnPropertyChanged();
            }
        }
        
        public MakeProLockTemplate()
        {
            InitializeComponent ();
        }
    }
}
