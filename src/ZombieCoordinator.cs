/*
 * Turns mouse or multi-touch input into zombie commands. Each frame Update gathers the current
 * contacts as MyTouch records with floor points snapped to the grid. A press on the PathInput
 * layer grabs an object for that finger, and moves add floor points to that finger's swipe. A
 * release, a move off the floor or a swipe longer than the zombie's path limit hands the points to
 * createZombieMove, which deploys an entrance or gives a zombie a tap or a path.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZombieCoordinator : MonoBehaviour {
	
	/// <summary>
	/// Per-finger state indexed by fingerId: the swipe being drawn and the object grabbed at its
	/// start.
	/// </summary>
	private List<MyTouch>[] active_swipes = new List<MyTouch>[11];
	private GameObject[] grabbed_zombies = new GameObject[11];
	private MyTouch[] current_touches;
	
	private List<MyTouch[]> executed_swipes = new List<MyTouch[]>();
	/// <summary>
	/// Fingers whose swipe was already sent before release; their later moves are skipped and their
	/// release only clears the entry.
	/// </summary>
	private List<int> completed_swipes = new List<int>();
	/// <summary>
	/// Mouse input is read only after the first left click, and from then on it fills
	/// current_touches every frame the button is down, unless real touches replace it.
	/// </summary>
	private bool verified_mouse = false;
	
	void Start () {
		
	}
	
	/// <summary>
	/// Copies a Touch and adds the frame time and a grid-snapped floor point; the raycast is
	/// limited to layer mask 256, and floor_found records whether it hit.
	/// </summary>
	private MyTouch copyMyTouch(Touch pass)
	{
		MyTouch new_touch = new MyTouch();
		new_touch.fingerId = pass.fingerId;
		new_touch.position = pass.position;
		new_touch.deltaPosition = pass. deltaPosition;
		new_touch.deltaTime = pass. deltaTime;
		new_touch.tapCount = pass.tapCount;
		new_touch.phase = pass.phase;
		new_touch.time_stamp = Time.time;
		new_touch.touch_ray = Camera.main.ScreenPointToRay(new_touch.position);
		RaycastHit floor_hit;
		new_touch.floor_found = Physics.Raycast(new_touch.touch_ray, out floor_hit, Mathf.Infinity, 256);
		new_touch.floor_position  = SnapVectorToGrid(floor_hit.point);
		return new_touch;
	}
	
	/// <summary>
	/// Builds a touch for the left button as finger 0; the phase checks run from held to pressed to
	/// released, so a later match overrides an earlier one and the press frame counts as Began.
	/// </summary>
	private MyTouch mouseToMyTouch()
	{
		MyTouch new_touch = new MyTouch();
		new_touch.fingerId = 0;
		new_touch.position = Input.mousePosition;
		new_touch.deltaTime = Time.time;
		if (Input.GetMouseButton(0))
		{
			new_touch.phase = TouchPhase.Moved;
		}
		if (Input.GetMouseButtonDown(0))
		{
			new_touch.phase = TouchPhase.Began;
		}
		if (Input.GetMouseButtonUp(0))
		{
			new_touch.phase = TouchPhase.Ended;
		}
		new_touch.time_stamp = Time.time;
		new_touch.touch_ray = Camera.main.ScreenPointToRay(new_touch.position);
		RaycastHit floor_hit;
		new_touch.floor_found = Physics.Raycast(new_touch.touch_ray, out floor_hit, Mathf.Infinity, 256);
		new_touch.floor_position  = SnapVectorToGrid(floor_hit.point);
		return new_touch;
	}
	
	/// <summary>
	/// Rounds x and z to the nearest multiple of gridSpacing by stepping out from zero, keeping y;
	/// a spacing of 0 leaves the point unchanged. For example, with spacing 1 and x = 2.3, x climbs
	/// to 3, and 3 - 2.3 = 0.7 is over 0.5, so it settles at 2.
	/// </summary>
	private Vector3 SnapVectorToGrid(Vector3 v)
	{
		float spacing = TweakableData.getTweakableData().gridSpacing;
		if(spacing == 0f) return v;
		float x = 0f;
		float z = 0f;
		if(v.x > 0)
		{
			while(x < v.x) x += spacing;
	
			if(x - v.x > spacing/2) x-= spacing;
		}
		else
		{
			while(x > v.x) x -= spacing;

			if(v.x - x > spacing/2) x += spacing;
		}
		if(v.z > 0)
		{
			while(z < v.z) z += spacing;

			if(z - v.z > spacing/2) z-= spacing;
		}
		else
		{
			while(z > v.z) z -= spacing;

			if(v.z - z > spacing/2) z += spacing;
		}

		return new Vector3(x, v.y, z);
	}
	
	/// <summary>
	/// Runs before the path logic, and real touches take the place of the mouse record whenever any
	/// are present.
	/// </summary>
	void Update () {
		if(!verified_mouse && Input.GetMouseButtonDown(0)) verified_mouse = true;
		
		if(verified_mouse){
			if (Input.GetMouseButtonUp(0) || Input.GetMouseButton(0) || Input.GetMouseButtonDown(0))
			{
				current_touches = new MyTouch[1];
				current_touches[0] = mouseToMyTouch();
			} else {
				current_touches = null;
			}
		}
		if(Input.touches.Length > 0)
		{
			current_touches = new MyTouch[Input.touches.Length];
			for(int i = 0; i < Input.touches.Length; i++)
			{
				current_touches[i] = copyMyTouch(Input.touches[i]);
			}
		} else if(!verified_mouse){
			current_touches = null;
		}
		
		//adds any new path data
		if(current_touches != null && current_touches.Length > 0)
		{
			for(int i = 0; i < current_touches.Length; i++)
			{
				
				if(current_touches[i].phase == TouchPhase.Began)
				{
					RaycastHit point_hit;
					Physics.Raycast(current_touches[i].touch_ray, out point_hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("PathInput"));
					// A zero hit point counts as no hit; the grabbed object is the parent of the
					// collider that was hit, and the finger's swipe restarts from this touch.
					if(point_hit.point != Vector3.zero) //if we successfully grabbed something
					{
						grabbed_zombies[current_touches[i].fingerId] = point_hit.transform.parent.gameObject;
						if(active_swipes[current_touches[i].fingerId] == null)	active_swipes[current_touches[i].fingerId] = new List<MyTouch>();
						active_swipes[current_touches[i].fingerId].Clear();
						active_swipes[current_touches[i].fingerId].Add(current_touches[i]);
					} else {
						grabbed_zombies[current_touches[i].fingerId] = null;
					}
				}
				
				if(grabbed_zombies[current_touches[i].fingerId] != null)
				{				
					if(current_touches[i].phase == TouchPhase.Moved)
					{
						// A swipe already sent ignores its finger's moves; the other touches go on.
						if(completed_swipes.Contains(current_touches[i].fingerId)) continue;
						if(active_swipes[current_touches[i].fingerId] == null)	active_swipes[current_touches[i].fingerId] = new List<MyTouch>();
						// A move that stays in the same grid cell as the last sample adds nothing.
						if(active_swipes[current_touches[i].fingerId][active_swipes[current_touches[i].fingerId].Count-1].floor_position.x == current_touches[i].floor_position.x && active_swipes[current_touches[i].fingerId][active_swipes[current_touches[i].fingerId].Count-1].floor_position.z == current_touches[i].floor_position.z)
						{
						} else {
							// Dragging off the floor ends the swipe at once with the points
							// gathered so far.
							if(!current_touches[i].floor_found)
							{
								MyTouch[] path = active_swipes[current_touches[i].fingerId].ToArray();
								executed_swipes.Add(path);
								createZombieMove(grabbed_zombies[current_touches[i].fingerId], path);
								completed_swipes.Add(current_touches[i].fingerId);
								
								continue;
							}
							
							Zombie zom = grabbed_zombies[current_touches[i].fingerId].GetComponent<Zombie>();
							if(zom) 
							{
								float zomPathLength = zom.tweakables.zombiePathLength;
								
								MyTouch[] path = active_swipes[current_touches[i].fingerId].ToArray();
								float pathLength = 0;
								for(int j = 1; j < path.Length; j++)
								{
									pathLength += Vector3.Distance(path[j-1].floor_position, path[j].floor_position);
								}
								
								// A zombiePathLength of 0 or less means no limit; otherwise a
								// swipe whose summed segment lengths exceed it is sent as it
								// stands.
								if(zomPathLength > 0 && pathLength > zomPathLength)
								{
									//send what we got so far
									executed_swipes.Add(path);
									createZombieMove(grabbed_zombies[current_touches[i].fingerId], path);
									completed_swipes.Add(current_touches[i].fingerId);
									continue;
								}
							}
							
							active_swipes[current_touches[i].fingerId].Add(current_touches[i]);
							
							List<MyTouch> activeSwipe = active_swipes[current_touches[i].fingerId];
							
							float dTime = activeSwipe[activeSwipe.Count-1].time_stamp - activeSwipe[0].time_stamp;

							float dDist = (activeSwipe[activeSwipe.Count-1].floor_position - activeSwipe[0].floor_position).magnitude;

							// Once the swipe spans more than 0.5 in distance or 0.5 seconds, the
							// zombie's current path is replaced with null while the new one is
							// drawn.
							if(dDist > 0.5f || dTime > 0.5f)
							{
								if(grabbed_zombies[current_touches[i].fingerId].tag.Equals("Zombie"))
								{	
									grabbed_zombies[current_touches[i].fingerId].GetComponent<Zombie>().SetPath(null);
								}
							}
							
						}
					}
					
					//RELEASE
					if(current_touches[i].phase == TouchPhase.Ended || current_touches[i].phase == TouchPhase.Canceled)
					{
						if(completed_swipes.Contains(current_touches[i].fingerId))
						{
							completed_swipes.Remove(current_touches[i].fingerId);
							continue;
						}
						if(active_swipes[current_touches[i].fingerId] == null)	active_swipes[current_touches[i].fingerId] = new List<MyTouch>();

						// A release off the floor has no floor point; the path ends at the last one.
						if(current_touches[i].floor_found) active_swipes[current_touches[i].fingerId].Add(current_touches[i]);

						MyTouch[] path = active_swipes[current_touches[i].fingerId].ToArray();
						executed_swipes.Add(path);
						createZombieMove(grabbed_zombies[current_touches[i].fingerId], path);
					}
				}
			}
		}		
	}
	
	/// <summary>
	/// Converts the swipe to floor points and sends it on. For a zombie, a swipe shorter than 0.5
	/// from first to last point and under 0.5 seconds, such as 0.3 units in 0.2 seconds, counts as
	/// a tap; anything else becomes its path.
	/// </summary>
	public void createZombieMove(GameObject _zombie, MyTouch[] _path)
	{
		//Creates a Vector3 for the zombie path
		Vector3[] path = new Vector3[_path.Length];
		for(int i = 0; i < _path.Length; i++)
		{
			path[i] = _path[i].floor_position;
		}
			
		//checks for swipe or tap
		float dTime = _path[_path.Length-1].time_stamp - _path[0].time_stamp;
		float dDist = (path[path.Length-1] - path[0]).magnitude;
		
		
		// A grabbed object tagged Floor-Entrance gets the points through EntranceArea.Deploy and
		// is never tapped.
		if(_zombie.tag.Equals("Floor-Entrance"))
		{	
			_zombie.GetComponent<EntranceArea>().Deploy(path);
		}
		else
		{
			if(dDist < 0.5f && dTime < 0.5f)
			{
				_zombie.GetComponent<Zombie>().Tapped();
			}
			else
			{
				_zombie.GetComponent<Zombie>().SetPath(path);
			}
		}
	}
		
		
	/// <summary>
	/// Walks up the hierarchy and stops at the root or at the child directly under an object tagged
	/// ZombieContainer.
	/// </summary>
	GameObject getTopParent(GameObject _target)
	{
		GameObject _parent = _target;
		while(_parent.transform.parent != null && !_parent.transform.parent.tag.Equals("ZombieContainer"))
			{
				_parent = _parent.transform.parent.gameObject;
			}
		return _parent;
	}
	
}
/// <summary>
/// One input sample, keeping the Touch fields plus the frame time, the camera ray and its snapped
/// floor hit.
/// </summary>
public class MyTouch
{
	public int fingerId;
	public Vector2 position;
	public Vector2 deltaPosition;
	public float deltaTime;
//temporary fill data
	public int tapCount;
	public TouchPhase phase;

//Existing math data
	public float angle_between_current_points;
	public float change_of_dual_angle;
	public float distance_between_points;
	public float change_in_distance;
//new data
	public float time_stamp;
	public Vector3 floor_position;
	public bool floor_found;
	public Ray touch_ray;
}
