/*
 * Path anchored to two guard points. At start it draws one line from startPoint through every node
 * to endPoint. In the editor it adds yellow gizmo segments joining the end nodes to those points.
 */
using UnityEngine;
using System.Collections.Generic;
public class NetworkedPath : Path {
	public GuardPoint startPoint;
	public GuardPoint endPoint;

	public void Start() {
		
		List<Vector3> vectorLineNodes = new List<Vector3>();
		
		vectorLineNodes.Add(this.startPoint.transform.position);
		vectorLineNodes.AddRange(this.nodes);
		vectorLineNodes.Add(this.endPoint.transform.position);
		
		VectorLine myLine = new VectorLine("Path", 
		                                   vectorLineNodes.ToArray(), Color.white, 
		                                   PrefabManager.getPrefabManager().humanPathMaterial, 14.0f, LineType.Continuous);
		        
		Vector.DrawLine(myLine);
		Vector.SetTextureScale(myLine, 1);
	}
	
	// We need to see them in the editor
	public override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
		Gizmos.color = Color.yellow;
		if(this.startPoint)
		{
			// Reads nodes[0] and the last node, so the path needs at least one node here.
			Gizmos.DrawLine(nodes[0], this.startPoint.transform.position);
		}
		if(this.endPoint)
		{
			Gizmos.DrawLine(nodes[nodes.Count-1], this.endPoint.transform.position);
		}
	}
}
