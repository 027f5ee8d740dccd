/*
 * Callbacks that world-map components implement to react to map movement and to cheat-mode icon
 * drags, including drag start and end.
 */
namespace Prividex.Code.Modules.UI.WorldMap {
    public interface IWorldMapMoveResponder {
        void RespondToWorldMapMove();
    }

    public interface IWorldMapIconCheatDragResponder {
        void RespondToWorldMapIconCheatDrag();
    }

    public interface IWorldMapIconCheatDragBeginResponder {
        void RespondToWorldMapIconCheatDragBegin();
    }

    public interface IWorldMapIconCheatDragEndResponder {
        void RespondToWorldMapIconCheatDragEnd();
    }
}
