/*
 * Computes 3-D Perlin noise that is the same for the same point on every call: GetNoise hashes the
 * point's integer cell through a permutation table built once when the type loads, weighs the
 * gradient dot products of the cell's eight corners with Fade and Lerp, and rescales the result.
 * The table is never written after MakePermutation, so calls need no particular order.
 */
using System;

namespace Util
{
    /// <summary>
    /// Smooth 3-D gradient (Perlin) noise: the same point always gives the same value, mapped from
    /// [-1, 1] into [0, 1].
    /// </summary>
    public static class Noise
    {
        // 0..255 shuffled with a fixed seed, then repeated, so that lookups need no wrapping.
        static readonly int[] m_Permutation = MakePermutation();

        static int[] MakePermutation()
        {
            int[] p = new int[512];
            System.Random random = new System.Random(1);
            for (int i = 0; i < 256; ++i)
            {
                p[i] = i;
            }
            for (int i = 255; i > 0; --i)
            {
                // j lies in [0, i], a Fisher-Yates shuffle, and the fixed seed gives the same
                // table and so the same noise on each run of the same runtime.
                int j = random.Next(i + 1);
                int t = p[i];
                p[i] = p[j];
                p[j] = t;
            }
            Array.Copy(p, 0, p, 256, 256);
            return p;
        }

        public static float GetNoise(double x, double y, double z)
        {
            // The & 255 makes the lattice repeat every 256 units; for example, x = -0.5 floors to
            // -1, -1 & 255 gives 255, and x becomes 0.5.
            int X = (int)Math.Floor(x) & 255;
            int Y = (int)Math.Floor(y) & 255;
            int Z = (int)Math.Floor(z) & 255;
            x -= Math.Floor(x);
            y -= Math.Floor(y);
            z -= Math.Floor(z);
            double u = Fade(x);
            double v = Fade(y);
            double w = Fade(z);

            int[] p = m_Permutation;
            // Every index stays below 512: A and AA are at most 255 + 255 = 510, so A + 1 and AA +
            // 1 reach at most 511.
            int A = p[X] + Y, AA = p[A] + Z, AB = p[A + 1] + Z;
            int B = p[X + 1] + Y, BA = p[B] + Z, BB = p[B + 1] + Z;
            double n = Lerp(w, Lerp(v, Lerp(u, Grad(p[AA], x, y, z), Grad(p[BA], x - 1, y, z)),
                                       Lerp(u, Grad(p[AB], x, y - 1, z), Grad(p[BB], x - 1, y - 1, z))),
                               Lerp(v, Lerp(u, Grad(p[AA + 1], x, y, z - 1), Grad(p[BA + 1], x - 1, y, z - 1)),
                                       Lerp(u, Grad(p[AB + 1], x, y - 1, z - 1), Grad(p[BB + 1], x - 1, y - 1, z - 1))));
            // The clamp keeps the result in [0, 1] even if n falls outside [-1, 1].
            return (float)Math.Min(1.0, Math.Max(0.0, (n + 1.0) / 2.0));
        }

        static double Fade(double t)
        {
            // The curve 6t^5 - 15t^4 + 10t^3 maps 0 to 0, 0.5 to 0.5 and 1 to 1, with flat slope
            // and curvature at both ends, so cells join without creases.
            return t * t * t * (t * (t * 6 - 15) + 10);
        }

        static double Lerp(double t, double a, double b)
        {
            return a + t * (b - a);
        }

        // One of twelve gradient directions, picked by the low four bits of the hash.
        static double Grad(int hash, double x, double y, double z)
        {
            int h = hash & 15;
            double u = h < 8 ? x : y;
            // Codes 12 and 14 repeat earlier directions, so sixteen codes cover twelve. For
            // example, h = 5 gives u = x and v = z, and bit 1 negates u, so the result is -x + z.
            double v = h < 4 ? y : (h == 12 || h == 14 ? x : z);
            return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
        }
    }
}
