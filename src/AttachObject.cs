using UnityEngine;
using System.Linq;

/// <summary>
/// Parents an accessory under a named node of a zombie and applies a per-type offset; Update can
/// later detach it and throw it off as physics debris.
/// </summary>
public class AttachObject : MonoBehaviour
{
    [System.Serializable]
    public class attachTransform
    {
        public Vector3 translate = new Vector3(0,0,0);
        public Vector3 rotate = new Vector3(0,0,0);
        public Vector3 scale = new Vector3(1,1,1);
    };
    
    /// <summary>
    /// One offset set per zombie type; AttachTo picks the entry matching the type name it gets from
    /// ZombieDressUp.GetZombieType.
    /// </summary>
    [System.Serializable]
    public class zombieTransforms
    {
        public attachTransform Creeper;
        public attachTransform Screamer;
        public attachTransform Hammer;
        public attachTransform Lurker;
        public attachTransform Chunker;
        public attachTransform Lunger;
    };
    
    public float delayBeforeDestroy;
    public GameObject parentObj;
    public string attachNode; // Node of target to attach 
    public bool Detach = false;
    public string displaySpriteEnabled;
    public string displaySpriteDisabled;
    public string purchaseID;
	public string KeyName;
	public string KeyDescription;
	
    public zombieTransforms offsets;
	
	
    void Start()
    {
        if (parentObj != null) {
            AttachTo(parentObj);
        }
    }

	/// <summary>
	/// Check if we want to detach this object from it's parent
	/// </summary>
    void Update()
    {
		if (Detach) {
            Detach = false;
            DetachAndDestroy(delayBeforeDestroy);
		}
    }

	/// <summary>
	/// Attaches to a specific child on a parent target.
	/// </summary>
	/// <param name="targetParent">Target parent.</param>
    public void AttachTo(GameObject targetParent)
    {
        parentObj = targetParent;
        /// Attach to target node
        /// Default is to attach to target parent
        Transform attachParent = parentObj.transform;
		// Only a null node skips the search. An empty string still searches, and if no child has
		// that name the root transform is used.
		if (attachNode != null) {
			Transform[] allTransforms = parentObj.GetComponentsInChildren<Transform>();
            
            foreach (Transform trans in allTransforms)
            {
                if (trans.gameObject.name.CompareTo(attachNode) == 0) {
                    attachParent = trans;
                    break;
                }
            }
        }
        
        Vector3 attachTranslate = Vector3.zero;
        Vector3 attachRotDeg = Vector3.zero;
        Vector3 attachScale = Vector3.one;
        
        string zombieType = ZombieDressUp.GetZombieType(targetParent);
        // Any type name not listed here keeps the identity offset: zero translate, zero rotation,
        // unit scale.
        switch (zombieType)
        {
        case "Creeper":
            attachTranslate = offsets.Creeper.translate;
            attachRotDeg = offsets.Creeper.rotate;
            attachScale = offsets.Creeper.scale;
            break;
        case "Screamer":
            attachTranslate = offsets.Screamer.translate;
            attachRotDeg = offsets.Screamer.rotate;
            attachScale = offsets.Screamer.scale;
            break;
        case "Hammer":
            attachTranslate = offsets.Hammer.translate;
            attachRotDeg = offsets.Hammer.rotate;
            attachScale = offsets.Hammer.scale;
            break;
        case "Lurker":
            attachTranslate = offsets.Lurker.translate;
            attachRotDeg = offsets.Lurker.rotate;
            attachScale = offsets.Lurker.scale;
            break;
        case "Chunker":
            attachTranslate = offsets.Chunker.translate;
            attachRotDeg = offsets.Chunker.rotate;
            attachScale = offsets.Chunker.scale;
            break;
        case "Lunger":
            attachTranslate = offsets.Lunger.translate;
            attachRotDeg = offsets.Lunger.rotate;
            attachScale = offsets.Lunger.scale;
            break;
        }

		// Made kinematic before parenting so physics doesn't pull the accessory away from the
		// moving node.
		rigidbody.isKinematic = true;
		
        
        transform.parent = attachParent;
        
        // Set after reparenting, since assigning parent keeps the world pose, so the offsets land
        // relative to the node.
        transform.localPosition = attachTranslate;
        transform.localRotation = Quaternion.Euler(attachRotDeg);
        transform.localScale = attachScale;
        
        // Copying layer and tag makes the accessory match its zombie for layer masks and tag
        // checks, such as the "Zombie" tag BaitBrain tests.
        gameObject.layer = targetParent.layer;
        gameObject.tag = targetParent.tag;
        
        // The collider stays off while attached and is turned back on in DetachAndDestroy.
        GetComponent<BoxCollider>().enabled = false;
    }
    
