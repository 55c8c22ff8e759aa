// Declared for the using directives that import it; no type of it is used.
namespace Scripts.Island
{
}
