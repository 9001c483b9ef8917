/*
 * Declares names for template pages, where each constant's value equals its own identifier through
 * nameof.
 */
namespace velvivan.Models.Templates;

public abstract class TemplateTypes
{
    public const string AvatarsPage = $"{nameof(AvatarsPage)}";
    
    public const string BlursPage = $"{nameof(BlursPage)}";
    
    public const string LabelsPage = $"{nameof(LabelsPage)}";

    public const string EntriesPage = $"{nameof(EntriesPage)}";
}
