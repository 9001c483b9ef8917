// Stand-in for the Azure Communication Services resource's storage: what its identity and chat services hold is kept
// in a file the host names at start (beside its own store), read and written back on each call, so that, as the real
// service's does, it outlives the app's restart.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Azure.Communication;

internal static class ServiceRecord
{
    private static readonly object Gate = new();

    /// <summary>Runs a call on one service's part of the record (named by its type), then keeps the part as the call left it.</summary>
    internal static T Use<TPart, T>(Func<TPart, T> call) where TPart : new()
    {
        var file = (string)AppContext.GetData("Azure.Communication.StoreFile");
        lock (Gate)
        {
            var record = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
            var part = record[typeof(TPart).Name].Deserialize<TPart>() ?? new TPart();
            var result = call(part);
            record[typeof(TPart).Name] = JsonSerializer.SerializeToNode(part);
            File.WriteAllText(file, record.ToJsonString());
            return result;
        }
    }
}
