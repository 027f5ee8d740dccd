/*
 * Custom server message holding an int array of parameters, whose reference can be set only in the
 * constructor.
 */
namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage
{
    public class TestMessageData : AbstractCustomServerMessageData
    {
        public int[] Parameters { get; }

        public TestMessageData(int[] parameters)
        {
            Parameters = parameters;
        }
    }
}
