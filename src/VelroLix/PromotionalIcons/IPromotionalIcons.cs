namespace VelroLix.PromotionalIcons
{
    /// <summary>
    /// The promo icons' loader: reloads the icons at once and starts its period again.
    /// </summary>
    public interface IPromotionalIcons
    {
        void ForseUpdate();
    }
}
