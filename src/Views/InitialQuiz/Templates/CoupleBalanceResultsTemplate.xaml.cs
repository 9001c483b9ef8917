/*
 * Exposes a compiled XAML templated view's settings as bindable properties: three commands, a
 * category collection, a list of quiz stats, two flags and one string. Every property follows the
 * same pattern: a static BindableProperty with a TwoWay default binding mode, and a CLR wrapper
 * whose setter skips values equal to the current one before storing and announcing the new one.
 * Dispose clears only the three command properties.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using velvivan.Models.Categories;
using Microsoft.Maui.Controls.Xaml;

namespace velvivan.Views.InitialQuiz.Templates;


[global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class CoupleBalanceResultsTemplate : TemplatedView, IDisposable
{
    /// <summary>
    /// Registered with no default command and no change callback. Bindings call SetValue directly,
    /// so the equality check in the wrapper below only affects assignments made from code.
    /// </summary>
    public static readonly BindableProperty WhatAreMapsCommandProperty = BindableProperty.Create(nameof(WhatAreMapsCommand), typeof(ICommand), typeof(CoupleBalanceResultsTemplate), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);
    
    public ICommand WhatAreMapsCommand {
    	get { return (ICommand)GetValue(WhatAreMapsCommandProperty); }
    	set {
    		// object.Equals on commands normally compares references, so assigning the same
    		// command instance again returns early with no notification. SetValue already raises
    		// PropertyChanged when the stored value changes, and OnPropertyChanged reports the
    		// same name a second time.
    		if (object.Equals(WhatAreMapsCommand, value))
    			return;
    		SetValue(WhatAreMapsCommandProperty, value);
    		OnPropertyChanged(nameof(WhatAreMapsCommand));
    	}
    }
    
    public static readonly BindableProperty CategorySelectedCommandProperty = BindableProperty.Create(nameof(CategorySelectedCommand), typeof(ICommand), typeof(CoupleBalanceResultsTemplate), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);
    
    public ICommand CategorySelectedCommand {
    	get { return (ICommand)GetValue(CategorySelectedCommandProperty); }
    	set {
    		if (object.Equals(CategorySelectedCommand, value))
    			return;
    		SetValue(CategorySelectedCommandProperty, value);
    		OnPropertyChanged(nameof(CategorySelectedCommand));
    	}
    }
    
    public static readonly BindableProperty MainButtonCommandProperty = BindableProperty.Create(nameof(MainButtonCommand), typeof(ICommand), typeof(CoupleBalanceResultsTemplate), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);
    
    public ICommand MainButtonCommand {
    	get { return (ICommand)GetValue(MainButtonCommandProperty); }
    	set {
    		if (object.Equals(MainButtonCommand, value))
    			return;
    		SetValue(MainButtonCommandProperty, value);
    		OnPropertyChanged(nameof(MainButtonCommand));
    	}
    }
    
    /// <summary>
    /// The setter compares collections by reference. Adding to or removing from the current
    /// instance never reaches this setter. An ObservableCollection reports those changes to bound
    /// views itself.
    /// </summary>
    public static readonly BindableProperty CategoriesProperty = BindableProperty.Create(nameof(Categories), typeof(ObservableCollection<CategoryModel>), typeof(CoupleBalanceResultsTemplate), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);
    
    public ObservableCollection<CategoryModel> Categories {
    	get { return (ObservableCollection<CategoryModel>)GetValue(CategoriesProperty); }
    	set {
    		if (object.Equals(Categories, value))
    			return;
    		SetValue(CategoriesProperty, value);
    		OnPropertyChanged(nameof(Categories));
    	}
    }
    
    /// <summary>
    /// Unlike Categories, this is a plain List, which does not raise change events. Edits to its
    /// contents reach bindings only when a different list instance is assigned.
    /// </summary>
    public static readonly BindableProperty InitialQuizStatsProperty = BindableProperty.Create(nameof(InitialQuizStats), typeof(List<CategoryModel>), typeof(CoupleBalanceResultsTemplate), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);
    
    public List<CategoryModel> InitialQuizStats {
    	get { return (List<CategoryModel>)GetValue(InitialQuizStatsProperty); }
    	set {
    		if (object.Equals(InitialQuizStats, value))
    			return;
    		SetValue(InitialQuizStatsProperty, value);
    		OnPropertyChanged(nameof(InitialQuizStats));
    	}
    }
    
    public static readonly BindableProperty IsPremiumProperty = BindableProperty.Create(nameof(IsPremium), typeof(bool), typeof(CoupleBalanceResultsTemplate), false, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);
    
    public bool IsPremium {
    	get { return (bool)GetValue(IsPremiumProperty); }
    	set {
    		// Comparing the unboxed bool means assigning false to a fresh view, whose default is
    		// false, does nothing.
    		if (IsPremium == value)
    			return;
    		SetValue(IsPremiumProperty, value);
    		OnPropertyChanged(nameof(IsPremium));
    	}
    }
    
    public static readonly BindableProperty CategoryToReinforceProperty = BindableProperty.Create(nameof(CategoryToReinforce), typeof(string), typeof(CoupleBalanceResultsTemplate), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);
    
    public string CategoryToReinforce {
    	get { return (string)GetValue(CategoryToReinforceProperty); }
    	set {
    		// Ordinal comparison is case-sensitive, so "a" followed by "A" counts as a change. Two
    		// nulls compare equal, so clearing an already null value is skipped.
    		if (string.Equals(CategoryToReinforce, value, StringComparison.Ordinal))
    			return;
    		SetValue(CategoryToReinforceProperty, value);
    		OnPropertyChanged(nameof(CategoryToReinforce));
    	}
    }
    
    public static readonly BindableProperty IsUsPageProperty = BindableProperty.Create(nameof(IsUsPage), typeof(bool), typeof(CoupleBalanceResultsTemplate), false, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);
    
    public bool IsUsPage {
    	get { return (bool)GetValue(IsUsPageProperty); }
    	set {
    		if (IsUsPage == value)
    			return;
    		SetValue(IsUsPageProperty, value);
    		OnPropertyChanged(nameof(IsUsPage));
    	}
    }
    
    public CoupleBalanceResultsTemplate()
    {
    	// Loads the compiled XAML; the bindable properties can be bound only after this has run.
    	InitializeComponent();
    }
    
    /// <summary>
    /// Setting each command to null goes through the wrapper, so a command that is already null is
    /// left untouched. Categories, stats, flags and the string keep their values.
    /// </summary>
    public void Dispose()
    {
    	this.WhatAreMapsCommand = null;
    	this.CategorySelectedCommand = null;
    	this.MainButtonCommand = null;
    }
}
