/*
 * Straight-line motion helpers: a constant velocity toward a point, and one frame step that clamps
 * each axis at the target.
 */
using UnityEngine;

public static class Vector3Helper
{
	public static Vector3 GetVelocity(Vector3 origin, Vector3 destination, float speed)
	{
		// Equal points give a zero vector, which callers read as "no move".
		return (destination - origin).normalized * speed;
	}

	public static Vector3 Move(Vector3 current, Vector3 target, Vector3 velocity)
	{
		current += velocity * Time.deltaTime;

		for (int i = 0; i < 3; i++)
		{
			if (velocity[i] > 0f)
			{
				// Each axis stops at the target instead of passing it; e.g. x 0 → 1 at velocity 10
				// with a 0.2 s frame gives 2, clamped to 1. An axis with zero velocity does not
				// move.
				current[i] = current[i] > target[i] ? target[i] : current[i];
			}
			else if (velocity[i] < 0f)
			{
				current[i] = current[i] < target[i] ? target[i] : current[i];
			}
		}

		return current;
	}
}
