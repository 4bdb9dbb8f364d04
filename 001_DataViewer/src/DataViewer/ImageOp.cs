/*
 * Edits a bitmap in place inside a rectangle, or finds the bounding rectangle of an object in it,
 * with the operation chosen by an integer id passed to one of four constructors. Each constructor
 * stores its settings, clips Bounds to the bitmap and runs DoOp at once, so Result is ready right
 * after construction. Result gives the changed bitmap for ENCONTRAST, BRIGHTNESS, LAYER and
 * TRIPLIZE, and a Rectangle for SPHERE_DIAMETER_AND_CENTER and ALL. Pixels are scanned column by
 * column, top to bottom, through GetPixel and SetPixel. Edge finding sums R+G+B along each row and
 * column, passes the line through Calculation.ID_DIFF, and keeps the outermost samples whose
 * magnitude exceeds a threshold taken from a reference row.
 */
using System;
using System.Drawing;

namespace DataViewer
{
	public class ImageOp:Op
	{
		/// <summary>
		/// Operation ids for DoOp. Any other id does nothing, and Result then returns null.
		/// </summary>
		public const int SPHERE_DIAMETER_AND_CENTER = 20;
		public const int ENCONTRAST = 30;
		public const int BRIGHTNESS = 40;
		public const int LAYER = 50;
		public const int TRIPLIZE = 60;	
        /// <summary>
        /// Marks "no edge found" in GetVibEscaPoint. Triplize also reuses it as the dark class.
        /// </summary>
        public const int NOT_FOUND = -1;
        public const int ALL = 70;

        private Bitmap Bmp;
        private Rectangle Bounds;
        /// <summary>
        /// Exponent applied to each channel in All. A value of exactly 1 also turns off the
        /// mid-range scaling there.
        /// </summary>
        public double Contrast = 1;
        /// <summary>
        /// Its role depends on the op: edge-threshold multiplier in GetObject, exponent in
        /// Encontrast, and an added channel offset in Brightness.
        /// </summary>
        private double Sensitivity = 1;
        /// <summary>
        /// Rectangle found by GetObject, which Result returns for the edge-finding ops.
        /// </summary>
        private Rectangle ret;
        /// <summary>
        /// Fractions of the value span used as band thresholds. Low sets the dark cutoff above the
        /// minimum, and Med sets the mid cutoff above that.
        /// </summary>
        private double Med;
        private double Low;
        /// <summary>
        /// Offsets added to every channel in All, each one followed by clamping to 0..255, so two
        /// steps differ from adding their sum. A channel of 250 with Brightness1 50 and Brightness2
        /// -100 ends at 155, while adding -50 at once would give 200.
        /// </summary>
        public double Brightness1;
        public double Brightness2;
        /// <summary>
        /// Channel switches. A false channel is set to zero before any other step in All and Layer.
        /// </summary>
        private bool R;
        private bool G;
        private bool B;

        /// <summary>
        /// Scan directions for GetVibEscaPoint. TOP and LEFT search from the start of a line,
        /// BOTTOM and RIGHT from its end.
        /// </summary>
        public const int ORI_TOP = 0;
        public const int ORI_BOTTOM = 1;
        public const int ORI_LEFT = 2;
        public const int ORI_RIGHT = 3;

        /// <summary>
        /// Bounds is a struct, so clipping the field leaves the caller's rectangle untouched. A
        /// rectangle that runs past the bitmap is cut to end one pixel short of the edge: with
        /// bitmap height 100 and Y 10, Height becomes 89, so rows 10 to 98 are scanned.
        /// </summary>
        public ImageOp(int OpID,Bitmap Bmp,Rectangle Bounds,double Med,double Low)
        {
            _OpId = OpID;
            this.Bmp = Bmp;
            this.Bounds = Bounds;
            if (Bounds.Bottom > Bmp.Height)
            {
                this.Bounds.Height = Bmp.Height - Bounds.Y - 1;
            }
            if (Bounds.Right > Bmp.Width)
            {
                this.Bounds.Width = Bmp.Width - Bounds.X - 1;
            }
            this.Med = Med;
            this.Low = Low;
            DoOp();
        }

