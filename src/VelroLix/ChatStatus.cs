/*
 * Holds the status block of a chat reply, turning each of its text fields into an integer or flag
 * with `ToInt32`. `ChatModel` reads the message ids, reload delay and cooldown timers from it.
 */
using System;
using VelroLix;

namespace VelroLix
{
    [Serializable]
    public struct ChatStatus
    {
        public int LastGroupMessageId;
        public int LastPrivateMessageId;
        public int LocationId;
        public int ReloadIn;
        public bool MessageWasSent;
        public int Timer;
        public int RaceChatTimer;         

        public ChatStatus(VelroLix.XmlModels.ChatMessages.Status status) {
            LastGroupMessageId = status.Last_grp_id.ToInt32();
            LastPrivateMessageId = status.Last_prv_id.ToInt32();
            LocationId = status.Loc_id.ToInt32();
            ReloadIn = status.Reload_in.ToInt32();
            // Only a value of exactly 1 counts as sent; 0, 2 or any other number gives false.
            MessageWasSent = (status.Message_sent.ToInt32() == 1);
            Timer = status.Timer.ToInt32();
            RaceChatTimer = status.RaceChat.ToInt32();
        }
    }
}
