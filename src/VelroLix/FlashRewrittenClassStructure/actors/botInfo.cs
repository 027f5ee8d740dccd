/*
 * Holds a bot's numeric id and a url string; dispose has no body.
 */
using FlashSubstitutes;

namespace VelroLix.FlashRewrittenClassStructure.actors
{
    public class BotInfo
    {
        public int id;
        public string url;

        public void dispose()
        {
        }
    }
}
