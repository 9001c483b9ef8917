/*
 * Holds the chat service settings as constants: its endpoint, access key and NoaIdentifier value.
 */
namespace velvivan.Libraries.Services.ChatAI;

public class ChatAiConstants
{
    public const string Endpoint = "https://chat-resource.example/";
    public const string AccessKey = "YOUR_COMMUNICATION_SERVICES_ACCESS_KEY";
    public const string NoaIdentifier = "YOUR_COMMUNICATION_SERVICES_BOT_IDENTIFIER";
}
