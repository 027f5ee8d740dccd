/*
 * Carries whichever the emulator produced (a server event, a command answer or a script answer)
 * under a given event type. clone builds a new wrapper around the same three payload references,
 * and dispose clears them.
 */
namespace VelroLix.FlashRewrittenClassStructure.net
{
    using FlashSubstitutes.flash.events;

    public class ServerEmulatorEvent : FlashEvent
    {
        public ServerEventEvent ServerEvent;
        public ServerCommandEvent ServerCommand;
        public ServerScriptEvent ServerScriptEvent;

        public ServerEmulatorEvent(string type, ServerEventEvent serverEvent = null, ServerCommandEvent serverCommand = null, ServerScriptEvent serverScriptEvent = null) : base(type, true, false, null)
        {
            this.ServerEvent = serverEvent;
            this.ServerCommand = serverCommand;
            this.ServerScriptEvent = serverScriptEvent;
        }

        public override FlashEvent clone()
        {
            return new ServerEmulatorEvent(this._eventType, this.ServerEvent, this.ServerCommand, this.ServerScriptEvent);
        }

        public void dispose()
        {
            this.ServerEvent = null;
            this.ServerCommand = null;
            this.ServerScriptEvent = null;
        }
    }
}
