using System.Collections.Generic;

/// <summary>
///   Defines the functions that are exposed for Pathfinding on a Graph.
///   You are on your own to implement this Interface if you ditch the default Pathfinding script.
/// </summary>
public interface IWMG_Path_Finding
{
		/// <summary>
		///   Iterates over a tree for the shortest path between a fromNode and a toNode.
		/// </summary>
		List<WMG_Link> FindShortestPathBetweenNodes (WMG_Node fromNode, WMG_Node toNode);

		/// <summary>
		/// Weighted counterpart of the method above. An implementer must provide both.
		/// </summary>
		List<WMG_Link> FindShortestPathBetweenNodesWeighted (WMG_Node fromNode, WMG_Node toNode, bool includeRadii);
}
