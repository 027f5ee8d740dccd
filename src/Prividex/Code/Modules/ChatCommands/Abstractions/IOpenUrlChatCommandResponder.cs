/*
 * Contract whose single method takes a string; nothing here checks it, so implementers must handle
 * null or empty.
 */
namespace Prividex.Code.Modules.ChatCommands.Abstractions
{
    public interface IOpenUrlChatCommandResponder
    {
        void RespondToOpenUrlChatCommand(string urlSuffix);
    }
}
