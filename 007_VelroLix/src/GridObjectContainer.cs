using System;
using IActivityView = Prividex.Code.Common.Interfaces.GameScene.YRChattingRT.IActivityView;
using IActorView = Prividex.Code.Common.Interfaces.GameScene.YRChattingRT.IActorView;
using IBuildingView = Prividex.Code.Common.Interfaces.GameScene.YRChattingRT.IBuildingView;
using IGridObject = Prividex.Code.Common.Interfaces.GameScene.YRChattingRT.IGridObject;
using IThingView = Prividex.Code.Common.Interfaces.GameScene.YRChattingRT.IThingView;

namespace VelroLix
{
	/// <summary>
	/// A serializable slot holding a grid object reference typed by the chattingRT interfaces.
	/// </summary>
	[Serializable]
	public class GridObjectContainer : IUnifiedContainer<IGridObject>
	{
		
	}
}
