/*
 * Performs authorization and reports completion by invoking the given handleDone callback.
 */
using System;

namespace Prividex.Code.Common.Abstractions
{
    public interface IAuthorizationElement
    {
        void PerformAuthorization( Action handleDone );
    }
}