        /// <summary>
        /// Applies the same clipping. Sensitivity is the only op setting passed here.
        /// </summary>
        public ImageOp(int OpID,Bitmap Bmp,Rectangle Bounds,double Sensitivity)
        {
            _OpId = OpID;
            this.Bmp = Bmp;
            this.Sensitivity = Sensitivity;
            this.Bounds = Bounds;
            if (Bounds.Bottom > Bmp.Height)
            {
                this.Bounds.Height = Bmp.Height - Bounds.Y - 1;
            }
            if (Bounds.Right > Bmp.Width)
            {
                this.Bounds.Width = Bmp.Width - Bounds.X - 1;
            }
            DoOp();
        }

        /// <summary>
        /// Takes only the channel switches, as Layer needs.
        /// </summary>
        public ImageOp(int OpID,Bitmap bmp,bool r,bool g,bool b,Rectangle Bounds)
        {
            _OpId = OpID;
            this.Bmp = bmp;
            this.Bounds = Bounds;
            this.R = r;
            this.G = g;
            this.B = b;
            if (Bounds.Bottom > Bmp.Height)
            {
                this.Bounds.Height = Bmp.Height - Bounds.Y - 1;
            }
            if (Bounds.Right > Bmp.Width)
            {
                this.Bounds.Width = Bmp.Width - Bounds.X - 1;
            }
            DoOp();
        }

        /// <summary>
        /// Sets every field All reads. The high argument is stored in Med.
        /// </summary>
        public ImageOp(int OpId,Bitmap Bmp,Rectangle Bounds,
            bool r,bool g,bool b,double Contrast,double Brightness1,
            double Brightness2,double low,double high,double Sensitivity)
        {
            _OpId = OpId;
            this.Bmp = Bmp;
            this.Bounds = Bounds;
            this.R = r;
            this.G = g;
            this.B = b;
            this.Sensitivity = Sensitivity;
            this.Contrast = Contrast;
            this.Brightness1 = Brightness1;
            this.Brightness2 = Brightness2;
            this.Low = low;
            this.Med = high;
            if (Bounds.Bottom > Bmp.Height)
            {
                this.Bounds.Height = Bmp.Height - Bounds.Y - 1;
            }
            if (Bounds.Right > Bmp.Width)
            {
                this.Bounds.Width = Bmp.Width - Bounds.X - 1;
            }
            // DoOp runs last so that every field is set before the operation reads it.
            DoOp();
        }

