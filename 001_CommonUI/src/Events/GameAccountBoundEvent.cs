/*
 * Carries one game identifier. The parameterless constructor leaves GameId null until the public
 * field is assigned.
 */
namespace Common.UI.Events
{
    public class GameAccountBoundEvent
    {
        public string GameId;

        public GameAccountBoundEvent() { }

        public GameAccountBoundEvent(string gameId)
        {
            GameId = gameId;
        }
    }
}
