/*
 * Declares a contract to show your own or another clan's info, check whether it is open, and close
 * it.
 */
namespace Prividex.Code.Modules.UI.Clans.Abstractions 
{
    public interface IClans
    {
        void ShowMyClanInfo();

        void ShowClanInfo(int clanId);

        bool IsOpen {  get; }
        void Close();
    }
}