		public override void DoOp()
        {
            switch (_OpId)
            {
                case SPHERE_DIAMETER_AND_CENTER:
                    SphereDiameter();
                    break;
                case ENCONTRAST:
                    Encontrast();
                    break;
                case BRIGHTNESS:
                    Brightness();
                    break;
                case LAYER:
                    Layer();
                    break;
                case TRIPLIZE:
                    Triplize();
                    break;
                case ALL:
                    All();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds one gray value per pixel from the masked, offset and powered channels. It draws
        /// that value into the bitmap as three bands or as plain gray, then runs edge finding on
        /// the redrawn area.
        /// </summary>
        private void All()
        {
            DataSeries r=new DataSeries();
            DataSeries g=new DataSeries();
            DataSeries b=new DataSeries();
            DataSeries SumAverage=new DataSeries();
            double LineCounter=0;
            // LineCounter numbers the pixels in this column-major order, and the drawing loop
            // below walks the same order.
            for (int i = Bounds.X; i < Bounds.Right; i++)
            {
                for (int j = Bounds.Y; j < Bounds.Bottom; j++)
                {
                    Color c = Bmp.GetPixel(i, j);
                    int R = c.R;
                    int G = c.G;
                    int B = c.B;
                    if (!this.R)
                    {
                        R = 0;
                    }
                    if (!this.G)
                    {
                        G = 0;
                    }
                    if (!this.B)
                    {
                        B = 0;
                    }
                    R+= (int)Brightness1;
                    G+= (int)Brightness1;
                    B+= (int)Brightness1;

                    
                    if (R > 255)
                    {
                        R = 255;
                    }
                    if (G > 255)
                    {
                        G = 255;
                    }
                    if (B> 255)
                    {
                        B = 255;
                    }
                    if (R < 0)
                    {
                        R = 0;
                    }
                    if (G < 0)
                    {
                        G = 0;
                    }
                    if (B < 0)
                    {
                        B = 0;
                    }
                    R += (int)Brightness2;
                    G += (int)Brightness2;
                    B += (int)Brightness2;

                    if (R > 255)
                    {
                        R = 255;
                    }
                    if (G > 255)
                    {
                        G = 255;
                    }
                    if (B > 255)
                    {
                        B = 255;
                    }
                    if (R < 0)
                    {
                        R = 0;
                    }
                    if (G < 0)
                    {
                        G = 0;
                    }
                    if (B < 0)
                    {
                        B = 0;
                    }



                    // Math.Pow on 0..255 can exceed 255 only when Contrast is above 1. The clamps
                    // keep each channel in byte range.
                    double RC = Math.Pow(R, this.Contrast);
                    double GC = Math.Pow(G, this.Contrast);
                    double BC = Math.Pow(B, this.Contrast);
                    if (RC > 255)
                    {
                        RC = 255;
                    }
                    if (GC > 255)
                    {
                        GC = 255;
                    }
                    if (BC > 255)
                    {
                        BC = 255;
                    }
                    if (RC < 0)
                    {
                        RC = 0;
                    }
                    if (GC < 0)
                    {
                        GC = 0;
                    }
                    if (BC < 0)
                    {
                        BC = 0;
                    }
                    r.AddPoint(new DataPoint(LineCounter,RC));
                    g.AddPoint(new DataPoint(LineCounter,GC));
                    b.AddPoint(new DataPoint(LineCounter, BC));
                    LineCounter++;
                }
            }
            double ravg = (r.BiggestValue() + r.SmallestValue()) / 2;
            double gavg = (g.BiggestValue() + g.SmallestValue()) / 2;
            double bavg = (b.BiggestValue() + b.SmallestValue()) / 2;
            // Dividing by mid-range/255 maps each channel's mid-range to 255. Red from 20 to 120
            // has a mid-range of 70 and rdiv of about 0.275, so 70 scales to 255 and 120 to about
            // 437 before averaging.
            double rdiv = ravg / 255;
            double gdiv = gavg / 255;
            double bdiv = bavg / 255;
            // a channel that is all zero, e.g. turned off, adds nothing
            if (rdiv == 0) rdiv = 1;
            if (gdiv == 0) gdiv = 1;
            if (bdiv == 0) bdiv = 1;
            if (Contrast == 1)
            {
                rdiv = 1;
                gdiv = 1;
                bdiv = 1;
            }
            DataPoint[] dpsum = new DataPoint[r.PointsCount];
            for (int i = 0; i < r.PointsCount; i++)
            {
                // Averages the three scaled channels. Only the top needs a cap, since every input
                // is non-negative.
                dpsum[i]=new DataPoint((double)i,(r.DataPoint(i).y / rdiv + g.DataPoint(i).y / gdiv + b.DataPoint(i).y/ bdiv)/3);
                if (dpsum[i].y > 255)
                {
                    dpsum[i].y = 255;
                }
            }
            DataSeries ds = new DataSeries(dpsum);
            double biggest = ds.BiggestValue();
            double high = this.Med;
            double smallest = ds.SmallestValue();
            double span = biggest - smallest;
            // With smallest 0, biggest 200, Low 0.25 and Med 0.5, this gives low 50 and medium
            // 150, because medium counts from low, not from smallest.
            double low = this.Low * span + smallest;
            double medium = high * span + low;
            // Only its length, the pixel count, is used.
            int[] ret = new int[(int)LineCounter];
            int i1 = 0;
            int j1 = 0;
            //here drawing happen
            for (int i = 0; i < ret.Length; i++)
            {                
                // Bands apply only when both fractions are non-zero. A value equal to a threshold
                // falls into the darker band, because that test comes first.
                if ((this.Med != 0 && this.Low != 0))
                {
                    if (ds.DataPoint(i).y >= smallest && ds.DataPoint(i).y <= low)
                    {
                        Color co = Color.Black;
                        Bmp.SetPixel(i1 + Bounds.X, j1 + Bounds.Y, co);
                    }
                    else if (ds.DataPoint(i).y >= low && ds.DataPoint(i).y <= medium)
                    {
                        Color co = Color.Gray;
                        Bmp.SetPixel(i1 + Bounds.X, j1 + Bounds.Y, co);
                    }
                    else if (ds.DataPoint(i).y >= medium && ds.DataPoint(i).y <= biggest)
                    {
                        Color co = Color.White;
                        Bmp.SetPixel(i1 + Bounds.X, j1 + Bounds.Y, co);
                    }
                }
                else
                {
                    Color co = Color.FromArgb((int)ds.DataPoint(i).y, (int)ds.DataPoint(i).y, (int)ds.DataPoint(i).y);
                    Bmp.SetPixel(i1 + Bounds.X, j1 + Bounds.Y, co);
                }
                // i1 and j1 replay the scan order: j1 walks down a column and wraps to the next
                // column after Bounds.Height pixels.
                j1++;
                if (j1 == Bounds.Height)
                {
                    i1++;
                    j1 = 0;
                }

            }
            double nouse=1;
            // Edge finding reads the bitmap as just redrawn. Its noise output is not used here.
            this.ret = GetObject(this.Sensitivity,ref nouse);

        }

        /// <summary>
        /// Sorts each pixel's averaged gray into dark, mid and light using Low and Med as span
        /// fractions, with the same thresholds as All, then repaints them black, gray or white.
        /// There is no masking, offset or scaling here.
        /// </summary>
        private void Triplize()
        {
            DataSeries ds = new DataSeries();
            double LineCounter = 0;
            for (int i = Bounds.X; i < Bounds.Right; i++)
            {
                for (int j = Bounds.Y; j < Bounds.Bottom; j++)
                {
                    Color c = Bmp.GetPixel(i, j);
                    int R = c.R;
                    int G = c.G;
                    int B = c.B;
                    // This is integer division, so 100, 100, 101 gives 100.
                    ds.AddPoint(new DataPoint(LineCounter, (R + G + B) / 3));
                    LineCounter++;
                }
            }
            double biggest = ds.BiggestValue();
            double smallest = ds.SmallestValue();
            double span = biggest - smallest;
            double low = Low * span + smallest;
            double medium = Med * span + low;
            // Holds one class per pixel: NOT_FOUND for dark, 0 for mid, 1 for light.
            int[] ret = new int[(int)LineCounter];
            

            for (int i = 0; i < ret.Length; i++)
            {
                
                if (ds.DataPoint(i).y >= smallest && ds.DataPoint(i).y <= low)
                {
                    ret[i] = NOT_FOUND;
                }
                else if (ds.DataPoint(i).y >= low && ds.DataPoint(i).y <= medium)
                {
                    ret[i] = 0;
                }
                else if (ds.DataPoint(i).y >= medium && ds.DataPoint(i).y <= biggest)
                {
                    ret[i] = 1;
                }

            }
            LineCounter = 0;
            // The second pass walks the same column-major order, so LineCounter indexes ret
            // exactly as it was filled.
            for (int i = Bounds.X; i < Bounds.Right; i++)
            {
                for (int j = Bounds.Y; j < Bounds.Bottom; j++)
                {
                    Color c = Color.Wheat;
                    if (ret[(int)LineCounter] == NOT_FOUND)
                    {
                        c = Color.Black;
                    }
                    else if (ret[(int)LineCounter] == 0)
                    {
                        c = Color.Gray;
                    }
                    else if (ret[(int)LineCounter] == 1)
                    {
                        c = Color.White;
                    }
                    Bmp.SetPixel(i, j, c);
                    LineCounter++;
                }
            }
        }

        private void Layer()
        {
            for (int i = Bounds.X; i < Bounds.Right; i++)
            {
                for (int j = Bounds.Y; j < Bounds.Bottom; j++)
                {
                    Color c = Bmp.GetPixel(i, j);
                    int R = c.R;
                    int G = c.G;
                    int B = c.B;
                    if (!this.R)
                    {
                        R = 0;
                    }
                    if (!this.G)
                    {
                        G = 0;
                    }
                    if (!this.B)
                    {
                        B = 0;
                    }
                    // The three-argument Color.FromArgb makes an opaque pixel, so any alpha in the
                    // source is lost.
                    Bmp.SetPixel(i, j, Color.FromArgb(R, G, B));
                }
            }
        }

        /// <summary>
        /// Adds Sensitivity, truncated toward zero, to every channel and then clamps. With 40.7,
        /// pixel (230, 10, 0) becomes (255, 50, 40). A negative value darkens.
        /// </summary>
        private void Brightness()
        {
            for (int i = Bounds.X; i < Bounds.Right; i++)
            {
                for (int j = Bounds.Y; j < Bounds.Bottom; j++)
                {
                    Color c = Bmp.GetPixel(i, j);
                    int R = c.R + (int)this.Sensitivity;
                    int G = c.G + (int)this.Sensitivity;
                    int B = c.B + (int)this.Sensitivity;
                    if (R > 255)
                    {
                        R = 255;
                    }
                    if (G > 255)
                    {
                        G = 255;
                    }
                    if (B > 255)
                    {
                        B = 255;
                    }
                    if (R < 0)
                    {
                        R = 0;
                    }
                    if (G < 0)
                    {
                        G = 0;
                    }
                    if (B < 0)
                    {
                        B = 0;
                    }
                    Bmp.SetPixel(i, j, Color.FromArgb(R, G, B));
                }
            }
        }

        /// <summary>
        /// Raises each channel to the power Sensitivity and rescales it so its mid-range maps to
        /// 255. The first pass only measures the ranges; the second rereads the unchanged pixels
        /// and writes them.
        /// </summary>
        private void Encontrast()
        {
            DataSeries r = new DataSeries();
            DataSeries g = new DataSeries();
            DataSeries b = new DataSeries();
            double LineCounter=0;
            for (int i = Bounds.X; i < Bounds.Right; i++)
            {
                for (int j = Bounds.Y; j < Bounds.Bottom; j++)
                {
                    Color c = Bmp.GetPixel(i, j);
                    double R = Math.Pow(c.R, this.Sensitivity);
                    double G = Math.Pow(c.G, this.Sensitivity);
                    double B = Math.Pow(c.B, this.Sensitivity);
                    r.AddPoint(new DataPoint(LineCounter,R));
                    g.AddPoint(new DataPoint(LineCounter, G));
                    b.AddPoint(new DataPoint(LineCounter, B));
                    LineCounter++;
                }
            }
            double ravg = (r.BiggestValue() + r.SmallestValue()) / 2;
            double gavg = (g.BiggestValue() + g.SmallestValue()) / 2;
            double bavg = (b.BiggestValue() + b.SmallestValue()) / 2;
            double rdiv = ravg / 255;
            double gdiv = gavg / 255;
            double bdiv = bavg / 255;
            for (int i = Bounds.X; i < Bounds.Right; i++)
            {
                for (int j = Bounds.Y; j < Bounds.Bottom; j++)
                {
                    Color c = Bmp.GetPixel(i, j);
                    // With Sensitivity 1 and red from 40 to 200, the mid-range is 120 and rdiv
                    // about 0.47. So 40 becomes 85, 120 becomes 255, and 200 (about 425) clamps to
                    // 255.
                    int R = (int)(Math.Pow(c.R, this.Sensitivity) / rdiv);
                    int G = (int)(Math.Pow(c.G, this.Sensitivity) / gdiv);
                    int B = (int)(Math.Pow(c.B, this.Sensitivity) / bdiv);
                    if (R > 255)
                    {
                        R = 255;
                    }
                    if (G > 255)
                    {
                        G = 255;
                    }
                    if (B > 255)
                    {
                        B = 255;
                    }
                    if (R < 0)
                    {
                        R = 0;
                    }
                    if (G < 0)
                    {
                        G = 0;
                    }
                    if (B < 0)
                    {
                        B = 0;
                    }
                    Bmp.SetPixel(i, j, Color.FromArgb(R, G, B));
                }
            }
        }

        private void SphereDiameter()
        {
            double d = 3;
            // An all-zero rectangle means too few rows or columns had both edges.
            Rectangle ret = GetObject(this.Sensitivity,ref d);
            this.ret = ret;
        }

        /// <summary>
        /// The Rectangle comes back boxed. For the pixel ops, the same Bitmap that was passed in
        /// comes back, already modified.
        /// </summary>
        public override object Result()
        {
            if (_OpId == SPHERE_DIAMETER_AND_CENTER|| _OpId==ALL)
            {
                return ret;
            }
            else if (_OpId == ENCONTRAST || _OpId == BRIGHTNESS || _OpId == LAYER||_OpId==TRIPLIZE)
            {
                return Bmp;
            }
            return null;
        }
      
        /// <summary>
        /// Collects R+G+B (0 to 765) for each pixel from the start position to the end of Bounds
        /// along one row or column, using the pixel coordinate as x. It returns the Result of
        /// Calculation with ID_DIFF on that series.
        /// </summary>
        private DataSeries CalcLineColorVibration(int XPos,int YPos,bool Horyz)
        {
            System.Collections.ArrayList al = new System.Collections.ArrayList();
            if (Horyz)
            {
                for (double i = XPos; i < Bounds.Right; i++)
                {
                    Color c = Bmp.GetPixel((int)i, YPos);
                    al.Add(new DataPoint(i, c.R + c.G + c.B));
                }
            }
            else
            {
                for (double i = YPos; i<Bounds.Bottom; i++)
                {
                    Color c = Bmp.GetPixel(XPos, (int)i);
                    al.Add(new DataPoint(i, c.R + c.G + c.B));
                }
            }
            DataSeries ds = new DataSeries((DataPoint[])al.ToArray(typeof(DataPoint)));
            Calculation c2 = new Calculation(Calculation.ID_DIFF, ds);
            return (DataSeries)c2.Result;
        }

        /// <summary>
        /// Finds edges in every row and column of Bounds, marks them on the bitmap, and returns the
        /// box spanning the outermost ones. When fewer than five rows or columns have both edges,
        /// it sets noise to 100 and returns an all-zero rectangle.
        /// </summary>
        private Rectangle GetObject(double Mult,ref double noise)
        {
            // Row Bounds.Y + 1 is the reference. Its largest value times Mult becomes the
            // threshold, so with largest 120 and Mult 1.5 a sample must exceed 180. A reference
            // row whose largest value is zero uses Mult alone.
            DataSeries ds = CalcLineColorVibration(Bounds.X, Bounds.Y+1, true);
            double m=1;
            if (ds.BiggestValue() == 0)
            {
                m = Mult;
            }
            else
            {
                m=ds.BiggestValue() * Mult;
            }
           

            System.Collections.ArrayList al = new System.Collections.ArrayList();
            System.Collections.ArrayList al2 = new System.Collections.ArrayList();
            System.Collections.ArrayList al3=new System.Collections.ArrayList();
            for (int i = Bounds.Y; i < Bounds.Bottom; i++)
            {
                int pos = GetVibEscaPoint(ORI_LEFT, i, m);
                int pos2 = GetVibEscaPoint(ORI_RIGHT, i, m);
                // A row counts only when both its left and right edges are found.
                if (pos != NOT_FOUND && pos2 != NOT_FOUND)
                {
                    al.Add(new DataPoint(i, pos));
                    al2.Add(new DataPoint(i, pos2));
                    al3.Add(new DataPoint(i, (pos + pos2) / 2));
                }
            }

            System.Collections.ArrayList al4 = new System.Collections.ArrayList();
            System.Collections.ArrayList al5 = new System.Collections.ArrayList();
            System.Collections.ArrayList al6 = new System.Collections.ArrayList();
            for (int i = Bounds.X; i < Bounds.Right; i++)
            {
                int poss = GetVibEscaPoint(ORI_TOP, i, m);
                int poss2 = GetVibEscaPoint(ORI_BOTTOM, i, m);
                if (poss != NOT_FOUND && poss2 != NOT_FOUND)
                {
                    al4.Add(new DataPoint(i, poss));
                    al5.Add(new DataPoint(i, poss2));
                    al6.Add(new DataPoint(i, (poss + poss2) / 2));                    
                    // Top and bottom edges are painted at once. Each column scan reads only its
                    // own column, so these marks do not change the columns scanned later.
                    Bmp.SetPixel(i, poss, Color.AntiqueWhite);
                    Bmp.SetPixel(i, poss2, Color.AntiqueWhite);
                }
            }
            // the row edges are marked once the columns are read
            for (int i = 0; i < al.Count; i++)
            {
                // Red marks land in any column, so painting them before the column scans would
                // change the sums those scans read. Each entry stores the row as x and the edge
                // column as y.
                Bmp.SetPixel((int)((DataPoint)al[i]).y, (int)((DataPoint)al[i]).x, Color.Red);
                Bmp.SetPixel((int)((DataPoint)al2[i]).y, (int)((DataPoint)al2[i]).x, Color.Red);
            }

            DataSeries sp1 = new DataSeries((DataPoint[])al.ToArray(typeof(DataPoint)));
            DataSeries sp2 = new DataSeries((DataPoint[])al2.ToArray(typeof(DataPoint)));
            DataSeries sp3 = new DataSeries((DataPoint[])al4.ToArray(typeof(DataPoint)));
            DataSeries sp4 = new DataSeries((DataPoint[])al5.ToArray(typeof(DataPoint)));

            // Each of the four edge series needs at least five entries before a box is built.
            if (sp1.PointsCount < 5 || sp2.PointsCount < 5 || sp3.PointsCount < 5 || sp4.PointsCount < 5)
            {
                noise = 100;
                return new Rectangle(0, 0, 0, 0);
                
            }
            Rectangle ret = new Rectangle();
            // The box spans the extremes over all rows and columns. Left edges 12 to 15 and right
            // edges 80 to 84 give X 12 and Width 72.
            double smallestx = sp1.SmallestValue();
            double biggestx = sp2.BiggestValue();
            double smallesty = sp3.SmallestValue();
            double biggesty = sp4.BiggestValue();
            ret.X = (int)smallestx;
            ret.Y = (int)smallesty;
            ret.Width = (int)(biggestx-smallestx);
            ret.Height = (int)(biggesty-smallesty);

            return ret;
        }

        /// <summary>
        /// Rebuilds the series for the given row or column. It returns the first (LEFT, TOP) or
        /// last (RIGHT, BOTTOM) index whose absolute value exceeds VibMax, offset by Bounds.X or
        /// Bounds.Y to a bitmap coordinate, or NOT_FOUND if none does. Because of Math.Abs, both
        /// positive and negative values count.
        /// </summary>
        private int GetVibEscaPoint(int Orientation,int Pos,double VibMax)
        {
            DataSeries ds=null;
            if (Orientation == ORI_LEFT || Orientation == ORI_RIGHT)
            {
                ds = CalcLineColorVibration(Bounds.X, Pos, true);
            }
            else
            {
                ds = CalcLineColorVibration(Pos, Bounds.Y, false);
            }
            if (Orientation == ORI_LEFT|| Orientation == ORI_TOP)
            {
                for (int i = 0; i < ds.PointsCount; i++)
                {
                    if (Math.Abs(ds.DataPoint(i).y) > VibMax)
                    {
                        if (Orientation == ORI_LEFT)
                        {
                            return i + Bounds.X;
                        }
                        else if (Orientation == ORI_TOP)
                        {
                            return i + Bounds.Y;
                        }
                    }
                }
            }
            else
            {
                for (int i = ds.PointsCount - 1; i > -1; i--)
                {
                    if (Math.Abs(ds.DataPoint(i).y) > VibMax)
                    {                        
                        if (Orientation == ORI_RIGHT)
                        {
                            return i + Bounds.X;
                        }
                        else if (Orientation == ORI_BOTTOM)
                        {
                            return i + Bounds.Y;
                        }
                    }
                }
            }
            return NOT_FOUND;
        }        
	}
}
