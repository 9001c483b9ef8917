using velvivan.ViewModels.Card;

namespace velvivan.Views.Cards;

/// <summary>
/// Page to display a card in its entirety, alternative to a dialog view
/// </summary>
public partial class CardDetailPage 
	: ContentPage
{

	/// <summary>
	/// Initializes a new instance of the <see cref="CardDetailPage"/> class.
	/// </summary>
	public CardDetailPage()
	{
		// Loads the XAML layout, whose compiled bindings expect a CardDetailPageViewModel context.
		InitializeComponent();
    }

}
