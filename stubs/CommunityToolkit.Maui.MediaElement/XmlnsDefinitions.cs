// Stand-in for CommunityToolkit.Maui.MediaElement: maps the toolkit's XAML namespace URI to MediaElement's namespace.
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
