using UnityEngine;

namespace DALTETEC.Utils
{
	public static class Overlay
	{
		// Texture-coordinate matrix turning uv by degrees about pivot: uv' = R (uv - pivot) + pivot.
		public static Matrix4x4 RotateAroundPivot(float degrees, Vector2 pivot)
		{
			float a = degrees * Mathf.Deg2Rad;
			float c = Mathf.Cos(a), s = Mathf.Sin(a);
			Matrix4x4 m = Matrix4x4.identity;
			m.m00 = c; m.m01 = -s; m.m03 = pivot.x - c * pivot.x + s * pivot.y;
			m.m10 = s; m.m11 = c;  m.m13 = pivot.y - s * pivot.x - c * pivot.y;
			return m;
		}
	}
}
