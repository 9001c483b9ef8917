// Stand-in for Azure.Communication.Common: the identifiers of chat users.
namespace Azure.Communication;

public abstract class CommunicationIdentifier
{
}

public class CommunicationUserIdentifier : CommunicationIdentifier
{
    public CommunicationUserIdentifier(string id)
    {
        Id = id;
    }

    public string Id { get; }

    public override string ToString() => Id;
}
