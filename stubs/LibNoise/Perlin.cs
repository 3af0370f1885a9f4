// Stand-in for libnoise-dotnet's LibNoise.Perlin: fractal (multi-octave) 3D gradient noise, deterministic per seed.
using System;

namespace LibNoise
{
    public class Perlin
    {
        private const double Lacunarity = 2.0;

        // The twelve edge directions of a cube, the gradients of the lattice.
        private static readonly int[,] Gradients =
        {
            { 1, 1, 0 }, { -1, 1, 0 }, { 1, -1, 0 }, { -1, -1, 0 },
            { 1, 0, 1 }, { -1, 0, 1 }, { 1, 0, -1 }, { -1, 0, -1 },
            { 0, 1, 1 }, { 0, -1, 1 }, { 0, 1, -1 }, { 0, -1, -1 },
        };

        private int seed;
        private int[][] permutations = new int[0][];

        public Perlin()
        {
            Frequency = 1.0;
            OctaveCount = 6;
            Persistence = 0.5;
            Seed = 0;
        }

        /// <summary>Scale of the first octave: lattice cells per unit of input.</summary>
        public double Frequency { get; set; }

        /// <summary>Number of octaves summed; each has Lacunarity (2) times the frequency of the last.</summary>
        public int OctaveCount { get; set; }

        /// <summary>Amplitude factor from one octave to the next.</summary>
        public double Persistence { get; set; }

        public int Seed
        {
            get { return seed; }
            set
            {
                seed = value;
                permutations = new int[0][];
            }
        }

        /// <summary>The noise at (x, y, z); about -1..1 for the default settings, 0 on lattice points.</summary>
        public double GetValue(double x, double y, double z)
        {
            x *= Frequency;
            y *= Frequency;
            z *= Frequency;
            double sum = 0.0;
            double amplitude = 1.0;
            for (int octave = 0; octave < OctaveCount; octave++)
            {
                sum += GradientNoise(PermutationFor(octave), x, y, z) * amplitude;
                x *= Lacunarity;
                y *= Lacunarity;
                z *= Lacunarity;
                amplitude *= Persistence;
            }
            return sum;
        }

        // A shuffled 0..255 table, repeated to 512 entries, for each octave (seeded by Seed and the octave).
        private int[] PermutationFor(int octave)
        {
            if (octave >= permutations.Length)
            {
                int[][] grown = new int[octave + 1][];
                Array.Copy(permutations, grown, permutations.Length);
                permutations = grown;
            }
            if (permutations[octave] == null)
            {
                Random random = new Random(unchecked(seed * 1013 + octave * 7919));
                int[] table = new int[512];
                for (int i = 0; i < 256; i++)
                {
                    table[i] = i;
                }
                for (int i = 255; i > 0; i--)
                {
                    int j = random.Next(i + 1);
                    int swap = table[i];
                    table[i] = table[j];
                    table[j] = swap;
                }
                for (int i = 0; i < 256; i++)
                {
                    table[256 + i] = table[i];
                }
                permutations[octave] = table;
            }
            return permutations[octave];
        }

        private static double GradientNoise(int[] perm, double x, double y, double z)
        {
            double fx = Math.Floor(x);
            double fy = Math.Floor(y);
            double fz = Math.Floor(z);
            int ix = (int)((long)fx & 255);
            int iy = (int)((long)fy & 255);
            int iz = (int)((long)fz & 255);
            x -= fx;
            y -= fy;
            z -= fz;
            double u = Fade(x);
            double v = Fade(y);
            double w = Fade(z);

            int a = perm[ix] + iy;
            int aa = perm[a] + iz;
            int ab = perm[a + 1] + iz;
            int b = perm[ix + 1] + iy;
            int ba = perm[b] + iz;
            int bb = perm[b + 1] + iz;

            double x00 = Lerp(u, Dot(perm[aa], x, y, z), Dot(perm[ba], x - 1, y, z));
            double x10 = Lerp(u, Dot(perm[ab], x, y - 1, z), Dot(perm[bb], x - 1, y - 1, z));
            double x01 = Lerp(u, Dot(perm[aa + 1], x, y, z - 1), Dot(perm[ba + 1], x - 1, y, z - 1));
            double x11 = Lerp(u, Dot(perm[ab + 1], x, y - 1, z - 1), Dot(perm[bb + 1], x - 1, y - 1, z - 1));
            return Lerp(w, Lerp(v, x00, x10), Lerp(v, x01, x11));
        }

        // Quintic ease 6t^5 - 15t^4 + 10t^3: smooth value and slope across cell borders.
        private static double Fade(double t)
        {
            return t * t * t * (t * (t * 6 - 15) + 10);
        }

        private static double Lerp(double t, double a, double b)
        {
            return a + t * (b - a);
        }

        private static double Dot(int hash, double x, double y, double z)
        {
            int g = hash % 12;
            return Gradients[g, 0] * x + Gradients[g, 1] * y + Gradients[g, 2] * z;
        }
    }
}
