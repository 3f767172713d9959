/*
 * Entry point: creates the game, stores the command-line arguments, then runs it.
 */
namespace PhysXTanks
{
	static class Program
	{
		static void Main(string[] args)
		{  
			using (var game = new Game1())
			{
				// Assigned statically after construction but before Run starts the game loop.
				Game1.Parameters = args;
				game.Run();
			}
		}
	}
}
