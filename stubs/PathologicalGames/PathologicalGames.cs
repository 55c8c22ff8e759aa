// Stand-in for PathologicalGames' PoolManager (only its namespace is imported by the game).
namespace PathologicalGames
{
	public class PoolManager
	{
	}
}
