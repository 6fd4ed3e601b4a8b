using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class DynamicVisionCone : MonoBehaviour
{
	public float radius { get; set; }
	public float firingArc { get; set; }
	Transform eyes;
	List<Vector3> vertices = new List<Vector3>();
	List<Vector2> uv = new List<Vector2>();
	List<int> triangles = new List<int>();

	void Start()
	{
		// Expects the parent to have a child named "eyes"; it is resolved once here.
		eyes = transform.parent.FindChild( "eyes" );
	}
	
	void LateUpdate()
	{
		// The mesh is rebuilt every frame because walls and the owner move; the lists are reused
		// to avoid per-frame allocation.
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();

		vertices.Clear();
		uv.Clear();
		triangles.Clear();
		
		// Center at eyes
		vertices.Add( Vector3.zero );
		uv.Add( Vector2.zero );
		
		// Fan out a vertex about every 2 degrees
		for ( float currSlice = -1.0f * firingArc; currSlice <= firingArc; currSlice += 2.0f )
		{
			Quaternion dirRot = Quaternion.identity;
			dirRot.eulerAngles = new Vector3( 0.0f, currSlice, 0.0f );
			Vector3 localRayEnd = dirRot * ( radius * Vector3.forward );
			
			// Cast worldspace ray up to radius if we don't find anything.
			// Cut down the vertex if we find something.
			RaycastHit rayHit;
            if ( Physics.Linecast( eyes.position,
			               eyes.TransformPoint( localRayEnd ),
			               out rayHit,
			               1 << LayerMask.NameToLayer( "wall" ) ) )
            {
                // We're going to assume no ray is perfectly parallel to the ground, and we got just
                // one hit. Means we don't have to check against the local ground plane.
                // Technically? This isn't quite true, a walker could walk on the tilted sides of things
                // hmm... could check distance against the max, however, maybe a dot product check...

                Vector3 hitVertex = eyes.InverseTransformPoint(rayHit.point);
                vertices.Add( hitVertex );
                float fracRadialComponent = hitVertex.magnitude / radius;
                uv.Add( new Vector2( 0.0f, fracRadialComponent ) );
            } else {
				vertices.Add( localRayEnd );
                uv.Add( new Vector2( 0.0f, 1.01f ) );
			}
		}
		
		// Triangulate!
		for ( int i = 2; i < vertices.Count; ++i )
		{
			triangles.Add( 0 );
			triangles.Add( i - 1 );
			triangles.Add( i );
		}
		
		// Convert to mesh!
		mesh.vertices = vertices.ToArray();
		mesh.uv = uv.ToArray();
		// Vertices are assigned before triangles, so the indices are always in range when they are
		// set.
		mesh.triangles = triangles.ToArray();
		
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
	}
}
