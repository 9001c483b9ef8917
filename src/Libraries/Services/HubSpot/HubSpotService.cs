/*
 * Sends contacts and events to the HubSpot API through a fresh client from HubSpotClient per
 * request, doing nothing when AppConstants.NoIsPro is true. CreateContact posts a contact built
 * from the user plus any extra data; when HubSpot answers 409 Conflict, the same body is sent as a
 * patch to the contact id taken from the error message. Other responses are not inspected.
 */
using velvivan.Constants;
using velvivan.Libraries.i18n;
using velvivan.Models.User;
using Newtonsoft.Json;
using RestSharp;
using System.Net;

namespace velvivan.Libraries.Services.HubSpot;

public class HubSpotService : IHubSpotService
{
    private const string EventName = "eventName";
    private const string ObjectId = "objectId";
    private const string ObjectType = "objectType";
    private const string Property = "properties";
    
    public async Task CreateContact(UserModel? user, Dictionary<string, object>? data = null)
    {
        if (AppConstants.NoIsPro) return;
        
        var client = HubSpotClient.Create();
        var request = new RestRequest("crm/v3/objects/contacts", Method.Post);
        var properties = new Dictionary<string, object>
        {
            { "email", user?.Email },
            { "firstname", user?.FirstName },
            { "lastname", user?.LastName },
            { "idioma_velvivan", CalculateLanguage(user?.Language) },
            { "estado_suscripcion_actual", CalculatePremiumStatus(user?.IsPremium) }
        };

        if (data != null)
        {
            // Extra entries are added after the user fields; a key that repeats one of them, such
            // as email, makes Dictionary.Add throw.
            foreach (var item in data) properties.Add(item.Key, item.Value);
        }

        var body = new Dictionary<string, object>
        {
            { Property, properties }
        };

        var jsonResult = JsonConvert.SerializeObject(body);
        request.AddParameter("application/json", jsonResult, ParameterType.RequestBody);

        var response = await client.ExecuteAsync(request);

        if (response.StatusCode == HttpStatusCode.Conflict)
        {
            await UpdateContact(body, response.Content);
        }
    }

    public async Task CreateEvent(string eventName)
    {
        if (AppConstants.NoIsPro) return;
        
        var client = HubSpotClient.Create();
        var request = new RestRequest("events/v3/send", Method.Post);
        // objectId and objectType are fixed, so every event is sent against the same object.
        var jsonResult = JsonConvert.SerializeObject(new Dictionary<string, object>()
        {
            { EventName, eventName },
            { ObjectId, "26847748" },
            { ObjectType, "Ticket" }
        });

        request.AddParameter("application/json", jsonResult, ParameterType.RequestBody);

        await client.ExecuteAsync(request);
    }

    private static async Task UpdateContact(Dictionary<string, object> body, string? content)
    {
        if (content == null) return;
        // The id is the trimmed piece between the first and second colon of the error message, so
        // a message ending in 'Existing ID: 123' gives '123'.
        var id = JsonConvert.DeserializeObject<Dictionary<string, object>>(content)?["message"]?.ToString()?.Split(':')[1].Trim();

        var client = HubSpotClient.Create();
        var request = new RestRequest($"crm/v3/objects/contacts/{id}", method: Method.Patch);
        var jsonResult = JsonConvert.SerializeObject(body);
        request.AddParameter("application/json", jsonResult, ParameterType.RequestBody);

        await client.ExecuteAsync(request);
    }
    /// <summary>
    /// Keeps es and en, maps any other code to en, e.g. fr becomes en, and passes null through.
    /// </summary>
    private static string? CalculateLanguage(string? language)
    {
        return language switch
        {
            null => null,
            "es" => language,
            "en" => language,
            _ => "en"
        };
    }

    private static string CalculatePremiumStatus(bool? isPremium)
    {
        // Null and false both give Inactivo; only true gives Activa.
        return (isPremium.HasValue && isPremium.Value) ? "Activa" : "Inactivo";
    }
}
