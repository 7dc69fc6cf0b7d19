/*
 * An empty public class with no members, state or behavior.
 */
namespace Obsalin
{
	public class BritetorUserImages
	{
	}
}
