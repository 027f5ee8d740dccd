using System;
using IActivityView = Prividex.Code.Common.Interfaces.GameScene.YRChattingRT.IActivityView;
using IActorView = Prividex.Code.Common.Interfaces.GameScene.YRChattingRT.IActorView;
using IBuildingView = Prividex.Code.Common.Interfaces.GameScene.YRChattingRT.IBuildingView;
using IThingView = Prividex.Code.Common.Interfaces.GameScene.YRChattingRT.IThingView;

namespace VelroLix
{
	/// <summary>
	/// A serializable slot that holds an IGridObject2D reference for the animators to use to reach
	/// the sprite renderer.
	/// </summary>
	[Serializable]
	public class GridObject2DContainer : IUnifiedContainer<IGridObject2D>
	{
	}
}
