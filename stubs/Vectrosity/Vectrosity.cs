// Stand-in for the Vectrosity line library (only its namespace is imported by the game).
namespace Vectrosity
{
	public class VectorLine
	{
	}
}
