/*
 * Lists the animation sequence names that locations actors use: two idle variants and an idle
 * breath, then breath and move sequences for six directions. Each direction is written after a
 * caret as L, R, DL, DR, UL or UR.
 */
using System.Collections.Generic;

namespace Prividex.Code.Modules.Locations.Actors.Abstractions
{
   public static class LocationsActorsAnimationSequences
   {
      public const string Idle1 = "IDLE1";
      public const string Idle2 = "IDLE2";
      public const string IdleBreath = "IDLEBREATH";
      public const string BreathLeft = "BREATH^L";
      public const string BreathRight = "BREATH^R";
      public const string BreathDownLeft = "BREATH^DL";
      public const string BreathDownRight = "BREATH^DR";
      public const string BreathUpLeft = "BREATH^UL";
      public const string BreathUpRight = "BREATH^UR";
      public const string MoveLeft = "MOVE^L";
      public const string MoveRight = "MOVE^R";
      public const string MoveDownLeft = "MOVE^DL";
      public const string MoveDownRight = "MOVE^DR";
      public const string MoveUpLeft = "MOVE^UL";
      public const string MoveUpRight = "MOVE^UR";

      /// <summary>
      /// Builds a new array on each call, so callers cannot change a shared list; the order is
      /// idle, then breath, then move, fifteen names in all.
      /// </summary>
      public static IEnumerable<string> Enumerate()
      {
         return new[]
         {
            Idle1, Idle2, IdleBreath, BreathLeft, BreathRight, BreathDownLeft, BreathDownRight, BreathUpLeft,
            BreathUpRight, MoveLeft, MoveRight, MoveDownLeft, MoveDownRight, MoveUpLeft, MoveUpRight
         };
      }
   }
}
