// Stand-in for the Perlin noise helper: smooth 3-D gradient noise in [-1, 1] from a shuffled permutation table.
using System;

public class Perlin
{
	// The 12 edge directions of a cube, as x, y, z triples.
	static readonly int[] grads = { 1,1,0, -1,1,0, 1,-1,0, -1,-1,0, 1,0,1, -1,0,1, 1,0,-1, -1,0,-1, 0,1,1, 0,-1,1, 0,1,-1, 0,-1,-1 };
	int[] perm = new int[512];

	public Perlin ()
	{
		var rnd = new Random(12345);
		for (int i = 0; i < 256; i++) perm[i] = i;
		for (int i = 255; i > 0; i--) { int j = rnd.Next(i + 1), t = perm[i]; perm[i] = perm[j]; perm[j] = t; }
		for (int i = 0; i < 256; i++) perm[i + 256] = perm[i];
	}

	// Each corner of the unit cell holding the point gives a gradient; their dot products with the
	// offset to the point are blended with a smooth (6t^5 - 15t^4 + 10t^3) weight per axis.
	public float Noise (float x, float y, float z)
	{
		int cx = (int)Math.Floor(x), cy = (int)Math.Floor(y), cz = (int)Math.Floor(z);
		float fx = x - cx, fy = y - cy, fz = z - cz;
		float u = Fade(fx), v = Fade(fy), w = Fade(fz), sum = 0f;
		cx &= 255; cy &= 255; cz &= 255;
		for (int c = 0; c < 8; c++)
		{
			int dx = c & 1, dy = (c >> 1) & 1, dz = c >> 2;
			int g = perm[perm[perm[cx + dx] + cy + dy] + cz + dz] % 12 * 3;
			float dot = grads[g] * (fx - dx) + grads[g + 1] * (fy - dy) + grads[g + 2] * (fz - dz);
			sum += dot * (dx == 1 ? u : 1f - u) * (dy == 1 ? v : 1f - v) * (dz == 1 ? w : 1f - w);
		}
		return Math.Clamp(sum, -1f, 1f);
	}

	static float Fade (float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }
}
