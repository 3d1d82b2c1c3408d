using UnityEngine;

public struct Position
{
	public int x;			// X-position
	public int y;			// Y-position

	// Constructor
	public Position(int x, int y) {this.x = x; this.y = y;}
}

public struct Gauge
{
	public int current;		// Current value
	public int max;			// MAX value

	// Constructor
	public Gauge(int max)	{current = this.max = max;}
}
