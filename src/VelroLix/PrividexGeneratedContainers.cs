using System;

namespace VelroLix
{
	#pragma warning disable 0649 //Field 'ActorViewBehaviourContainer._instance' is never assigned to, and will always have its default value null
	
	

        /// <summary>
        /// Subscriber containers over IReactiveValueSubscriberInterface for bool, float and int;
        /// the same interface for the other six types is declared further below.
        /// </summary>
        [Serializable]
		public class BoolReactiveValueSubscriberInterfaceContainer : IUnifiedContainer<IReactiveValueSubscriberInterface<bool>>
		{}
        [Serializable]
		public class FloatReactiveValueSubscriberInterfaceContainer : IUnifiedContainer<IReactiveValueSubscriberInterface<float>>
		{}
        [Serializable]
		public class IntReactiveValueSubscriberInterfaceContainer : IUnifiedContainer<IReactiveValueSubscriberInterface<int>>
		{}
        /// <summary>
        /// Stateful publisher containers wrap IStatefulValuePublisherInterface, whereas the
        /// stateless group below wraps IValuePublisherInterface, so a field of one kind cannot hold
        /// the other.
        /// </summary>
        [Serializable]
		public class BoolReactiveStatefulValuePublisherInterfaceContainer : IUnifiedContainer<IStatefulValuePublisherInterface<bool>>
		{}
        [Serializable]
		public class FloatReactiveStatefulValuePublisherInterfaceContainer : IUnifiedContainer<IStatefulValuePublisherInterface<float>>
		{}
        [Serializable]
		public class IntReactiveStatefulValuePublisherInterfaceContainer : IUnifiedContainer<IStatefulValuePublisherInterface<int>>
		{}
        [Serializable]
		public class StringReactiveStatefulValuePublisherInterfaceContainer : IUnifiedContainer<IStatefulValuePublisherInterface<string>>
		{}
        [Serializable]
		public class UintReactiveStatefulValuePublisherInterfaceContainer : IUnifiedContainer<IStatefulValuePublisherInterface<uint>>
		{}
        [Serializable]
		public class Vector2IntReactiveStatefulValuePublisherInterfaceContainer : IUnifiedContainer<IStatefulValuePublisherInterface<UnityEngine.Vector2Int>>
		{}
        [Serializable]
		public class Vector2ReactiveStatefulValuePublisherInterfaceContainer : IUnifiedContainer<IStatefulValuePublisherInterface<UnityEngine.Vector2>>
		{}
        [Serializable]
		public class Vector3IntReactiveStatefulValuePublisherInterfaceContainer : IUnifiedContainer<IStatefulValuePublisherInterface<UnityEngine.Vector3Int>>
		{}
        [Serializable]
		public class Vector3ReactiveStatefulValuePublisherInterfaceContainer : IUnifiedContainer<IStatefulValuePublisherInterface<UnityEngine.Vector3>>
		{}
        /// <summary>
        /// Stateless publisher containers, one per value type, in the same order as the stateful
        /// group: bool, float, int, string, uint, then the four Unity vector types.
        /// </summary>
        [Serializable]
		public class BoolReactiveStatelessValuePublisherInterfaceContainer : IUnifiedContainer<IValuePublisherInterface<bool>>
		{}
        [Serializable]
		public class FloatReactiveStatelessValuePublisherInterfaceContainer : IUnifiedContainer<IValuePublisherInterface<float>>
		{}
        [Serializable]
		public class IntReactiveStatelessValuePublisherInterfaceContainer : IUnifiedContainer<IValuePublisherInterface<int>>
		{}
        [Serializable]
		public class StringReactiveStatelessValuePublisherInterfaceContainer : IUnifiedContainer<IValuePublisherInterface<string>>
		{}
        [Serializable]
		public class UintReactiveStatelessValuePublisherInterfaceContainer : IUnifiedContainer<IValuePublisherInterface<uint>>
		{}
        [Serializable]
		public class Vector2IntReactiveStatelessValuePublisherInterfaceContainer : IUnifiedContainer<IValuePublisherInterface<UnityEngine.Vector2Int>>
		{}
        [Serializable]
		public class Vector2ReactiveStatelessValuePublisherInterfaceContainer : IUnifiedContainer<IValuePublisherInterface<UnityEngine.Vector2>>
		{}
        [Serializable]
		public class Vector3IntReactiveStatelessValuePublisherInterfaceContainer : IUnifiedContainer<IValuePublisherInterface<UnityEngine.Vector3Int>>
		{}
        [Serializable]
		public class Vector3ReactiveStatelessValuePublisherInterfaceContainer : IUnifiedContainer<IValuePublisherInterface<UnityEngine.Vector3>>
		{}
        /// <summary>
        /// The remaining subscriber containers, completing the nine-type set that starts with bool,
        /// float and int at the top.
        /// </summary>
        [Serializable]
		public class StringReactiveValueSubscriberInterfaceContainer : IUnifiedContainer<IReactiveValueSubscriberInterface<string>>
		{}
        [Serializable]
		public class UintReactiveValueSubscriberInterfaceContainer : IUnifiedContainer<IReactiveValueSubscriberInterface<uint>>
		{}
        [Serializable]
		public class Vector2IntReactiveValueSubscriberInterfaceContainer : IUnifiedContainer<IReactiveValueSubscriberInterface<UnityEngine.Vector2Int>>
		{}
        [Serializable]
		public class Vector2ReactiveValueSubscriberInterfaceContainer : IUnifiedContainer<IReactiveValueSubscriberInterface<UnityEngine.Vector2>>
		{}
        [Serializable]
		public class Vector3IntReactiveValueSubscriberInterfaceContainer : IUnifiedContainer<IReactiveValueSubscriberInterface<UnityEngine.Vector3Int>>
		{}
        [Serializable]
		public class Vector3ReactiveValueSubscriberInterfaceContainer : IUnifiedContainer<IReactiveValueSubscriberInterface<UnityEngine.Vector3>>
		{}
}
