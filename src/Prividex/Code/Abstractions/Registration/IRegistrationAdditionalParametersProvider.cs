/*
 * Declares a contract for supplying extra string key-value pairs as registration parameters.
 */
using System.Collections.Generic;

namespace Prividex.Code.Abstractions.Registration
{
    public interface IRegistrationAdditionalParametersProvider
    {
        Dictionary<string, string> GetAdditionalRegistrationParameters();
    }
}
