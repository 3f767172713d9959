/*
 * Supplies the game's starting settings as a single read-only instance. The game state is never
 * assigned, so it is the default value of GameState, the enum's zero member.
 */
namespace PhysXTanks.Settings
{
    class DefaultSettings
    {
        private static readonly DefaultSettings instance = new DefaultSettings();
        private readonly GameState gameState;
        private DefaultSettings()
        { }

        public static DefaultSettings Instance
        {
            get
            {
                return DefaultSettings.instance;
            }
        }

        public GameState GameState
        {
            get
            {
                return this.gameState;
            }
        }
    }
}
