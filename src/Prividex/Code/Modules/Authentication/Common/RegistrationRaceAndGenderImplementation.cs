using UnityEngine;

namespace Prividex.Code.Modules.Authentication.Common
{
    /// <summary>
    /// Marks a registration character toggle with the race and gender it stands for.
    /// </summary>
    public class RegistrationRaceAndGenderImplementation : MonoBehaviour
    {
        [SerializeField] private RegistrationRaceAndGenderEnum raceAndGender;

        public RegistrationRaceAndGenderEnum RaceAndGender => raceAndGender;
    }
}
