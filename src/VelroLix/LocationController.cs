/*
 * Holds a location's id and grid coordinates and fans its own Initialize and Deinitialize out to
 * every other IService component on the same GameObject. It skips itself, which would otherwise
 * recurse. Deinitializing resets the id to 0 and the coordinates to default.
 */
using System;
using UniRx;
using UnityEngine;

namespace VelroLix
{
	public class LocationController : MonoBehaviour, IService
	{
		public IntReactiveProperty       Id              = new IntReactiveProperty();
		public Vector2IntReactiveProperty GridCoordinates = new Vector2IntReactiveProperty();

		public void Initialize(Action onFinishCallback = null, params object[] arguments)
		{
			foreach (var service in GetComponents<IService>())
			{
				if (ReferenceEquals(service, this))
					continue;

				service.Initialize();
			}
		}

		public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
		{
			foreach (var service in GetComponents<IService>())
			{
				if (ReferenceEquals(service, this))
					continue;

				service.Deinitialize();
			}

			Id.Value              = 0;
			GridCoordinates.Value = default;
		}
	}
}
