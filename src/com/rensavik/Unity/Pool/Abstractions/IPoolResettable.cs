/*
 * Gives an object a single ResetByPool method for pool code to call.
 */
namespace com.rensavik.Unity.Pool.Abstractions
{
    public interface IPoolResettable
    {
        public void ResetByPool();
    }
}
