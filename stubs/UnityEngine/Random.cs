// Stand-in for UnityEngine.Random: the members the game calls, backed by one shared System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// Seeded by System.Random's parameterless constructor and never reseeded, so runs cannot
        /// be repeated; Unity's Random can be seeded with InitState, which this stub lacks.
        /// </summary>
        private static readonly System.Random generator = new System.Random();
        private static readonly object gate = new object();

        private static double Next01()
        {
            lock (gate)
            {
                return generator.NextDouble();
            }
        }

        // 0 and 1 both included, in steps of 2^-24
        public static float value
        {
            get
            {
                lock (gate)
                {
                    return generator.Next(0, 16777217) / 16777216f;
                }
            }
        }

        // min included, max excluded; with min > max, a value in (max, min]; with min == max, min.
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            lock (gate)
            {
                if (min < max)
                {
                    return (int)(min + (long)(generator.NextDouble() * ((long)max - min)));
                }
                return (int)(min - (long)(generator.NextDouble() * ((long)min - max)));
            }
        }

        // both ends included
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double radius = Math.Sqrt(Next01());
                double angle = Next01() * 2.0 * Math.PI;
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = Next01() * 2.0 - 1.0;
                double angle = Next01() * 2.0 * Math.PI;
                double radius = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)), (float)z);
            }
        }
    }
}
