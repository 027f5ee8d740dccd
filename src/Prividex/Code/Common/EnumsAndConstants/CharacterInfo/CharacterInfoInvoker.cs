/*
 * Only two distinct values exist. Every alias equals TopPanelButton (0) or InfoButton (1), so
 * ToString may print any alias.
 */
namespace Prividex.Code.Common.EnumsAndConstants.CharacterInfo
{
    public enum CharacterInfoInvoker
    {
        TopPanelButton,
        InfoButton,
        PlayerInfoButton = TopPanelButton,
        Top = TopPanelButton,
        Chat = InfoButton,
        FromChat = InfoButton,
    }
}
