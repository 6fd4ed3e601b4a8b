/*
 * Steers a Mover along waypoints and draws the remaining route as a scrolling line. SetPath
 * replaces the route and starts at the nearest node. AddPathNode appends points and starts moving
 * if idle. WalkerMoveComplete advances currentNode as waypoints are reached, and LateUpdate
 * collapses passed points onto the object.
 */
using UnityEngine;
using System.Collections.Generic;

// Helper class to pair with Mover for making objects follow PathEditor's waypoints
// Note:  Assumes object is already placed at its SpawnPoint

public class PathFollower : MonoBehaviour {

	public float maxPathLength { get; set; }
	
	public bool locked { get; set; }
	
	public bool hasPath { get; private set; }

	/// <summary>
	/// Index into currentPath of the waypoint the Mover is heading for.
	/// </summary>
	private int currentNode;
	
	public GameObject destMarker { get; set; }
	
	private VectorLine pathLine;
	
	private List<Vector3> currentPath = new List<Vector3>();

	private float lineThickness = 14;
		
	private void Awake() {
		this.locked = false;
		this.hasPath = false;

		// Two-point placeholder; it is resized to the real route once one exists.
		this.pathLine = new VectorLine("Path", 
			new Vector3[2], Color.white, 
			PrefabManager.getPrefabManager().zombiePathMaterial, 
			this.lineThickness, LineType.Continuous);
	}
		
	void OnDisable() {
	  	if(this != null && this.gameObject != null) {
			this.pathLine.active = false;
		}
	}
	
	void OnDestroy() {
		Vector.DestroyLine(ref this.pathLine);
		
		GameObject.Destroy(this.destMarker);
	}
	
	void LateUpdate () {
		
		if(PauseMenu.isPaused)return;
		
		
		if(this.pathLine.active) {
			if(this.currentNode > 0) {
				for(int i=0; i < this.currentNode; i++) {
					this.currentPath[i] = this.transform.position;
				}
			}
			
			// Resize is skipped until there are two points to join.
			if(this.currentPath.Count >= 2) {
				this.pathLine.Resize(this.currentPath.ToArray());
			}
			
			Vector.DrawLine(this.pathLine);
			
			//Scroll texture
			Vector.SetTextureScale(this.pathLine, 1, (Time.time * -1.4f) % 1.0f);
		}
	}
	
	// Assumes Mover exists
	public void WalkerMoveComplete() {
		if(this.currentPath == null || this.currentPath.Count == 0) {
			return;
		}
		
		// Loops because a fast Mover can pass several waypoints in one frame; it keeps advancing
		// while the next one is reachable within this frame's time.
		while(GetComponent<Mover>().timeToDestination < Time.deltaTime) {
			// Reaching the last node ends the route and notifies any optional receivers.
			if(this.currentNode == this.currentPath.Count - 1) {
				this.currentPath.Clear();
				this.currentNode = 0;
				this.pathLine.active = false;
				this.hasPath = false;
				
				GameObject.Destroy(this.destMarker);
				
				SendMessage("PathFollowerMoveComplete", SendMessageOptions.DontRequireReceiver);
				break;
			}
			
			this.currentNode++;
			
			GetComponent<Mover>().SetDestination(this.currentPath[this.currentNode]);
		}
		
	}
	
	public void SetPath(Vector3[] newPath, bool drawPath) {
				
		if(this.locked || !this.enabled) {
			return;
		}
		
		if(TweakableData.getTweakableData().zombieIdleBehavior == TweakableData.ZombieIdleBehaviorType.Wander &&
		   this.GetComponent<Wanderer>() != null) {
			this.GetComponent<Wanderer>().enabled = false;
		}
		
		this.pathLine.active = false;
		
		if(newPath == null) {
			this.currentPath.Clear();
			this.hasPath = false;
			return;
		}
		
		this.currentPath = new List<Vector3>(newPath);
		
		this.hasPath = true;
		
		float bestMag = float.PositiveInfinity;
		
		// Starts at the node nearest the object; on a tie the earlier index wins.
		for (int i = 0; i < newPath.Length; i++) {
			float dist = Vector3.Distance(this.transform.position, this.currentPath[i]);
			
			if(dist < bestMag) {
				bestMag = dist;
				this.currentNode = i;
			}
		}
		
		// When the nearest node is the final one, a closed loop (ends under 2 units apart)
		// restarts at node 0. If the object already stands on the end (under 0.1), there is
		// nowhere left to go.
		if(currentNode == newPath.Length-1)
		{
			if(Vector3.Distance(newPath[0], newPath[newPath.Length-1]) < 2)
			{
				currentNode = 0;
			}
			else if(bestMag < .1f)
			{
				this.hasPath = false;
				return;
			}
		}
		
		GetComponent<Mover>().SetDestination(this.currentPath[this.currentNode]);
		
		if(drawPath) {
			this.pathLine.Resize(this.currentPath.ToArray());
			this.pathLine.active = true;
		}
	}
	
	public bool AddPathNode(Vector3 newNode) {
		
		this.hasPath = true;
		
		float currPathLength;
		
		if(this.currentPath.Count < 2) {
			currPathLength = 0f;
		} else {
			currPathLength = iTween.PathLength(this.currentPath.ToArray());
		}
		
		// The length is checked before appending, so one node can push the route past
		// maxPathLength; zero or less means no limit.
		if(this.maxPathLength > 0f && currPathLength > this.maxPathLength) {
			return false;
		}

		this.currentPath.Add(newNode);
		
		// An inactive line means the object was idle, so movement starts from the first node.
		if(!this.pathLine.active) {
			this.currentNode = 0;
			this.GetComponent<Mover>().SetDestination(this.currentPath[this.currentNode]);
			this.pathLine.active = true;
			
			SendMessage("PathStarted", SendMessageOptions.DontRequireReceiver);
		}
		
		if(this.currentPath.Count >= 2) {
			this.pathLine.Resize(this.currentPath.ToArray());
		}
		
		return true;
	}
	
}
