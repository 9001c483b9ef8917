// Stand-in for CommunityToolkit.Maui.ApplicationModel.Badge: the number on the app icon; the count set is kept for the host to read.
namespace CommunityToolkit.Maui.ApplicationModel;

public interface IBadge
{
    void SetCount(uint count);
}

public static class Badge
{
    public static IBadge Default { get; } = new BadgeImplementation();
}

public class BadgeImplementation : IBadge
{
    public uint Count { get; private set; }

    public void SetCount(uint count) => Count = count;
}
