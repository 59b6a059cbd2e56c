/*
 * Collects static helpers for Unity vectors, colours, rects and bounds: Bezier evaluation,
 * unclamped lerps, clamps and inclusive range tests, culture-independent vector text conversion,
 * and 2D segment intersection. Most overloads that accept unordered bounds sort them with Min and
 * Max first. The Vector3 overload of Between does not sort its bounds. Every
 * CheckLinesIntersection overload funnels into one private routine that works in the x/y plane.
 */
using UnityEngine;
using System.Linq;
using AE;

namespace AE {
    public static class Mathg
    {
		/// <summary>
		/// Evaluates a Bezier curve of degree points.Length-1 as a Bernstein sum. An empty array
		/// returns zero. At t=0, Pow(0,0) is 1, so the result is points[0].
		/// </summary>
		public static Vector3 Bezier(Vector3[] points, float t) {
			Vector3 result = Vector3.zero;
			
			int grade = points.Length;
			float coeff = 1f;
			for (int i = 0; i < grade; i++) {
				result += coeff * Mathf.Pow(1f - t, grade - i - 1) * Mathf.Pow(t, i) * points[i];
				// This steps the binomial coefficient from C(n-1,i) to C(n-1,i+1). For three
				// points it yields 1, 2, 1.
				coeff = coeff * (grade - 1 - i) / (i + 1);
			}

			return result;
		}

		/// <summary>
		/// An extension method that returns a copy of the colour with only its alpha replaced.
		/// </summary>
		public static Color ColorA(this Color c, float a) {
			return new Color(c.r, c.g, c.b, a);
		}

		public static string Vector3ToString(Vector3 v) {
			// The invariant culture keeps the decimal point a dot, so the commas stay unambiguous
			// as separators and the text round-trips through Vector3FromString.
			return System.String.Join(",", new string[] { v.x.ToString(System.Globalization.CultureInfo.InvariantCulture), v.y.ToString(System.Globalization.CultureInfo.InvariantCulture), v.z.ToString(System.Globalization.CultureInfo.InvariantCulture) });
		}

