using System;
using UnityEngine;

namespace VelroLix
{
	/// <summary>
	/// Интерфейс, отвечающий за получение события о ПОЛУЧЕНИИ группой подписчиков значения, которое уже ОПУБЛИКОВАЛИ
	/// (не ждем обработки, только публикация, просто собираем обратный callback)
	/// <see cref="VelroLix.SingleMultipleValueSource"/>
	/// <see cref="VelroLix.PublishersChainParallelSource"/>
	/// </summary>
	public interface IMultipleValueSourcePublisherInterface
	{
		/// <summary>
		/// Callback raised after every subscriber has been published to.
		/// </summary>
		Action AllPublished { get; }
	}
}
