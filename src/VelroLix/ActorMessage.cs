/*
 * Enum of two message kinds, MapUpdate and HeroMovementService.
 */
namespace VelroLix
{
    public enum ActorMessage
    {
        MapUpdate,
        HeroMovementService
    }
}
