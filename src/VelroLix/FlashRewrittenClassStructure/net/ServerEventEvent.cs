/*
 * Turns one raw event pushed by the server into an event named after the event id's entry in
 * Protocol. The data array holds packet id, last packet id, event id, raw argument bytes and a
 * send timestamp, and the arguments are decoded with the event's args layout from Protocol. Null
 * or empty data, or an id missing from Protocol, leaves Name null, and the fallback type then
 * becomes the event type.
 */
namespace VelroLix.FlashRewrittenClassStructure.net
{
    using FlashSubstitutes.flash.events;
    using FlashSubstitutes.flash.utils;
    using FlashSubstitutes;
    using FlashSubstitutes = global::FlashSubstitutes;
    using System;

    public class ServerEventEvent : FlashEvent
    {
        public int PacketId;
        public int LastPacketId;
        public int EventId;
        public string Name;
        public float Delay;
        public FlashArray Args;

        public ServerEventEvent(FlashArray data, string type = null)
        {
            if (data != null && data.Length != 0)
            {
                long currentTime = new FlashDate().getTime();
                this.PacketId = Convert.ToInt32(data[0]);
                this.LastPacketId = Convert.ToInt32(data[1]);
                this.EventId = Convert.ToInt32(data[2]);
                Protocol.EventsStruct eventInfo = Protocol.GetEventInfo(this.EventId);
                // An unknown id logs an error and leaves Name, Args and Delay at their defaults,
                // while the ids read from data are kept.
                if (!FlashSubstitutes.FlashSubstitutes.IsTrue(eventInfo))
                {
                    TMLogger.instance.error(string.Format("ServerEventEvent: event not defined: {0}", this.EventId));
                }
                else
                {
                    this.Name = Protocol.GetEventInfo(this.EventId).name;
                    // The last argument is 0 here, where ServerCommandEvent passes the command id
                    // instead.
                    this.Args = CommandDataParser.Parse((FlashByteArray)data[3], Protocol.GetEventInfo(this.EventId).args, 0);
                    // The long difference is stored as a float, so no int range limit applies: now
                    // 5000 and stamp 4800 give 200.
                    this.Delay = currentTime - Convert.ToInt64(data[4]);
                }
            }
            this._eventType = this.Name ?? type;
        }

        public override string ToString()
        {
            System.Text.StringBuilder output = new System.Text.StringBuilder("ServerEventEvent [");
            output.AppendLine("packetId = " + this.PacketId + "; ");
            output.AppendLine("lastPacketId = " + this.LastPacketId + "; ");
            output.AppendLine("eventId = " + this.EventId + "; ");
            output.AppendLine("name = " + this.Name + "; ");
            output.AppendLine("delay = " + this.Delay + "; ");
            output.AppendLine("args = [");
            // Args is null when the event was unknown or data was empty, so this loop is skipped then.
            for (int i = 0; this.Args != null && i < this.Args.Length; i++)
            {
                output.Append(this.Args[i]);
                if (i < this.Args.Length - 1)
                {
                    output.Append("; ");
                }
            }
            output.Append("]");
            output.AppendLine("]");
            return output.ToString();
        }
    }
}
