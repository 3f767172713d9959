namespace PhysXTanks
{
	/// <summary>
	/// Represents state of game
	/// </summary>
	public enum GameState
	{
		/// <summary>
		/// Game is in menu
		/// </summary>
		InMenu,

		/// <summary>
		/// Game is running
		/// </summary>
		Running
	}
}