		public static Vector3 Vector3FromString(this string sv) {
			// Empty entries are dropped. Fewer than three values throws IndexOutOfRangeException,
			// and non-numeric text makes float.Parse throw.
			string[] values = sv.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
			return new Vector3(float.Parse(values[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(values[2], System.Globalization.CultureInfo.InvariantCulture));
		}

        public static Vector3 Multiply(Vector3 v1, Vector3 v2) {
            return new Vector3(v1.x * v2.x, v1.y * v2.y, v1.z * v2.z);
        }

        public static Vector2 Multiply(Vector2 v1, Vector2 v2) {
            return new Vector2(v1.x * v2.x, v1.y * v2.y);
        }

        /// <summary>
        /// Check if vector is between components of other two vectors
        /// </summary>
		public static bool Between(Vector3 val, Vector3 min, Vector3 max) {
			// Inclusive on every axis. min must be componentwise no greater than max, otherwise
			// the result is false.
			return val.x >= min.x && val.y >= min.y && val.z >= min.z && val.x <= max.x && val.y <= max.y && val.z <= max.z;
		}
		
		public static bool Between(float val, float min, float max) {
			// Inclusive, and the bounds may be given in either order, so Between(5, 10, 0) is
			// true.
			return val >= Mathf.Min(min, max) && val <= Mathf.Max(min, max);
		}

        public static bool Between(int val, int min, int max) {
            return val >= Mathf.Min(min, max) && val <= Mathf.Max(min, max);
        }

        /// <summary>
        /// Returns color from int values 0-255
        /// </summary>
        public static Color ColorIntToFloat(byte r, byte g, byte b) {
			// The three-argument Color constructor sets alpha to 1. For example, 128 becomes about
			// 0.502.
			return new Color((float)r / 255, (float)g / 255, (float)b / 255);
		}
		
		/// <summary>
		/// Returns color from int values 0-255
		/// </summary>
        public static Color ColorIntToFloat(byte r, byte g, byte b, byte a) {
			return new Color((float)r / 255, (float)g / 255, (float)b / 255, (float)a / 255);
		}

		/// <summary>
		/// Uses only the first axis on which min and max differ. With min (0,0,0), max (0,10,0) and
		/// val (5,3,0) it reads y and returns 0.3. Mathf.InverseLerp clamps the result to 0..1, and
		/// identical min and max give 0.
		/// </summary>
		public static float InversLerp(Vector3 min, Vector3 max, Vector3 val) {
			if (min.x != max.x) {
				return Mathf.InverseLerp(min.x, max.x, val.x);
			} else if (min.y != max.y) {
				return Mathf.InverseLerp(min.y, max.y, val.y);
			} else if (min.z != max.z) {
				return Mathf.InverseLerp(min.z, max.z, val.z);
			}
			return 0f;
		}

        /// <summary>
        /// Returns interpolation value by inputing only 1 axis.
        /// Useful for finding interpolated values between two Vector2 objects without linear interpolation
        /// </summary>
		public static float InversLerp(Vector2 min, Vector2 max, Vector2 val) {
			if (min.x != max.x) {
				return Mathf.InverseLerp(min.x, max.x, val.x);
			} else if (min.y != max.y) {
				return Mathf.InverseLerp(min.y, max.y, val.y);
			}
			return 0f;
		}
		
		/// <summary>
		/// Every component is interpolated unclamped, so t outside 0..1 extrapolates position and
		/// size alike.
		/// </summary>
		public static Rect Lerp(Rect r1, Rect r2, float t) {
			return new Rect(Lerp(r1.x, r2.x, t), Lerp(r1.y, r2.y, t), Lerp(r1.width, r2.width, t), Lerp(r1.height, r2.height, t));
		}
		
		/// <summary>
		/// Unlike Mathf.Lerp, t is not clamped. Lerp(0, 10, 2) gives 20.
		/// </summary>
		public static Vector2 Lerp(Vector2 v1, Vector2 v2, float t) {
			return (v1 + (v2 - v1) * t);
		}
		
		public static Vector3 Lerp(Vector3 v1, Vector3 v2, float t) {
			return (v1 + (v2 - v1) * t);
		}

		public static float Lerp(float f1, float f2, float t) {
			return (f1 + (f2 - f1) * t);
		}
		
		public static Color Lerp(Color c1, Color c2, float t) {
			return (c1 + (c2 - c1) * t);
		}

		public static Vector3 Clamp(Vector3 val, Vector3 min, Vector3 max) {
			val.x = Clamp(val.x, min.x, max.x);
			val.y = Clamp(val.y, min.y, max.y);
			val.z = Clamp(val.z, min.z, max.z);
			return val;
		}

        public static float Clamp(float value, float min, float max) {
            // The bounds are sorted first, so a swapped min and max still clamp to the same range.
            float num = Mathf.Min(min, max);
            float num2 = Mathf.Max(min, max);
            if (value < num) {
                return num;
            }else if (value > num2) {
                return num2;
            }
            return value;
        }

        /// <summary>
        /// Takes the sign of the 2D cross product of b-a and c-a, ignoring z. With a=(0,0), b=(1,0)
        /// and c=(0,1) the value is 1, so the result is true. Collinear points give false.
        /// </summary>
        public static bool isLeftOfLine(Vector3 a, Vector3 b, Vector3 c) {
            return ((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) > 0;
        }

        /// <summary>
        /// Tests only x and y, edges included, and ignores the bounds' z entirely.
        /// </summary>
        public static bool PointInRectBounds(Vector2 p, Bounds bounds) {
            return p.x >= bounds.center.x - bounds.extents.x && p.x <= bounds.center.x + bounds.extents.x &&
                   p.y >= bounds.center.y - bounds.extents.y && p.y <= bounds.center.y + bounds.extents.y;
        }

        public static bool PointInBounds(Vector3 p, Bounds bounds) {
            return p.x >= bounds.center.x - bounds.extents.x && p.x <= bounds.center.x + bounds.extents.x &&
                   p.y >= bounds.center.y - bounds.extents.y && p.y <= bounds.center.y + bounds.extents.y &&
                   p.z >= bounds.center.z - bounds.extents.z && p.z <= bounds.center.z + bounds.extents.z;
        }

        /// <summary>
        /// Includes bounds too.
        /// </summary>
        public static bool PointBetweenPoints(Vector2 p, Vector2 p1, Vector2 p2) {
            return (p.x >= Mathf.Min(p1.x, p2.x) && p.x <= Mathf.Max(p1.x, p2.x) &&
                    p.y >= Mathf.Min(p1.y, p2.y) && p.y <= Mathf.Max(p1.y, p2.y));
        }

        /// <summary>
        /// The array overloads read only the first two elements of each array. The Vector3
        /// overloads drop z when converting to Vector2.
        /// </summary>
        public static bool CheckLinesIntersection(Vector2[] l1, Vector2[] l2) {
            Vector2 dummy;
            return __CheckLinesIntersection (l1[0], l1[1], l2[0], l2[1], out dummy);
        }
        
        public static bool CheckLinesIntersection(Vector2[] l1, Vector2[] l2, out Vector2 tempCollisionPoint) {
            return __CheckLinesIntersection (l1 [0], l1 [1], l2 [0], l2 [1], out tempCollisionPoint);
        }

        public static bool CheckLinesIntersection(Vector3[] l1, Vector3[] l2) {
            Vector2 dummy;
            return __CheckLinesIntersection (l1[0], l1[1], l2[0], l2[1], out dummy);
        }

        public static bool CheckLinesIntersection(Vector3 l11, Vector3 l12, Vector3 l21, Vector3 l22) {
            Vector2 dummy;
            return __CheckLinesIntersection (l11, l12, l21, l22, out dummy);
        }

        public static bool CheckLinesIntersection(Vector2 l11, Vector2 l12, Vector2 l21, Vector2 l22, out Vector2 tempIntersectionPoint) {
            return __CheckLinesIntersection (l11, l12, l21, l22, out tempIntersectionPoint);
        }

        public static bool CheckLinesIntersection(Vector3 l11, Vector3 l12, Vector3 l21, Vector3 l22, out Vector2 tempIntersectionPoint) {
            return __CheckLinesIntersection (l11, l12, l21, l22, out tempIntersectionPoint);
        }

        /// <summary>
        /// Intersects the two infinite lines with the determinant formula, then accepts the point
        /// only if it lies within both segments' x/y ranges. The point is already on both lines, so
        /// that range check is enough to place it on both segments.
        /// </summary>
        private static bool __CheckLinesIntersection(Vector2 l11, Vector2 l12, Vector2 l21, Vector2 l22, out Vector2 tempIntersectionPoint) {
            float x1 = l11.x;
            float x2 = l12.x;
            float x3 = l21.x;
            float x4 = l22.x;
            float y1 = l11.y;
            float y2 = l12.y;
            float y3 = l21.y;
            float y4 = l22.y;

            // The out value stays zero whenever false is returned.
            tempIntersectionPoint = Vector2.zero;
            
            float D = (x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4);
            // A zero determinant means the lines are parallel or collinear. That case returns
            // false even when collinear segments overlap.
            if (D == 0) {
                return false;
            }else {
                // For (0,0)-(2,2) and (0,2)-(2,0), D is -8 and both p_x and p_y come out as 8/8 =
                // 1, giving (1,1).
                float p_x = ((x3 - x4) * (x1 * y2 - y1 * x2) - (x1 - x2) * (x3 * y4 - y3 * x4)) / D;
                float p_y = ((y3 - y4) * (x1 * y2 - y1 * x2) - (y1 - y2) * (x3 * y4 - y3 * x4)) / D;

                // The tolerance accepts points that fall just outside a segment through float
                // rounding, such as at a shared endpoint or on a vertical or horizontal segment.
                float BOUNDS_EPSILON = 0.00001f;
                
                if (p_x < Mathf.Min(x1,x2) - BOUNDS_EPSILON || p_x > Mathf.Max(x1,x2) + BOUNDS_EPSILON)
                    return false;			
                if (p_y < Mathf.Min(y1,y2) - BOUNDS_EPSILON || p_y > Mathf.Max(y1,y2) + BOUNDS_EPSILON)
                    return false;
                if (p_x < Mathf.Min(x3,x4) - BOUNDS_EPSILON || p_x > Mathf.Max(x3,x4) + BOUNDS_EPSILON)
                    return false;
                if (p_y < Mathf.Min(y3,y4) - BOUNDS_EPSILON || p_y > Mathf.Max(y3,y4) + BOUNDS_EPSILON)
                    return false;
                
                tempIntersectionPoint.Set(p_x, p_y);
                return true;
            }
        }
    }
}
