/*
 * Turns mouse or touch input into paths for units. A press that lands on a PathInput collider
 * picks either a unit that has a PathFollower or that unit's existing destination marker. Dragging
 * across the floor moves the marker through its CharacterController and adds a path node at each
 * step of at least 0.2 units. On release, the zombie is either told it was tapped or unpaused to
 * follow the path. The fields carry this state from frame to frame, and mouseDownLastFrame tells a
 * new press apart from a held one.
 */
using UnityEngine;

public class PathInputManager : MonoBehaviour {
    
    /// <summary>
    /// This is set to null when AddPathNode refuses a node, which stops any more nodes being added
    /// until the button is released.
    /// </summary>
    private GameObject destObject;
    private GameObject objectOnPath;
    private bool mouseDownLastFrame;
    private Vector3 lastPosOnPath;
    private Vector3 initialClickPos;
    private float timeSwipeStarted;
    /// <summary>
    /// Set to true when a press starts on the unit itself, and set to false once the press turns
    /// into a drag or starts on the marker.
    /// </summary>
    private bool isTap;
    void Update()
    {
        // While the game is paused, even a release is ignored, so the held state is kept until
        // play resumes.
        if (PauseMenu.isPaused)
        {
            return;
        }

        if (Input.GetMouseButton(0))
        {
            if (!mouseDownLastFrame)
            {
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("PathInput")))
                {
                    // The collider that is hit must be a child of the unit or marker, because its
                    // parent is taken as the target.
                    GameObject target = hit.transform.parent.gameObject;
                    timeSwipeStarted = Time.time;
                    initialClickPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
                    if (target.GetComponent<PathFollower>())
                    {
                        objectOnPath = target;
                        PathFollower pathFollower = (PathFollower)objectOnPath.GetComponent("PathFollower");
                        // An existing marker is reused, so each unit has at most one.
                        if (pathFollower.destMarker != null)
                        {
                            destObject = pathFollower.destMarker;
                        }
                        else if (objectOnPath != null)
                        {
                            destObject = (GameObject)Instantiate(PrefabManager.getPrefabManager().destMarker, objectOnPath.transform.position, objectOnPath.transform.rotation);
                            pathFollower.destMarker = destObject;
                            destObject.GetComponent<DestinationObject>().objectOnPath = objectOnPath;

                            CharacterController destCC = destObject.GetComponent<CharacterController>();
                            CharacterController zombCC = objectOnPath.GetComponent<CharacterController>();
                            // The marker gets the unit's collider size so that it collides the way
                            // the unit would. Its X child is scaled by radius / 0.5, so a radius
                            // of 0.75 makes it 1.5 times larger.
                            destCC.radius = zombCC.radius;
                            destCC.height = zombCC.height;
                            destCC.center = zombCC.center;
                            destObject.transform.FindChild("X").localScale *= (destCC.radius / 0.5f);
                            if (objectOnPath.GetComponent<Hammer>())
                            {
                                destObject.layer = LayerMask.NameToLayer("HammerDestMarker");
                            }

                        }
                        lastPosOnPath = objectOnPath.transform.position;
                        isTap = true;
                    }
                    else if (target.GetComponent<DestinationObject>())
                    {
                        // Grabbing the marker carries on the current path instead of starting a
                        // tap.
                        objectOnPath = target.GetComponent<DestinationObject>().objectOnPath;
                        destObject = target;
                        lastPosOnPath = destObject.transform.position;
                        isTap = false;
                    }
                    
                    // While a hammer is held, breakables are tinted red. They are set back to gray
                    // on release.
                    if (objectOnPath.GetComponent<Hammer>())
                    {
                        foreach (GameObject breakable in GameObject.FindGameObjectsWithTag("HammerBreakable"))
                        {
                            breakable.renderer.material.color = Color.red;
                        }
                    }
                }
            }
            else
            {
                if (objectOnPath && destObject != null)
                {
                    RaycastHit hit;
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("floor")))
                    {

                        // The distance is measured in viewport units, where 1 is the full width or
                        // height of the screen.
                        float swipeMagnitude = (Camera.main.ScreenToViewportPoint(Input.mousePosition) - initialClickPos).magnitude;
                        float swipeTime = Time.time - timeSwipeStarted;
                        if (isTap)
                        {
                            // A press becomes a drag once it moves more than 0.1 of the screen or
                            // lasts longer than 0.15 s. For example, holding still for 0.2 s
                            // starts a drag. The path then restarts from the unit's current
                            // position while the zombie is paused.
                            if (swipeMagnitude > 0.1f || swipeTime > 0.15f)
                            {
                                objectOnPath.GetComponent<PathFollower>().SetPath(null, true);                  // Clear path
                                objectOnPath.GetComponent<PathFollower>().AddPathNode(objectOnPath.transform.position); // Add current position
                                objectOnPath.GetComponent<Zombie>().Pause();                                    // Pause (to allow un-pausing path node following)
                                destObject.transform.position = objectOnPath.transform.position;                // Match positions
                                isTap = false;      // No longer a tap
                            }
                        }

                        if (!isTap)
                        {
                            Vector3 oldPos = destObject.transform.position;

                            CharacterController destCC = destObject.GetComponent<CharacterController>();
                            Vector3 direction = hit.point - destObject.transform.position;
                            // Clamping y to zero or below means the aim point never lifts the
                            // marker. Move still applies collisions along the way.
                            direction.y = Mathf.Min(direction.y, 0);
                            destCC.Move(direction);
                            // This restores the whole previous position, so a step that climbs is
                            // cancelled in full.
                            if (destObject.transform.position.y > oldPos.y)
                            {
                                destObject.transform.position = oldPos; // Undo height movement
                            }

                            // New nodes are at least 0.2 world units apart.
                            if (Vector3.Distance(destObject.transform.position, lastPosOnPath) > 0.2f)
                            {
                                if (!objectOnPath.GetComponent<PathFollower>().AddPathNode(destObject.transform.position))
                                {
                                    // A refused node ends the drag; the release unpauses the
                                    // zombie on the path drawn so far.
                                    destObject = null;
                                }
                                else
                                {
                                    lastPosOnPath = destObject.transform.position;
                                }
                            }
                        }
                    }
                }
            }
            mouseDownLastFrame = true;
        }
        else
        {
            if (objectOnPath)
            {
                if (isTap)
                {
                    // Stage click event
                    objectOnPath.GetComponent<Zombie>().Tapped();
                }
                else
                {
                    // Unpause path following
                    objectOnPath.GetComponent<Zombie>().Unpause();
                }

                if (objectOnPath.GetComponent<Hammer>())
                {
                    foreach (GameObject breakable in GameObject.FindGameObjectsWithTag("HammerBreakable"))
                    {
                        breakable.renderer.material.color = Color.gray;
                    }
                }
            }
            // These are reset on every frame without a press, including releases that had no
            // target.
            objectOnPath = null;
            destObject = null;
            mouseDownLastFrame = false;
        }
    }
}
