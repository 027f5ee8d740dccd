/*
 * Race and gender choices for registration, with Unset as the zero default.
 */
namespace Prividex.Code.Modules.Authentication.Common
{
    public enum RegistrationRaceAndGenderEnum
    {
        Unset = 0,
        DwarfMale = 1,
        DwarfFemale = 2,
        HumanMale = 3,
        HumanFemale = 4,
    }
}
