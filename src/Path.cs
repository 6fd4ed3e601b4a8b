using UnityEngine;
using System.Collections.Generic;

// Returns paths as vector3 arrays in forward and reverse directions.

public class Path : MonoBehaviour {

	public Color pathColor = Color.cyan;
	
	/// <summary>
	/// Starts with two origin points so a new path has something to draw.
	/// </summary>
	public List<Vector3> nodes = new List<Vector3>() {
		Vector3.zero,
		Vector3.zero
	};
	
	public int nodeCount = 0;
	
	public bool pathVisible = true;
	
	// We need to see them in the editor
	public virtual void OnDrawGizmos()
	{
		if(nodes.Count > 0) Gizmos.DrawIcon(nodes[0], "path-small.png");
		
		if(pathVisible && nodes.Count > 0)
		{
			// Shows paths in game view
			iTween.DrawLine(this.nodes.ToArray(), this.pathColor);
		}
	}
	
	public Vector3[] ToArray() {
		return this.nodes.ToArray();
	}
	
	public Vector3[] ToReversedArray() {
		// Copies the list before reversing, so nodes keeps its order.
		List<Vector3> retList = this.nodes.GetRange(0, this.nodes.Count);
		
		retList.Reverse();

		return retList.ToArray();
	}
	
}
