/*
 * Ground-plane helpers that drop height. For example, Distance((0,5,0),(3,0,4)) is 5.
 */
using UnityEngine;

public class VectorXZ
{
	public VectorXZ()
	{
	}

	public static float Distance(Vector3 a, Vector3 b)
	{
		return Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));
	}

	public static Vector3 VectorTo(Vector3 fromVect, Vector3 toVect)
	{
		Vector3 v = toVect - fromVect;
		v.y = 0f;
		return v;
	}

	public static Vector3 RandomPointInCircle(Vector3 center, float radius)
	{
		// The circle offset goes into x and z, while y stays at center.y.
		Vector2 offset = radius * Random.insideUnitCircle;
		Vector3 point = center;
		point.x += offset.x;
		point.z += offset.y;
		return point;
	}
}
