/*
 * Battle event data with no fields, marking game over.
 */
namespace Prividex.Code.Common.Data.Battle.EventDatas
{
    public class GameOverEventData : AbstractEventData
    {
      
    }
}
