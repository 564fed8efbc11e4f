// Stands in for the A* Pathfinding Project's Node and Path, which Assembly-CSharp.cs names only in signatures.
namespace Pathfinding
{
	public class Node
	{
	}

	public class Path
	{
	}
}
