/*
 * Turns one raw command answer from the server into an event whose type is the command's name. The
 * data array holds, in order: packet id, last packet id, command id, status, raw argument bytes
 * and a send timestamp. The name comes from the Protocol table for the command id, and arguments
 * are decoded only when the status marks success. With null data only the fallback type is set,
 * which is how ServerEmulator builds its answers before filling in the fields itself.
 */
namespace VelroLix.FlashRewrittenClassStructure.net
{
    using FlashSubstitutes.flash.events;
    using FlashSubstitutes.flash.utils;
    using FlashSubstitutes;
    using System;
    using System.Runtime.CompilerServices;

    public class ServerCommandEvent : FlashEvent
    {
        /// <summary>
        /// Not set by the constructor, so it stays 0 unless assigned afterwards.
        /// </summary>
        public int RequestId;

        public int PacketId;

        public int LastPacketId;

        public int CommandId;

        public string Name;

        public int Status;

        public int Delay;

        public FlashArray Args;

        public FlashByteArray ArgsRaw;

        public bool IsSuccess
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                // Only status 1 counts as success; every other status, including 0, is an error.
                return this.Status == 1;
            }
        }
        public bool IsError
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                return !this.IsSuccess;
            }
        }
        public ServerCommandEvent(FlashArray data, string type = null)
        {
            if (data != null)
            {
                long currentTime = new FlashDate().getTime();
                this.PacketId = Convert.ToInt32(data[0]);
                this.LastPacketId = Convert.ToInt32(data[1]);
                this.CommandId = Convert.ToInt32(data[2]);
                this.Name = Protocol.GetCommandInfo(this.CommandId).name;
                this.Status = Convert.ToInt32(data[3]);
                this.ArgsRaw = (FlashByteArray)data[4];
                if (this.IsSuccess)
                {
                    // Decoding uses the command's argsIn layout from Protocol, so the bytes must
                    // match that table.
                    this.Args = CommandDataParser.Parse(this.ArgsRaw, Protocol.GetCommandInfo(this.CommandId).argsIn, this.CommandId);
                }
                else
                {
                    // For this one status and command pair, Args holds a single short 0; any other
                    // failure leaves Args null.
                    if (this.Status == 6 && this.CommandId == 14)
                    {
                        this.Args = new FlashArray {
                            (short)0
                        };
                    }
                }
                // Delay is local time minus the sender's timestamp, in FlashDate.getTime units:
                // now 5000 and stamp 4800 give 200. A difference outside the int range makes
                // Convert.ToInt32 throw OverflowException.
                this.Delay = Convert.ToInt32(currentTime - Convert.ToInt64(data[5]));
            }
            // Name takes priority over type; type is used only when Name is null, as it is with
            // null data.
            this._eventType = this.Name ?? type;
        }

        public override string ToString()
        {
            System.Text.StringBuilder output = new System.Text.StringBuilder("ServerCommandEvent [");
            output.AppendLine("requestId = " + this.RequestId + "; ");
            output.AppendLine("packetId = " + this.PacketId + "; ");
            output.AppendLine("lastPacketId = " + this.LastPacketId + "; ");
            output.AppendLine("commandId = " + this.CommandId + "; ");
            output.AppendLine("name = " + this.Name + "; ");
            output.AppendLine("status = " + this.Status + "; ");
            output.AppendLine("delay = " + this.Delay + "; ");
            output.AppendLine("[");
            // Args is null for most failed commands and for null data, so this loop is skipped in
            // those cases.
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