    /// <summary>
    /// Moves the child GameObject to parented child node on target parent game object.
    /// </summary>
    /// <param name="childObject">Child object.</param>
    /// <param name="parentObject">Parent object.</param>
    /// <param name="node">Node.</param>
    public static void AttachTo(GameObject childObject, GameObject parentObject, string node = null)
    {
        /// Attach to target node
        /// Default is to attach to target parent
        Transform attachParent = parentObject.transform;
        // GetComponentsInChildren includes the parent itself, so a node equal to the parent's own
        // name matches the root.
        if (node != null) {
            Transform[] allTransforms = parentObject.GetComponentsInChildren<Transform>();
            
            foreach (Transform trans in allTransforms)
            {
                if (trans.gameObject.name.CompareTo(node) == 0) {
                    // Position snaps only when the node is found. A missing node leaves the child
                    // where it is and still parents it to the root.
                    childObject.transform.position = trans.position;
                    attachParent = trans;
                    break;
                }
            }
        }
        else {
            childObject.transform.position = attachParent.position;
        }
        childObject.transform.parent = attachParent;
        childObject.layer = parentObject.layer;
        childObject.tag = parentObject.tag;
    }

    /// <summary>
    /// Set the child's position to that of a child on a target.
    /// </summary>
    /// <param name="childObject">GameObject to move.</param>
    /// <param name="parentObject">GameObject that 'node' is a child.</param>
    /// <param name="node">Node.</param>
    public static void MoveTo(GameObject childObject, GameObject parentObject, string node)
    {
        Transform moveTo = parentObject.transform;
        if (node != null) {
            Transform[] allTransforms = parentObject.GetComponentsInChildren<Transform>();
            
            foreach (Transform trans in allTransforms)
            {
                if (trans.gameObject.name.CompareTo(node) == 0) {
                    moveTo = trans;
                    break;
                }
            }
        }
        childObject.transform.position = moveTo.position;
    }

    /// <summary>
    /// Finds a child by name on a parent.
    /// </summary>
    /// <returns>The child, or null if not found.</returns>
    /// <param name="parentObject">Parent object.</param>
    /// <param name="node">Node.</param>
    public static GameObject GetChild(GameObject parentObject, string node)
    {
        Transform gameObjectTransform = null;
        if (node != null) {
            Transform[] allTransforms = parentObject.GetComponentsInChildren<Transform>();
            
            foreach (Transform trans in allTransforms)
            {
                if (trans.gameObject.name.CompareTo(node) == 0) {
                    gameObjectTransform = trans;
                    break;
                }
            }
        }

        // Returns the first match in GetComponentsInChildren order when several children share the
        // name.
        if (gameObjectTransform != null) {
            return gameObjectTransform.gameObject;
        }
        return null;
    }
    
    /// <summary>
    /// Update calls this once when Detach is set, and clears the flag.
    /// </summary>
    public void DetachAndDestroy(float destroyTime)
    {
        transform.parent = null;
        rigidbody.isKinematic = false;
        GetComponent<BoxCollider>().enabled = true;
        // The upward 5 dominates a random offset of length at most 1, so the piece always pops
        // upward. For example, (0.3, -0.8, 0) gives (0.3, 4.2, 0).
        rigidbody.velocity = Random.insideUnitSphere + Vector3.up * 5.0f;
        rigidbody.angularVelocity = Random.onUnitSphere * 15.0f;
        // A zero or negative argument keeps the inspector delay. If both are 0 the object is never
        // destroyed here.
        if (destroyTime > 0f) {
            delayBeforeDestroy = destroyTime;
        }
        
        if (delayBeforeDestroy > 0)
        {
            Object.Destroy(gameObject, delayBeforeDestroy);
        }
    }
}
