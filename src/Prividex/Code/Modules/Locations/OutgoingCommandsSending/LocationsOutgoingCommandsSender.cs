/*
 * Builds binary command messages for the locations client and hands them to the client controller.
 * Each message is a four-byte sequence id (zero here), a two-byte command code, then the command's
 * arguments, all in BitConverter's native byte order. Send puts a two-byte length in front of the
 * whole payload. The sender registers itself with the serialized convergence in Awake and fetches
 * the client controller in Start, so commands go out only after Start has run.
 */
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Modules.Locations.Client.Abstractions;
using Prividex.Code.Modules.Locations.OutgoingCommandsSending.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.OutgoingCommandsSending
{
    internal class LocationsOutgoingCommandsSender : MonoBehaviour, ILocationsOutgoingCommandsSender
    {
        [SerializeField] private AbstractConvergence locationsConvergence;
        private ILocationsClientController clientController;
        
        /// <summary>
        /// An int zero, so it is four bytes, shared by every command.
        /// </summary>
        private readonly byte[] seqIdBytes = BytesOf(0);
        // outgoing
        private readonly byte[] noopBytes = BytesOf((short)2);
        private readonly byte[] handshakeBytes = BytesOf((short)1);
        private readonly byte[] statusBytes = BytesOf((short)7);
        private readonly byte[] getLocationMapBytes = BytesOf((short)14);
        private readonly byte[] changeLocationBytes = BytesOf((short)19);
        private readonly byte[] moveBytes = BytesOf((short)12);
        
        private static byte[] BytesOf(int value) => System.BitConverter.GetBytes(value);
        private static byte[] BytesOf(uint value) => System.BitConverter.GetBytes(value);
        private static byte[] BytesOf(short value) => System.BitConverter.GetBytes(value);
        private static byte[] BytesOf(byte value) => new[] { value };
        
        void Awake()
        {
            locationsConvergence.Register(this);
        }

        void Start()
        {
            clientController = locationsConvergence.Ask<ILocationsClientController>();
        }

        void Send(byte[] bytes)
        {
            // The length counts the payload but not the prefix itself: a noop payload of 4 + 2 = 6
            // bytes gets a prefix of 6, so 8 bytes are sent.
            var bytesWithMessageSize = BytesOf((short)bytes.Length).Concat(bytes).ToArray();
            clientController.SendBytes(bytesWithMessageSize);
        }

        public void SendNoop()
        {
            Send(seqIdBytes.Concat(noopBytes).ToArray());
        }

        public void SendHandshake(int userId, uint authId)
        {
            // The payload is 4 + 2 + 4 + 4 + 4 = 18 bytes, ending with a constant int of 1.
            Send(seqIdBytes.Concat(handshakeBytes)
                    .Concat(BytesOf(userId))
                    .Concat(BytesOf(authId))
                    .Concat(BytesOf(1)).ToArray());
        }

        public void RequestStatus()
        {
            Send(seqIdBytes.Concat(statusBytes).ToArray());
        }

        public void RequestLocationMap(int locationId)
        {
            Send(seqIdBytes.Concat(getLocationMapBytes).Concat(BytesOf(locationId)).ToArray());
        }

        public void SendMove(Vector2Int cellInLocation)
        {
            // Each coordinate is cast to one byte, which keeps only its low 8 bits, so an x of 300
            // is sent as 44.
            Send(seqIdBytes.Concat(moveBytes).Concat(BytesOf((byte)cellInLocation.x)).Concat(BytesOf((byte)cellInLocation.y)).ToArray());
        }
        
        public void SendChangeLocation(int locationId, Vector2Int cellInLocation)
        {
            // The payload is 4 + 2 + 4 + 1 + 1 = 12 bytes, with the cell cut to bytes as in
            // SendMove.
            Send(seqIdBytes.Concat(changeLocationBytes).Concat(BytesOf(locationId)).Concat(BytesOf((byte)cellInLocation.x)).Concat(BytesOf((byte)cellInLocation.y)).ToArray());
        }
    }
}
