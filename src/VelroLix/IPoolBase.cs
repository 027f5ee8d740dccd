using System;

namespace VelroLix
{
	/// <summary>
	/// Pool setup entry point with an optional callback.
	/// </summary>
	public interface IPoolBase
	{
		void Initialize( Action callback = null );
	}
}
