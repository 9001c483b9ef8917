/*
 * Carries one chat entry: its text, the sender's name and avatar, and a ChatDirection value.
 */
namespace velvivan.Models;

using Constants.Enums;

public class ChatModel
{
    public int Id { get; set; }
    public string Value { get; set; }
    public string Avatar { get; set; }
    public string UserName { get; set; }
    public ChatDirectionEnum ChatDirection { get; set; }
}
