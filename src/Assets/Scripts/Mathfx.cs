/*
 * Static helpers that project a point onto a line or a segment, in 3D and 2D, plus a falloff
 * curve. NearestPoint projects onto the infinite line, while NearestPointStrict clamps the
 * projection between the two ends.
 */
using UnityEngine;

public class Mathfx {

	public static Vector3 NearestPoint(Vector3 lineStart, Vector3 lineEnd, Vector3 point) {
		Vector3 lineDirection = Vector3.Normalize(lineEnd - lineStart);
		// The direction has unit length, so dividing by its squared length leaves the dot product:
		// the distance from lineStart along the line.
		float closestPointLength = Vector3.Dot(point - lineStart, lineDirection) / Vector3.Dot(lineDirection, lineDirection);
		return lineStart + (closestPointLength * lineDirection);
	}
	
	public static Vector2 NearestPoint(Vector2 lineStart, Vector2 lineEnd, Vector2 point) {
		Vector2 lineDirection = Normalize(lineEnd - lineStart);
		float closestPointLength = Vector2.Dot(point - lineStart, lineDirection) / Vector2.Dot(lineDirection, lineDirection);
		return lineStart + (closestPointLength * lineDirection);
	}
	
	public static Vector3 NearestPointStrict(Vector3 lineStart, Vector3 lineEnd, Vector3 point) {
		Vector3 fullDirection = lineEnd - lineStart;
		Vector3 lineDirection = Vector3.Normalize(fullDirection);
		float closestPointLength = Vector3.Dot(point - lineStart, lineDirection) / Vector3.Dot(lineDirection, lineDirection);

		// Example: start (0,0,0), end (2,0,0) and point (5,1,0) give a length of 5, which clamps
		// to 2, so the result is the end point.
		return lineStart + Mathf.Clamp(closestPointLength, 0.0f, Vector3.Magnitude(fullDirection)) * lineDirection;
	}

	public static Vector2 NearestPointStrict(Vector2 lineStart, Vector2 lineEnd, Vector2 point) {
		Vector2 fullDirection = lineEnd - lineStart;
		Vector2 lineDirection = Normalize(fullDirection);
		float closestPointLength = Vector2.Dot(point - lineStart, lineDirection) / Vector2.Dot(lineDirection, lineDirection);
		
		return lineStart + Mathf.Clamp(closestPointLength, 0.0f, fullDirection.magnitude) * lineDirection;
	}
	
	// 归一化Vector2
	public static Vector2 Normalize (Vector2 p) {
		float mag = p.magnitude;
		return p / mag;
	}
	
	// 高斯函数 2D格式
	public static float GaussFalloff (float distance, float inRadius) {
		// At distance 0 this gives 360^-0.01, about 0.94; at a distance equal to inRadius it falls
		// to about 0.0026.
		return Mathf.Clamp01(Mathf.Pow(360, -Mathf.Pow(distance / inRadius, 2.5F) - 0.01F));
	}
	
}
