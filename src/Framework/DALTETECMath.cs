using UnityEngine;

namespace DALTETEC.Math
{
	/// <summary>
	/// Affine frame: three axes and a position (a 4x4 matrix stored by columns).
	/// </summary>
	public struct DALTETECMatrix4x4
	{
		public Vector3 xAxis;
		public Vector3 yAxis;
		public Vector3 zAxis;
		public Vector3 position;

		public static Vector3 operator *(DALTETECMatrix4x4 m, Vector3 p)
		{
			return m.MultiplyVector(p) + m.position;
		}

		public Vector3 MultiplyVector(Vector3 v)
		{
			return xAxis * v.x + yAxis * v.y + zAxis * v.z;
		}

		// Inverse of an orthonormal frame: the transposed axes and the position brought back through them.
		public DALTETECMatrix4x4 inverseFast
		{
			get
			{
				DALTETECMatrix4x4 r = new DALTETECMatrix4x4();
				r.xAxis = new Vector3(xAxis.x, yAxis.x, zAxis.x);
				r.yAxis = new Vector3(xAxis.y, yAxis.y, zAxis.y);
				r.zAxis = new Vector3(xAxis.z, yAxis.z, zAxis.z);
				r.position = -r.MultiplyVector(position);
				return r;
			}
		}

		public static DALTETECMatrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			DALTETECMatrix4x4 m = new DALTETECMatrix4x4();
			m.xAxis = q * new Vector3(s.x, 0.0f, 0.0f);
			m.yAxis = q * new Vector3(0.0f, s.y, 0.0f);
			m.zAxis = q * new Vector3(0.0f, 0.0f, s.z);
			m.position = pos;
			return m;
		}

		// Rotation of the axes: the one that turns forward onto zAxis with yAxis up.
		public Quaternion rotation
		{
			get { return Quaternion.LookRotation(zAxis, yAxis); }
		}
	}

	public struct DALTETECAngleAxis
	{
		public float angle;
		public Vector3 axis;

		public DALTETECAngleAxis(float angle, Vector3 axis)
		{
			this.angle = angle;
			this.axis = axis;
		}
	}

	public static class DALTETECVector3
	{
		// Angle in degrees between two directions.
		public static float Angle(Vector3 a, Vector3 b)
		{
			return Vector3.Angle(a, b);
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return Vector3.Cross(a, b);
		}
	}

	public static class DALTETECQuaternion
	{
		public static Quaternion AngleAxis(float degrees, Vector3 axis)
		{
			return Quaternion.AngleAxis(degrees, axis);
		}
	}

	public static class DALTETECMath
	{
		// Tolerance for near-zero checks.
		public const float Epsilon = 1e-6f;

		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}
	}

	/// <summary>
	/// Standard easing equations: t time, b begin value, c change, d duration.
	/// </summary>
	public static class DALTETECEasing
	{
		public static float EaseNone(float t, float b, float c, float d)
		{
			return c * t / d + b;
		}

		public static float EaseInQuad(float t, float b, float c, float d)
		{
			t /= d;
			return c * t * t + b;
		}

		public static float EaseOutQuad(float t, float b, float c, float d)
		{
			t /= d;
			return -c * t * (t - 2.0f) + b;
		}

		public static float EaseInOutCubic(float t, float b, float c, float d)
		{
			t /= d * 0.5f;
			if (t < 1.0f)
				return c * 0.5f * t * t * t + b;
			t -= 2.0f;
			return c * 0.5f * (t * t * t + 2.0f) + b;
		}
	}
}

namespace SBS.Math
{
	public static class SBSEasing
	{
		// Standard in-out quadratic easing: t time, b begin value, c change, d duration.
		public static float EaseInOutQuad(float t, float b, float c, float d)
		{
			t /= d * 0.5f;
			if (t < 1.0f)
				return c * 0.5f * t * t + b;
			t -= 1.0f;
			return -c * 0.5f * (t * (t - 2.0f) - 1.0f) + b;
		}
	}
}
