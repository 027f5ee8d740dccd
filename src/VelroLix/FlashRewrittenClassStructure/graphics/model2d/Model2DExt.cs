using FlashSubstitutes.flash.display;

namespace VelroLix.FlashRewrittenClassStructure.graphics.model2d
{
    /// <summary>The Flash client's animated 2D figure on the map (an actor's base).</summary>
    public class Model2DExt : FlashSprite
    {
    }
}
