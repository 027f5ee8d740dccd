/*
 * Four button kinds; the wheel controller shows one money-bar group per kind.
 */
namespace ZenbeRix.LuckyWheel.Scripts
{
    public enum LuckyWheelButtonType
    {
        Art = 0,
        Gold = 1,
        Crystal = 2,
        Teeth = 3,
    }
}
