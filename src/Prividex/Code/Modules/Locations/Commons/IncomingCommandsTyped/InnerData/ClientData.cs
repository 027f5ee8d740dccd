/*
 * Describes one client within a cell: its id, name, articule id, race, level and gender, plus a
 * ClientStatuses value. Compare tests the identity fields and Clone copies every settable field.
 */
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.InnerData
{

    public class ClientData
    {
        public LocationsProtocol.ClientStatuses Status    { get; set; }
        public int                               Id        { get; set; }
        public string                            Name      { get; set; }
        public int                               ArticuleId { get; set; }
        public Races                             Race      { get; set; }

        /// <summary>
        /// The three bot races count as bot races. The value derives from Race, so it is never
        /// stored or cloned.
        /// </summary>
        public bool IsBotRace
        {
            get
            {
                var race = Race;
                return race == Races.BotUnset || race == Races.BotDwarf || race == Races.BotHuman;
            }
        }

        public byte Level { get; set; }
        public byte Gender { get; set; }

        /// <summary>
        /// Status is left out of the test, so the same client marked Add in one message and Delete
        /// in another still compares equal. Both arguments must be non-null.
        /// </summary>
        public static bool Compare(ClientData x, ClientData y)
        {
            return
                x.Id == y.Id                   &&
                x.Name == y.Name               &&
                x.ArticuleId == y.ArticuleId   &&
                x.Race == y.Race               &&
                x.IsBotRace == y.IsBotRace     &&
                x.Level == y.Level             &&
                x.Gender == y.Gender;
        }

        /// <summary>
        /// Copies field by field. The Name string reference is shared, but strings cannot change,
        /// so the copy stays independent of the source.
        /// </summary>
        public static ClientData Clone(ClientData clientData)
        {
            return new ClientData
            {
                Status     = clientData.Status,
                Id         = clientData.Id,
                Name       = clientData.Name,
                ArticuleId = clientData.ArticuleId,
                Race       = clientData.Race,
                Level      = clientData.Level,
                Gender     = clientData.Gender
            };
        }
    }

}
