/*
 * Encodes battle requests as byte arrays and hands them to the battle client controller. Each
 * public method joins the shared seqId bytes, a precomputed command-number array and its
 * arguments, converted one by one through the BytesOf overload that matches each argument's
 * declared type. Send then adds the length prefix and passes the single array to the controller.
 * The controller is looked up in Start, so requests are meant to be sent only after Start has run.
 */
using System;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Client
{
    /// <summary>
    /// Builds each request as int32 seqId, int16 command number and arguments, and Send prefixes a
    /// 2-byte length.
    /// </summary>
    internal class BattleCommandsSender : ConvergedMonoBehaviour, IBattleCommandsSender
    {
        /// <summary>
        /// Sequence id is always sent as 0.
        /// </summary>
        private readonly byte[] seqIdBytes = BytesOf(0);
        /// <summary>
        /// Command numbers mirror those in BattleCommandsDispatcher.Awake.
        /// </summary>
        private readonly byte[] noop2Bytes = BytesOf((short) 13);
        private readonly byte[] noopBytes = BytesOf((short) 2);
        private readonly byte[] handshakeBytes = BytesOf((short) 1);
        private readonly byte[] statusBytes = BytesOf((short) 5);
        private readonly byte[] clientListBytes = BytesOf((short) 7);
        private readonly byte[] initBytes = BytesOf((short) 18);
        private readonly byte[] getFieldBytes = BytesOf((short) 16);
        private readonly byte[] moveBytes = BytesOf((short) 10);
        private readonly byte[] clientInfoBytes = BytesOf((short) 15);
        private readonly byte[] spellsListBytes = BytesOf((short) 14);
        private readonly byte[] castSpellBytes = BytesOf((short) 11);
        private readonly byte[] turnsLeftBytes = BytesOf((short) 17);
        private readonly byte[] getBotTypeBytes = BytesOf((short) 19);

        /// <summary>
        /// Overloads pick the field width: int and uint 4 bytes, short 2, byte 1, so argument types
        /// define the wire layout.
        /// </summary>
        private static byte[] BytesOf(int value) => BitConverter.GetBytes(value);
        private static byte[] BytesOf(uint value) => BitConverter.GetBytes(value);
        private static byte[] BytesOf(short value) => BitConverter.GetBytes(value);
        
        /// <summary>
        /// A byte argument becomes a one-element array directly, not through BitConverter, so each
        /// coordinate or ability type occupies exactly one byte.
        /// </summary>
        private static byte[] BytesOf(byte value) => new[] { value };
        
        /// <summary>
        /// Holds the battle client controller through its IClientController interface; it stays
        /// null until Start assigns it.
        /// </summary>
        private IClientController clientController;

        private void Start()
        {
            // Until this runs, Send would call SendBytes on a null controller.
            clientController = Convergence.Ask<IBattleClientController>();
        }

        /// <summary>
        /// Length prefix excludes itself; a Move request of 4+2+4+1+1+1+1 = 14 bytes becomes 16 on
        /// the wire. Bodies over 32767 bytes would make the short length negative.
        /// </summary>
        private void Send(byte[] bytes)
        {
            bytes = BytesOf((short)bytes.Length).Concat(bytes).ToArray();
            
            // The whole request, prefix included, goes out in one SendBytes call.
            clientController.SendBytes(bytes);
        }

        public void SendNoop2()
        {
            // Requests without arguments are 6 bytes, the 4-byte seqId plus the 2-byte command
            // number, and 8 once the length is prefixed.
            this.Send(this.seqIdBytes.Concat(this.noop2Bytes).ToArray());
        }

        public void SendNoop()
        {
            this.Send(this.seqIdBytes.Concat(this.noopBytes).ToArray());
        }

        public void SendHandshake(int gameId, int userId, uint authId)
        {
            // The body is 4+2+4+4+4 = 18 bytes; authId uses the uint overload and still takes 4
            // bytes, so the server reads it unsigned from the same width.
            this.Send(this.seqIdBytes.Concat(this.handshakeBytes).Concat(BytesOf(gameId)).Concat(BytesOf(userId)).Concat(BytesOf(authId)).ToArray());
        }

        public void SendStatusRequest()
        {
            this.Send(this.seqIdBytes.Concat(this.statusBytes).ToArray());
        }

        public void SendClientListRequest()
        {
            this.Send(this.seqIdBytes.Concat(this.clientListBytes).ToArray());
        }

        public void SendInit()
        {
            Debug.Log("BCS Sending Init.");
            this.Send(this.seqIdBytes.Concat(this.initBytes).ToArray());
        }

        public void SendGetField()
        {
            this.Send(this.seqIdBytes.Concat(this.getFieldBytes).ToArray());
        }

        public void SendMove(int battleId, byte fromX, byte fromY, byte toX, byte toY)
        {
            // Coordinates are sent one byte each, so they must be within 0..255.
            this.Send(this.seqIdBytes.Concat(this.moveBytes).Concat(BytesOf(battleId)).Concat(BytesOf(fromX))
                .Concat(BytesOf(fromY)).Concat(BytesOf(toX)).Concat(BytesOf(toY)).ToArray());
        }

        /// <summary>
        /// Requests that carry only a userId share this layout: a 10-byte body, 12 bytes sent.
        /// </summary>
        public void SendClientInfoRequest(int userId)
        {
            this.Send(this.seqIdBytes.Concat(this.clientInfoBytes).Concat(BytesOf(userId)).ToArray());
        }

        public void SendGetBotTypeRequest(int userId)
        {
            this.Send(this.seqIdBytes.Concat(this.getBotTypeBytes).Concat(BytesOf(userId)).ToArray());
        }

        public void SendSpellsListRequest(int userId)
        {
            this.Send(this.seqIdBytes.Concat(this.spellsListBytes).Concat(BytesOf(userId)).ToArray());
        }

        public void SendAbilityUsage(int battleId, byte abilityType, int abilityId, short targetFlag, int targetData)
        {
            // abilityType takes 1 byte and targetFlag 2, so the body is 4+2+4+1+4+2+4 = 21 bytes
            // and 23 with the prefix; the order of the Concat calls is the field order the server
            // reads.
            this.Send(this.seqIdBytes.Concat(this.castSpellBytes).Concat(BytesOf(battleId)).Concat(BytesOf(abilityType))
                .Concat(BytesOf(abilityId)).Concat(BytesOf(targetFlag)).Concat(BytesOf(targetData)).ToArray());
        }
        
        public void SendTurnsLeftRequest(int userId)
        {
            this.Send(this.seqIdBytes.Concat(this.turnsLeftBytes).Concat(BytesOf(userId)).ToArray());
        }
    }
}
