/*
 * Actor model built on Model2DExt that holds an ActorInfo, a moving flag only this assembly can
 * set, a move-complete event name and two offset constants of 10.
 */
using FlashSubstitutes.flash.display;
using FlashSubstitutes.flash.events;
using FlashSubstitutes.flash.geom;
using FlashSubstitutes.flash.utils;
using VelroLix.FlashRewrittenClassStructure.ui;
using VelroLix.FlashRewrittenClassStructure.utils;
using VelroLix.FlashRewrittenClassStructure.graphics.model2d;

namespace VelroLix.FlashRewrittenClassStructure.actors {
	public class Actor : Model2DExt{
		public ActorInfo Info;
		public bool isMoving { get; internal set; }
		public const string EventMoveComplete = "eventMoveComplete";
		public const int WhenPlayerNearContentDx = 10;
		public const int WhenPlayerNearContentDy = 10;
	}
}
