/*
 * Simulates two masses pulling on each other in the plane. Mass keeps its starting position and a
 * separate current position. Force holds two masses, and each Act call computes an inverse-square
 * pull and splits each resulting acceleration into x and y parts pointing toward the other mass.
 * It adds those parts to the velocities and then adds the velocities to the positions. ImgFilter
 * only stores a bitmap.
 */
using System;
using System.Drawing;

namespace DataViewer
{
	public class ImgFilter
	{
		Bitmap Bmp;
		public ImgFilter(Bitmap Bmp)
		{
			this.Bmp = Bmp;
		}
	}

	public class Vector
	{
		public double x;
		public double y;

		public Vector(double x, double y)
		{
			this.x = x;
			this.y = y;
		}
		public Vector() {x=y=0;}
	}


	public class Mass 
	{
		public double a;
		public double m;
		public Vector v;
		public Vector axy;
		public Vector pos0;
		public Vector pos;

		public Mass(double mass, Vector v, Vector pos)
		{
			this.m = mass;
			this.v = v;
			this.pos0 = pos;
			// Copied, so moving the mass leaves pos0 at the start.
			this.pos = new Vector(pos.x, pos.y);
			this.axy = new Vector();
		}
	}

	public class Force
	{
		Mass              m1;
		Mass              m2;
		double             f;

		public Force(Mass m1, Mass m2)
		{
			this.m1 = m1;
			this.m2 = m2;
		}
		public double FCalc(ref double R)
		{
			double r = RCalc();
			// Inverse-square law with a constant factor of 10.
			f = 10 * m1.m * m2.m / (r * r);
			R = r;
			return f;

		}

		public double RCalc()
		{
			double dx = Math.Abs(m1.pos.x - m2.pos.x);
			double dy = Math.Abs(m1.pos.y - m2.pos.y);
			double r = Math.Sqrt(dx*dx + dy*dy);
			return r;
		}
		/// <summary>
		/// Splits magnitude r along the line from v1 to v2. With slope t = |dy/dx|, x = r /
		/// sqrt(t*t + 1) and y = t*x, so x*x + y*y = r*r; r 5 and t 0.75 give (4, 3). The case then
		/// sets the signs, and a vertical line puts all of r in y.
		/// </summary>
		public Vector RXYCalc(double r, Vector v1, Vector v2)
		{
			int whichCase = 0;
			Vector result = new Vector();
			double sin = AngleCalc(v1, v2, ref whichCase);
			if(sin != -1)
			{
				result.x = Math.Sqrt(r*r / (sin*sin + 1));
				result.y = sin*result.x;
			}
			else
			{
				result.x = 0;
				result.y = r;
			}
			if(whichCase !=1)
			{
				if(whichCase == 2)
				{
					result.y *= -1;
				}
				else if(whichCase == 3)
				{
					result.x *= -1;
				}
				else
				{
					result.x *= -1;
					result.y *= -1;
				}
			}
			return result;
		}
		/// <summary>
		/// Case gives the quadrant of v2 relative to v1 (1: +x +y, 2: +x -y, 3: -x +y, 4: -x -y).
		/// The value -1 flags dx = 0, since the returned ratio is never negative.
		/// </summary>
		public double AngleCalc(Vector v1, Vector v2, ref int Case)
		{
			double dx = v2.x-v1.x;
			double dy = v2.y-v1.y;
			if(dx >= 0 )               //Quadrant divided positive negative
			{
				if(dy >= 0) // Case 1
					Case = 1;
				else	//Case 2
					Case = 2; //Q4
			}
			else if(dx < 0)
			{
				if(dy >= 0) //Case  3
					Case = 3;
				else       // Case 4
					Case = 4;
			}
			if(dx == 0) 
				return -1; //Division fault

			return Math.Abs(dy / dx);
		}

		public void Act()
		{
			double R = 0;
			double force = FCalc(ref R);
			m1.a = force / m1.m;
			m2.a = force / m2.m;
			m1.axy = RXYCalc(m1.a, m1.pos, m2.pos);
			m2.axy = RXYCalc(m2.a, m2.pos, m1.pos);
			m1.v.x += m1.axy.x;
			m1.v.y += m1.axy.y;
			m2.v.x += m2.axy.x;
			m2.v.y += m2.axy.y;
			m1.pos.x += m1.v.x;
			m1.pos.y += m1.v.y;
			m2.pos.x += m2.v.x;
			m2.pos.y += m2.v.y;
		}

	}
}
