/*
 * Holds the game state shared by the input manager and the camera as a single process-wide
 * instance. The state starts from the value in DefaultSettings and can be changed by any code
 * through the setter.
 */
using PhysXTanks.Settings;

namespace PhysXTanks
{
    class CurrentState
    {
        /// <summary>
        /// Created when the class is first used, which reads DefaultSettings at that moment.
        /// </summary>
        private static readonly CurrentState instance = new CurrentState();
        private GameState gameState;

        private CurrentState()
        {
            this.gameState = DefaultSettings.Instance.GameState;
        }

        public static CurrentState Instance
        {
            get { return CurrentState.instance; }
        }

        public GameState GameState
        {
            get { return this.gameState; }
            set { this.gameState = value; }
        }
    }
}
