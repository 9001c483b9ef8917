// Stand-in for the HTTP response under an Azure.Core Response<T>: the in-process service answers without HTTP.
using System.Diagnostics.CodeAnalysis;
using Azure.Core;

namespace Azure.Communication;

internal class StandInResponse : Response
{
    private StandInResponse(int status)
    {
        Status = status;
    }

    internal static Response Create(int status = 200) => new StandInResponse(status);

    internal static Response<T> FromValue<T>(T value, int status = 200) => Response.FromValue(value, Create(status));

    public override int Status { get; }
    public override string ReasonPhrase => string.Empty;
    public override Stream ContentStream { get; set; }
    public override string ClientRequestId { get; set; } = Guid.NewGuid().ToString();

    public override void Dispose()
    {
    }

    protected override bool ContainsHeader(string name) => false;

    /// <summary>
    /// Every header lookup fails here, whereas an SDK response carries the headers the service
    /// sent.
    /// </summary>
    protected override IEnumerable<HttpHeader> EnumerateHeaders() => [];

    protected override bool TryGetHeader(string name, [NotNullWhen(true)] out string value)
    {
        value = null;
        return false;
    }

    protected override bool TryGetHeaderValues(string name, [NotNullWhen(true)] out IEnumerable<string> values)
    {
        values = null;
        return false;
    }
}
