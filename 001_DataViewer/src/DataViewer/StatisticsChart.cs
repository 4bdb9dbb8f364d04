/*
 * Draws a horizontal strip chart of single values as a bitmap. The values are kept sorted, and
 * named groups of point indices are laid out as bands, one band per group. Each chart keeps three
 * parallel lists that must stay the same length and in the same order: the points in
 * AllSeriesData, their names in AllSeriesNames and their per-point options in sviewoptions.
 * SortData reorders all three and renumbers every group's indices to match. Redraw builds a legend
 * bitmap and the chart area, then joins them into FullBmp. The font-fitting helpers change the
 * shrunk or grown fonts stored in cviewoptions, so they must run before the text is drawn. SaveAs
 * and LoadFromStream read and write the same fixed field order.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;

namespace DataViewer
{
    public class StatisticsChart
    {
        /// <summary>
        /// One point per entry; y is the plotted value. Index i here matches AllSeriesNames[i] and
        /// sviewoptions[i] after every SortData.
        /// </summary>
        public DataSeries AllSeriesData;
        public ArrayList AllSeriesNames=new ArrayList();
        /// <summary>
        /// StatisticsGroup items. Each holds indices into AllSeriesData and is drawn as one
        /// horizontal band.
        /// </summary>
        public ArrayList Groups=new ArrayList();
        public ChartViewOptions cviewoptions;
        /// <summary>
        /// SeriesViewOptions per point, whose Show and ViewColor decide whether and how a point is
        /// drawn and listed.
        /// </summary>
        public ArrayList sviewoptions=new ArrayList();
        /// <summary>
        /// Index of the highlighted point in the sorted lists. It is compared against group indices
        /// in Draw and against the list position in DrawListBmp.
        /// </summary>
        public int Selected;

        /// <summary>
        /// Holds the Highlight setting that DrawListBmp turns off when the legend shows groups
        /// instead of points.
        /// </summary>
        private bool NHighLight=true;

        /// <summary>
        /// Chart area without the legend; Draw paints into it.
        /// </summary>
        public Bitmap Bmp;
        /// <summary>
        /// Legend column. It is recreated by DrawListBmp at the measured width and at the height of
        /// FullBmp, which is why FullBmp must be sized first.
        /// </summary>
        public Bitmap ListBmp=new Bitmap(100,100);
        /// <summary>
        /// The joined result of Redraw. Its width and height also act as the available space for
        /// the font-fitting helpers.
        /// </summary>
        public Bitmap FullBmp=new Bitmap(100,100);
        public TTable _TTable=new TTable();
        public bool Average=false;
        public int Width=0;
        public int Height=0;
        /// <summary>
        /// Index into Groups used as the reference for the t test in Average mode; -1 turns the
        /// test off.
        /// </summary>
        public int TTestGroup=-1;
        /// <summary>
        /// Pixels per value unit, set in DrawBorderAndLabels and read back by ValueAtMouseX.
        /// </summary>
        private double XValMult; //current multiplicator of values
        //data that help sunchronize mouse position with value
        private double SmScrX; //of smallest
        /// <summary>
        /// Index into _TTable.ALPHA_PS that picks the significance level passed to IsSignificant.
        /// </summary>
        public int Alpha_p_index=0;
        private System.Random rnd=new Random();

        /// <summary>
        /// The stream must already hold the layout written by SaveAs(BinaryWriter); PrepChart then
        /// sorts again and sizes Bmp.
        /// </summary>
        public StatisticsChart(BinaryReader reader,int width,int height)
        {
            LoadFromStream(reader);
            Width=width;
            Height=height;
            PrepChart();
        }

        /// <summary>
        /// The order matters: SortData reorders names and options, UpdateSVO then copies the
        /// reordered names into the options, and CreateBitmap sizes the chart area.
        /// </summary>
        public void PrepChart()
        {
            SortData();
            UpdateSVO();
            CreateBitmap(Width,Height);
        }

        public StatisticsChart(string FileName,int width,int height)
        {
            LoadFromFile(FileName);
            Width=width;
            Height=height;
            PrepChart();
        }


        /// <summary>
        /// Deep-copies groups, data, names and options. PrepChart is not called because the source
        /// lists are already sorted and aligned; only a fresh Bmp of the same size is made.
        /// </summary>
        public StatisticsChart(StatisticsChart toCloneFrom)
        {
            //data
            Width=toCloneFrom.Width;
            Height=toCloneFrom.Height;
            foreach (StatisticsGroup sg in toCloneFrom.Groups)
                Groups.Add(sg.Clone());
            AllSeriesData    = toCloneFrom.AllSeriesData.Clone();
            AllSeriesNames   = (ArrayList)toCloneFrom.AllSeriesNames.Clone();
            cviewoptions     = toCloneFrom.cviewoptions.Clone();
            foreach (SeriesViewOptions svo in toCloneFrom.sviewoptions)
                sviewoptions.Add(svo.Clone());
            Selected         = toCloneFrom.Selected;
            Average          = toCloneFrom.Average;
            TTestGroup       = toCloneFrom.TTestGroup;
            Alpha_p_index    = toCloneFrom.Alpha_p_index;
            CreateBitmap(Width,Height);
        }


        /// <summary>
        /// Flattens every point of every series of each bar chart, after a decimate calculation
        /// with argument 2, into one list. Each point's name and a cloned series option are added
        /// next to it, so the three lists stay aligned.
        /// </summary>
        public StatisticsChart(ArrayList BarCharts,int width,int height)
        {
            ArrayList AllValues=new ArrayList();
            //creating global datass
            bool MoreThan3=false;
            Calculations cal=new Calculations();
            foreach (BarChart bc in BarCharts)
            {
                SeriesCollection sc=cal.DoCalc(Calculation.ID_DECIMATE,bc.Data,2);
                for (int counter=0;counter<sc.SeriesCount;counter++)
                    for (int counter2=0;counter2<sc.Series(counter).PointsCount;counter2++)
                    {
                        AllValues.Add(sc.Series(counter).DataPoint(counter2));
                        AllSeriesNames.Add(sc.Series(counter).Name);
                        sviewoptions.Add(((SeriesViewOptions)(bc.sviewoptions[counter])).Clone());
                        if (counter2>1) MoreThan3=true;
                    }
            }
            AllSeriesData=new DataSeries((DataPoint[])AllValues.ToArray(typeof(DataPoint)));
            // View options come from the first bar chart only, so BarCharts must not be empty.
            cviewoptions=((BarChart)(BarCharts[0])).cviewoptions.Clone();
            cviewoptions.LineWidth=4;
            Width=width;
            Height=height;
            cviewoptions.Title="Statistics Chart";
            //adding one single group of all values
            CreateAllValuesGroup();
            // Always one "All Entries" group. Then, if every series gave at most two points, there
            // is one group per bar chart (only when there is more than one chart); otherwise there
            // is one group per series.
            if (!MoreThan3)
            {
                if (BarCharts.Count>1) 
                    CreateEachBarChartGroups(BarCharts);
            }
            else
                CreateEachSeriesGroups(BarCharts);
            PrepChart();
        }

        /// <summary>
        /// The caller's groups are added after "All Entries", so their indices must refer to
        /// positions in data before PrepChart sorts it; SortData then renumbers them.
        /// </summary>
        public StatisticsChart(DataSeries data,ArrayList svo,ArrayList Groups,ArrayList Names,string Title)
        {
            AllSeriesData=data; //assuming that they are the same size!
            AllSeriesNames=Names;
            sviewoptions=svo;
            cviewoptions=new ChartViewOptions();
            cviewoptions.Title=Title;
            this.Groups=new ArrayList();
            CreateAllValuesGroup();
            foreach (StatisticsGroup sg in Groups)
                this.Groups.Add(sg);
            cviewoptions.LineWidth=4;
            Width=500;
            Height=500;
            PrepChart();
        }

        /// <summary>
        /// Fills ListBmp in one of two modes. In Average mode, or when there are more points than
        /// STATISTICS_MAX_SERIES, it lists one colored row per group and turns highlighting off.
        /// Otherwise it lists one row per shown point and frames the selected one.
        /// </summary>
        private  void DrawListBmp()
        {
            if (AllSeriesData.PointsCount==0) return;
            Graphics g;
            int Width,counter;
            // Group mode keeps the current NUnitsFont and does not call AdjustUnitsFont.
            if (Average||AllSeriesData.PointsCount>ChartViewOptions.STATISTICS_MAX_SERIES)
            {
                NHighLight=cviewoptions.Highlight;
                cviewoptions.Highlight=false;
                // Graphics.FromImage throws on a zero-size image, so the method stops here.
                if (ListBmp.Width==0||ListBmp.Height==0) return;
                g=Graphics.FromImage(ListBmp);
                Width=CalcListBoxWidth(g);
                if (Width==0) Width=50;
                // The width comes from the widest label, with a 50 pixel minimum when nothing was
                // measured. The height follows FullBmp so that the legend is as tall as the whole
                // chart.
                ListBmp=new Bitmap(Width,FullBmp.Height);
                g=Graphics.FromImage(ListBmp);
                g.Clear(cviewoptions.UnitsBackGround);
                // Row r sits at y = r * font height; with a 15 pixel font the third group (r=2)
                // starts at y=30.
                for (counter=0;counter<Groups.Count;counter++)
                {
                    g.FillRectangle(new SolidBrush(((StatisticsGroup)Groups[counter]).ViewColor),
                        1,counter*cviewoptions.NUnitsFont.Height,ListBmp.Width-1,cviewoptions.NUnitsFont.Height);
                    g.DrawString(((StatisticsGroup)Groups[counter]).Name,cviewoptions.NUnitsFont,
                        new SolidBrush(Color.White),1,counter*cviewoptions.NUnitsFont.Height);
                }
                return;
            }
            g=Graphics.FromImage(ListBmp);
            AdjustUnitsFont(g);
            Width=CalcListBoxWidth(g);
            if (Width==0) Width=20;
            ListBmp=new Bitmap(Width,FullBmp.Height);
            g=Graphics.FromImage(ListBmp);
            g.Clear(cviewoptions.UnitsBackGround);
            int count=0;
            // Starts at Selected and is replaced by the row position of the selected point when
            // that point is shown. Hidden points take no row, so list rows and point indices
            // differ.
            int scount=Selected;
            for (counter=0;counter<AllSeriesNames.Count;counter++)
            {
                if (((SeriesViewOptions)sviewoptions[counter]).Show)
                {
                    g.FillRectangle(new SolidBrush(((SeriesViewOptions)sviewoptions[counter]).ViewColor),
                        1,count*cviewoptions.NUnitsFont.Height,ListBmp.Width-1,cviewoptions.NUnitsFont.Height);
                    g.DrawString((string)AllSeriesNames[counter],cviewoptions.NUnitsFont,
                        new SolidBrush(Color.White),1,count*cviewoptions.NUnitsFont.Height);
                    // Converts the point index to its row: if points 0 and 2 are shown and point 2
                    // is selected, the frame is drawn at row 1.
                    if (counter==Selected)
                        scount=count;
                    count++;
                }
            }
            if (cviewoptions.Highlight)
                g.DrawRectangle(new Pen(new SolidBrush(cviewoptions.SelectionColor),2),
                    1,scount*cviewoptions.NUnitsFont.Height,ListBmp.Width-1,cviewoptions.NUnitsFont.Height);
            String Vers="Data-Lightning 0.1 (c) Demo";
            // The text is measured horizontally but drawn vertically, so Sf.Height is used as its
            // width and Sf.Width as its height to fit it into the bottom-right corner.
            SizeF Sf=g.MeasureString(Vers,cviewoptions.NUnitsFont);
            g.DrawString(Vers,cviewoptions.NUnitsFont,
                new SolidBrush(cviewoptions.BackColor),ListBmp.Width-Sf.Height,ListBmp.Height-Sf.Width,
                new StringFormat(StringFormatFlags.DirectionVertical));
        }

        public void Redraw()
        {
            Redraw(FullBmp.Width,FullBmp.Height);
        }
        /// <summary>
        /// Builds FullBmp at the given size. The list bitmap is drawn first so that its width is
        /// known, the chart gets the rest of the width, and the two are joined side by side.
        /// </summary>
        public void Redraw(int width,int height)
        {
            // A zero size would make Bitmap construction throw, and an empty series leaves nothing
            // to draw, so the previous FullBmp is kept in both cases.
            if (width==0||height==0) return;
            if (AllSeriesData.PointsCount==0) return;
            // A blank FullBmp of the target size is set first because DrawListBmp and the font
            // helpers read its height and width.
            FullBmp=new Bitmap(width,height);
            DrawListBmp();
            // The chart area is the full width minus the legend width; for example 600 minus a 120
            // pixel list leaves 480 pixels for Draw.
            Draw(width-ListBmp.Width,height);
            DrawListBmp();
            Bitmap b=new Bitmap(width,height);
            Graphics g=Graphics.FromImage(b);
            g.DrawImage(Bmp,0,0);
            g.DrawImage(ListBmp,width-ListBmp.Width,0);
            g.Dispose();
            FullBmp=b;
        }

        /// <summary>
        /// Returns the width in pixels of the widest legend label, plus TagWidth of padding on each
        /// side. The labels are either the names of shown points or the group names, under the same
        /// mode rule as DrawListBmp.
        /// </summary>
        private int CalcListBoxWidth(Graphics g)
        {
            int Width=0;
            ArrayList ToCheck=new ArrayList();
            if (!Average) 
            {
                for (int counter=0;counter<sviewoptions.Count;counter++)
                    if (((SeriesViewOptions)sviewoptions[counter]).Show)
                        ToCheck.Add((string)AllSeriesNames[counter]);
                // With too many points the point names are thrown away and the group names are
                // measured instead, matching the group mode of DrawListBmp.
                if (AllSeriesData.PointsCount>ChartViewOptions.STATISTICS_MAX_SERIES) 
                {
                    ToCheck.Clear();
                    foreach (StatisticsGroup sg in Groups)
                        ToCheck.Add(sg.Name);
                }
            }
            else
            {
                foreach (StatisticsGroup sg in Groups)
                    ToCheck.Add(sg.Name);
            }
            for (int counter=0;counter<ToCheck.Count;counter++)
            {
                String numbering="";
                // The number prefix is the position in ToCheck, so "3 " is added to the fourth
                // label; this makes labels wider only when numbering is on.
                if (cviewoptions.ShowSeriesNumbering) numbering=counter.ToString()+" ";
                string s=numbering+(string)ToCheck[counter];
                SizeF sf=g.MeasureString(s,cviewoptions.NUnitsFont);
                if (sf.Width>Width) Width=(int)sf.Width;
            }
            Width+=cviewoptions.TagWidth*2;
            return Width;
        }

        /// <summary>
        /// Makes one group per series of each bar chart. Indices are handed out consecutively in
        /// the same order the constructor appended the points, so each group covers exactly its
        /// series' points in the unsorted list.
        /// </summary>
        private void CreateEachSeriesGroups(ArrayList BarCharts)
        {
            int count=0;
            Calculations cal=new Calculations();
            for (int counter=0;counter<BarCharts.Count;counter++)
            {
                // The decimate calculation is repeated here so that the point counts per series
                // match those used when AllValues was filled.
                SeriesCollection sc=cal.DoCalc(Calculation.ID_DECIMATE,((BarChart)BarCharts[counter]).Data,2);
                for (int counter2=0;counter2<((BarChart)BarCharts[counter]).Data.SeriesCount;counter2++)
                {
                    ArrayList Ind=new ArrayList();
                    for (int counter3=0;counter3<sc.Series(counter2).PointsCount;counter3++)
                    {
                        Ind.Add(count);
                        count++;
                    }
                    StatisticsGroup sg=new StatisticsGroup((int[])Ind.ToArray(typeof(int)),
                        ((BarChart)BarCharts[counter]).Data.Series(counter2).Name,RandomColor());
                    Groups.Add(sg);
                }
            }
        }

        /// <summary>
        /// Makes one group per bar chart, with one consecutive index for each of its series. This
        /// is used only when no series had three or more points.
        /// </summary>
        private void CreateEachBarChartGroups(ArrayList BarCharts)
        {
            int count=0;
            for (int counter=0;counter<BarCharts.Count;counter++)
            {
                ArrayList Ind=new ArrayList();
                for (int counter2=0;counter2<((BarChart)BarCharts[counter]).Data.SeriesCount;counter2++)
                {
                    Ind.Add(count);
                    count++;
                }
                StatisticsGroup sg=new StatisticsGroup((int[])Ind.ToArray(typeof(int)),
                    ((BarChart)BarCharts[counter]).Data.Name,RandomColor());
                Groups.Add(sg);
            }
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so each channel is in 130..254; the result is
        /// always a light, opaque color.
        /// </summary>
        private Color RandomColor()
        {
            int a=rnd.Next(130,255);
            int b=rnd.Next(130,255);
            int c=rnd.Next(130,255);
            return Color.FromArgb(a,b,c);
        }

        /// <summary>
        /// Adds a group holding every index 0..PointsCount-1, so that before any filtering every
        /// point falls into at least one band.
        /// </summary>
        private void CreateAllValuesGroup()
        {
            int [] Ind=new int[AllSeriesData.PointsCount];
            for (int counter=0;counter<AllSeriesData.PointsCount;counter++)
                Ind[counter]=counter;
            Groups.Add(new StatisticsGroup(Ind,"All Entries",Color.CornflowerBlue));
        }

        /// <summary>
        /// SortByY fills Positions so that new index k came from old index Positions[k]. Names and
        /// options are rebuilt in that order. Each group's old index is then replaced by the k
        /// whose Positions[k] equals it. For example, Positions = [2,0,1] turns group index 0 into
        /// 1 and index 2 into 0.
        /// </summary>
        public void SortData()
        {
            AllSeriesData.SortByY();
            ArrayList NewSVO=new ArrayList();
            ArrayList NewNames=new ArrayList();
            for (int counter=0;counter<AllSeriesData.Positions.Count;counter++)
            {
                NewNames.Add((string)AllSeriesNames[(int)AllSeriesData.Positions[counter]]);
                NewSVO.Add(((SeriesViewOptions)sviewoptions[(int)AllSeriesData.Positions[counter]]).Clone());
            }
            //now we have news names, we have to fix indices in groups
            for (int counter=0;counter<Groups.Count;counter++)
            {
                // The search scans all positions for every group index, so the work grows with the
                // group size times the point count. An old index not found in Positions leaves 0
                // in its slot.
                int [] indices=new int[((StatisticsGroup)Groups[counter]).Indices.Length];
                for (int counter2=0;counter2<((StatisticsGroup)Groups[counter]).Indices.Length;counter2++)
                    for (int counter3=0;counter3<AllSeriesData.Positions.Count;counter3++)
                    {
                        if ((int)AllSeriesData.Positions[counter3]==((StatisticsGroup)Groups[counter]).Indices[counter2])
                            indices[counter2]=counter3;
                    }
                ((StatisticsGroup)Groups[counter]).Indices=indices;
            }
            sviewoptions=NewSVO;
            AllSeriesNames=NewNames;
            // Rebuilds the series from its own reordered points.
            AllSeriesData.BecomeDataSeries(new DataSeries(AllSeriesData.Points));
        }
		
        /// <summary>
        /// Creates Bitmap 
        /// </summary>
        public void CreateBitmap(int Width,int Height)
        {
            if (Width==0||Height==0) return;
            //bitmap must not be 0width
            if (Width<=0) Width=50;
            Bmp=new Bitmap(Width,Height);
            this.Width=Width;
            this.Height=Height;
        }

        /// <summary>
        /// The write order here (count, then option and name pairs, data, group count, groups,
        /// chart options, Average, Alpha_p_index, TTestGroup) must match LoadFromStream exactly.
        /// </summary>
        public void SaveAs(BinaryWriter writer)
        {
            writer.Write(sviewoptions.Count);
            for (int counter=0;counter<sviewoptions.Count;counter++)
            {
                ((SeriesViewOptions)sviewoptions[counter]).SaveToStream(writer);
                writer.Write((string)AllSeriesNames[counter]);
            }
            AllSeriesData.SaveToFileStream(writer);
            writer.Write(Groups.Count);
            for (int counter=0;counter<Groups.Count;counter++)
                ((StatisticsGroup)Groups[counter]).SaveToStream(writer);
            cviewoptions.SaveToStream(writer);
            writer.Write(Average);
            writer.Write(Alpha_p_index);
            writer.Write(TTestGroup);
        }


        /// <summary>
        /// Fits the legend font to the longest point name. If that name is narrower than
        /// MAX_LIST_WIDTH in the base LaddersFont, the base font is used. Otherwise the candidate
        /// ret grows by 1 while it renders under 230 pixels and shrinks by 1.1 while it is wider
        /// than MAX_LIST_WIDTH, by recursion.
        /// </summary>
        private void AdjustUnitsFontX(Graphics g,ref System.Drawing.Font ret)
        {
            String LongestSeries="";
            for (int counter=0;counter<AllSeriesNames.Count;counter++)
                if (((string)AllSeriesNames[counter]).Length>LongestSeries.Length)
                    LongestSeries=(string)AllSeriesNames[counter];
            SizeF FullSize=g.MeasureString(LongestSeries,cviewoptions.LaddersFont);
            SizeF CurSize=g.MeasureString(LongestSeries,ret);
            if (FullSize.Width<ChartViewOptions.MAX_LIST_WIDTH) 
            {
                ret=(System.Drawing.Font)cviewoptions.LaddersFont.Clone();
                return;
            }
            if (CurSize.Width<230) 
            {
                // Growth is allowed only while the chart's stored NUnitsFont is smaller than 20.
                if (cviewoptions.NUnitsFont.Size<20) //don't limit incr
                {
                    ret=new Font(cviewoptions.LaddersFont.Name,ret.Size+1);
                    AdjustUnitsFontX(g,ref ret);
                    return;
                }
            }
            else
            {
                // The base font is too wide but the candidate fits, so the candidate is kept.
                if (FullSize.Width>ChartViewOptions.MAX_LIST_WIDTH&&CurSize.Width<ChartViewOptions.MAX_LIST_WIDTH) return;
                if (CurSize.Width>ChartViewOptions.MAX_LIST_WIDTH) //decremanting
                {
                    if (FullSize.Width<ChartViewOptions.MAX_LIST_WIDTH) //decremanting
                    {
                        ret=(System.Drawing.Font)cviewoptions.LaddersFont.Clone();
                        return;
                    }
                    // The size floor of 2 ends the shrinking recursion even when nothing fits.
                    if (ret.Size>2)
                    {
                        ret=new Font(cviewoptions.LaddersFont.Name,ret.Size-(float)1.1);
                        AdjustUnitsFontX(g,ref ret);
                    }
                }
            }
        }

        /// <summary>
        /// Works out a width-fitted and a height-fitted candidate from LaddersFont and stores the
        /// smaller one as NUnitsFont, so that legend labels fit both across and down.
        /// </summary>
        private void AdjustUnitsFont(Graphics g)
        {
            Font X=(System.Drawing.Font)cviewoptions.LaddersFont.Clone();
            Font Y=(System.Drawing.Font)cviewoptions.LaddersFont.Clone();
            AdjustUnitsFontX(g,ref Y);
            AdjustUnitsFontY(g,ref X);
            if (Y.Size<X.Size)
                cviewoptions.NUnitsFont=(Font)Y.Clone();
            else
                cviewoptions.NUnitsFont=(Font)X.Clone();
        }

        /// <summary>
        /// Fits the legend font so that Count rows of "L" height fit FullBmp. Count is the number
        /// of shown points, or the number of groups in group mode. For example, 30 rows of 15
        /// pixels need 450 pixels, which is more than a 400 pixel bitmap, so the font shrinks by
        /// 1.3 per step.
        /// </summary>
        private void AdjustUnitsFontY(Graphics g,ref System.Drawing.Font ret)
        {
            //important is that Height!
            int Count=ShowingCount();
            if (Average||AllSeriesData.PointsCount>ChartViewOptions.STATISTICS_MAX_SERIES) Count=Groups.Count;
            SizeF FullSize=g.MeasureString("L",cviewoptions.LaddersFont);
            SizeF CurSize=g.MeasureString("L",ret);
            float FullHeight=Count*FullSize.Height;
            float CurHeight=Count*CurSize.Height;
            // If the base font fits, the candidate is reset to it before the later checks run.
            if (FullHeight<FullBmp.Height) 
            {
                ret=(System.Drawing.Font)cviewoptions.LaddersFont.Clone();
            }
            if (FullHeight<FullBmp.Height&&CurHeight>FullBmp.Height)
            {
                ret=(System.Drawing.Font)cviewoptions.LaddersFont.Clone();
                return;
            }
            //if both are too big
            if (CurHeight>FullBmp.Height&&FullHeight>FullBmp.Height)
            {
                // The size floor of 2 stops the shrinking; below it the oversized font is kept.
                if (ret.Size>2) //don't limit incr
                {
                    ret=new Font(cviewoptions.LaddersFont.Name,ret.Size-(float)(1.3));
                    AdjustUnitsFontY(g,ref ret);
                    return;
                }
            }
            else
            {
                //increasing
                if (CurHeight<FullBmp.Height-50)
                {
                    if (ret.Size<10)
                    {
                        ret=new Font(cviewoptions.LaddersFont.Name,ret.Size+(float)1.1);
                        AdjustUnitsFontY(g,ref ret);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the file for reading and fills all fields through LoadFromStream. The caller must
        /// still run PrepChart, as the file constructor does.
        /// </summary>
        public void LoadFromFile(string Filename)
        {
            try
            {
                using (FileStream FS=File.OpenRead(Filename))
                {
                    BinaryReader BR=new BinaryReader(FS);
                    LoadFromStream(BR);
                    BR.Close();
                    FS.Close();
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Replaces the lists, data, groups and options with the stream's content, in SaveAs order.
        /// A reader left at the wrong position gives misaligned fields or an end-of-stream
        /// exception.
        /// </summary>
        public void LoadFromStream(BinaryReader reader)
        {
            try
            {
                int count=reader.ReadInt32();
                sviewoptions=new ArrayList();
                AllSeriesNames=new ArrayList();
                for (int counter=0;counter<count;counter++)
                {
                    SeriesViewOptions svo=new SeriesViewOptions();
                    svo.ReadFromStream(reader);
                    sviewoptions.Add(svo);
                    AllSeriesNames.Add(reader.ReadString());
                }
                AllSeriesData=new DataSeries();
                AllSeriesData.ReadFromFileStream(reader);
                int counter_count=reader.ReadInt32();
                Groups=new ArrayList();
                for (int counter=0;counter<counter_count;counter++)
                {
                    // Each group reads its own record from the reader, so the groups consume the
                    // stream in the order they were saved.
                    StatisticsGroup sg=new StatisticsGroup(reader);
                    Groups.Add(sg);
                }
                cviewoptions=new ChartViewOptions();
                cviewoptions.ReadFromStream(reader);
                Average=reader.ReadBoolean();
                Alpha_p_index=reader.ReadInt32();
                TTestGroup=reader.ReadInt32();
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file, and the stream is closed by the using block
        /// after the writer is closed.
        /// </summary>
        public void SaveAs(string FileName)
        {
            try
            {
                using (FileStream FS=File.Open(FileName,FileMode.Create,FileAccess.ReadWrite,FileShare.ReadWrite))
                {
                    BinaryWriter BW=new BinaryWriter(FS);
                    SaveAs(BW);
                    BW.Close();
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Resizes Bmp first; the parameterless Draw uses the stored Width and Height.
        /// </summary>
        public void Draw(int Width,int Height)
        {
            CreateBitmap(Width,Height);
            Draw();
        }

        /// <summary>
        /// It's important to call this method and when after data is updated 
        /// </summary>
        public void UpdateSVO()
        {
            //syncronizing svo names with allseriesnames
            for (int counter=0;counter<sviewoptions.Count;counter++)
                ((SeriesViewOptions)sviewoptions[counter]).Name=(string)AllSeriesNames[counter];
        }

        /// <summary>
        /// Counts the points whose Show flag is set, whether or not they are in a group; used as
        /// the row count for legend fitting.
        /// </summary>
        private int ShowingCount()
        {
            int result=0;
            foreach (SeriesViewOptions svo in sviewoptions)
                if (svo.Show)
                    result++;
            return result;
        }

        public StatisticsChart Clone()
        {
            return new StatisticsChart(this);
        }

        private bool IndexShown(int index)
        {
            return ((SeriesViewOptions)(sviewoptions[index])).Show;
        }

        /// <summary>
        /// The new point's x is its position at the end of the series, for example 7 when there
        /// were 7 points. The point is then sorted into place together with its name and a randomly
        /// colored option. Groups are left as they are; SortData only renumbers their existing
        /// indices.
        /// </summary>
        public  void AddItem(string Name,double Value)
        {
            DataPoint dp=new DataPoint(AllSeriesData.PointsCount,Value);
            AllSeriesData.AddPoint(dp);
            AllSeriesNames.Add(Name);
            sviewoptions.Add(new SeriesViewOptions(RandomColor()));
            SortData();
            UpdateSVO();
        }

        /// <summary>
        /// Don't forget to initiate CreateBitmap (or Draw) if you need to change 
        /// Bitmap size
        /// </summary>
        public void Draw()
        {
            if (Width==0||Height==0) return;
            // Any exception thrown while drawing is caught by the empty handler at the end, so Bmp
            // can be left partly painted with no error reported.
            try
            {

                // The rounding digits are set from the value range before the empty check, so they
                // are updated even when nothing is drawn.
                cviewoptions.AdjustRoundToDecimals(AllSeriesData.BiggestValue(),AllSeriesData.SmallestValue());
                if (AllSeriesData.PointsCount==0||Groups.Count==0) return;
                Graphics g=Graphics.FromImage(Bmp);
                g.Clear(cviewoptions.BackColor);
                // The fonts are fitted before any text is measured, because NTitleFont and
                // NLaddersFont are used in the measurements below.
                AdjustTitleFont(g);
                AdjustLaddersFontX(g);
                //drawing title
                Brush b=new SolidBrush(cviewoptions.LaddersColor);
                SizeF s=g.MeasureString(cviewoptions.Title,cviewoptions.NTitleFont);
                g.DrawString(cviewoptions.Title,cviewoptions.NTitleFont,b,
                    Bmp.Width/2-s.Width/2,cviewoptions.TagWidth);
                String s1=cviewoptions.ChartUnits;
                s=g.MeasureString(s1,cviewoptions.NLaddersFont);
                g.DrawString(s1,cviewoptions.NLaddersFont,b,
                    Bmp.Width-cviewoptions.XOffset/2-s.Width,Height-cviewoptions.YOffset/2);
                Pen p;
                p=new Pen(cviewoptions.StatsLinesColor,(float)cviewoptions.LaddersLineWidth);
                // Integer band height: 500 pixels with a YOffset of 50 and 3 groups gives
                // (500-100)/3 = 133.
                int GroupsHeight=(this.Height-cviewoptions.YOffset*2)/Groups.Count;
                //drawing names of statistics groups
                //calculating min placement at the top
                string T="txt";
                SizeF FSize=g.MeasureString(T,cviewoptions.NLaddersFont);
                // Two text lines of height are reserved at the top of each band (name and N) and
                // at the bottom (Average summary line).
                int HiAdd=(int)(FSize.Height*2);			
                DrawBorderAndLabels(g);
                // Gives the same pixels per unit that DrawBorderAndLabels uses for the scale, so
                // the ticks line up with the axis labels.
                double Mult=XMult();
                for (int counter=0;counter<Groups.Count;counter++)
                {
                    int Hi=counter*GroupsHeight+HiAdd+cviewoptions.YOffset;
                    SizeF Sf=g.MeasureString(((StatisticsGroup)Groups[counter]).Name,cviewoptions.NTitleFont);
                    // N counts only the members whose Show flag is set.
                    string s2=((StatisticsGroup)Groups[counter]).Name+" N="+ShowingIndicesInGroup(counter).ToString()+" ";
                    g.DrawString(s2,cviewoptions.NLaddersFont,b,
                        (int)(Width/2-Sf.Width/2),counter*GroupsHeight+cviewoptions.YOffset+
                        cviewoptions.TagWidth);
                    //drawing horizontals
                    g.DrawLine(p,cviewoptions.XOffset,GroupsHeight*counter+cviewoptions.YOffset,Width-cviewoptions.XOffset,GroupsHeight*counter+cviewoptions.YOffset);
                    // Tick lines run from below the top reserve to above the bottom reserve. With
                    // GroupsHeight 133 and HiAdd 30, a line starts at Hi and ends 73 pixels lower.
                    int Y2=Hi+GroupsHeight-2*HiAdd;
                    int Y1=Hi;
                    // When the band leaves 2 pixels or less, a 4 pixel line is centred on the
                    // midpoint instead. Y1 and Y2 are swapped in order, which is harmless for
                    // DrawLine.
                    if (Y2-Y1<=2) //fix for too low dose
                    {
                        int D=(Y2+Y1)/2;
                        Y1=D+2;
                        Y2=D-2;
                    }
                    if (!Average)
                    {
                        for (int counter2=0;counter2<((StatisticsGroup)Groups[counter]).Indices.Length;counter2++)
                        {
                            if (((SeriesViewOptions)sviewoptions[((StatisticsGroup)Groups[counter]).Indices[counter2]]).Show)
                            {
                                Pen P1=new Pen(new SolidBrush(((SeriesViewOptions)sviewoptions[((StatisticsGroup)Groups[counter]).Indices[counter2]]).ViewColor),(float)cviewoptions.LineWidth);
                                // The x position is measured from the smallest shown value. For
                                // example, y=12, smallest=2, Mult=37.3, TagWidth=5, LineWidth=4
                                // gives 373+5+8 = 386, and the line is then drawn at 386 +
                                // XOffset.
                                double X=((AllSeriesData.DataPoint(((StatisticsGroup)Groups[counter]).Indices[counter2]).y-(AllSeriesData.DataPoint(SmallestShowingIndex()).y))*Mult+cviewoptions.TagWidth+cviewoptions.LineWidth*2);
                                g.DrawLine(P1,(int)X+cviewoptions.XOffset,Y1,(int)X+cviewoptions.XOffset,Y2); //+2 is LineWidth
                                if (cviewoptions._StatsShowNames)
                                {
                                    string _s=(string)AllSeriesNames[((StatisticsGroup)Groups[counter]).Indices[counter2]];
                                    SizeF Sf1=g.MeasureString(_s,cviewoptions._StatsNamesFont);
                                    // The name is drawn vertically, starting just under the band's
                                    // top reserve and raised by a quarter of its measured length.
                                    g.DrawString(_s,cviewoptions._StatsNamesFont,
                                        new SolidBrush(cviewoptions.LaddersColor),
                                        (float)((int)X+cviewoptions.XOffset),counter*GroupsHeight+cviewoptions.YOffset+HiAdd-Sf1.Width/4,
                                        new StringFormat(StringFormatFlags.DirectionVertical)
                                        );
                                }
                                //drawing a highlighting lines
                                if ((Selected==((StatisticsGroup)Groups[counter]).Indices[counter2])&&(cviewoptions.Highlight))
                                {
                                    // The frame is twice the line width wide and centred on the
                                    // tick, with a little extra height above and below the tick.
                                    double Wdth=cviewoptions.LineWidth/2;
                                    Pen P2=new Pen(new SolidBrush(cviewoptions.SelectionColor),(float)Wdth);
                                    g.DrawRectangle(P2,(int)(X+cviewoptions.XOffset-cviewoptions.LineWidth),Hi-(int)(cviewoptions.LineWidth*0.6f),(int)cviewoptions.LineWidth*2,GroupsHeight-HiAdd*2+(int)(cviewoptions.LineWidth*2*0.6f));
                                }
                            }
                        }
                    }
                    else
                    {
                        double mean=0;
                        double deviation=0;
                        //calculating average
                        ArrayList dp_a=new ArrayList();
                        // Only shown members go into the mean and the deviation.
                        for (int count2=0;count2<((StatisticsGroup)Groups[counter]).Indices.Length;count2++)
                        {
                            if (((SeriesViewOptions)sviewoptions[((StatisticsGroup)Groups[counter]).Indices[count2]]).Show)
                                dp_a.Add(AllSeriesData.DataPoint(((StatisticsGroup)Groups[counter]).Indices[count2]));
                        }
                        if (((StatisticsGroup)Groups[counter]).Indices.Length>0)
                        {
                            DataSeries ds=new DataSeries((DataPoint [])dp_a.ToArray(typeof(DataPoint)));
                            Calculation cal2=new Calculation(Calculation.ID_AVERAGE_OF,ds,ds.PointsCount);
                            Calculation cal3=new Calculation(Calculation.ID_STDDEV_OF,ds,ds.PointsCount);
                            mean=((DataSeries)cal2.Result).DataPoint(0).y;
                            deviation=((DataSeries)cal3.Result).DataPoint(0).y;
                        }
                        Pen Pen1=new Pen(new SolidBrush(((StatisticsGroup)Groups[counter]).ViewColor),(float)cviewoptions.LineWidth);
                        Pen Pen2=new Pen(new SolidBrush(cviewoptions.LaddersColor),2);
                        // Shifting by Stddev(), the largest group deviation, matches the axis,
                        // which starts at the smallest value minus Stddev() in Average mode. The
                        // left error-bar end therefore stays inside the plot.
                        double X=((mean-(AllSeriesData.DataPoint(SmallestShowingIndex()).y))+Stddev())*Mult+cviewoptions.TagWidth+cviewoptions.LineWidth*2;
                        // A horizontal bar from mean-deviation to mean+deviation is drawn at the
                        // band's middle; the next two lines draw 4 pixel end caps.
                        g.DrawLine(Pen2,(int)(X-deviation*Mult+cviewoptions.XOffset),Hi+(GroupsHeight-2*HiAdd)/2,(int)(X+deviation*Mult+cviewoptions.XOffset),Hi+(GroupsHeight-2*HiAdd)/2); //+2 is LineWidth
                        g.DrawLine(Pen2,(int)(X-deviation*Mult+cviewoptions.XOffset),Hi+(GroupsHeight-2*HiAdd)/2-2,(int)(X-deviation*Mult+cviewoptions.XOffset),Hi+(GroupsHeight-2*HiAdd)/2+2);
                        g.DrawLine(Pen2,(int)(X+deviation*Mult+cviewoptions.XOffset),Hi+(GroupsHeight-2*HiAdd)/2-2,(int)(X+deviation*Mult+cviewoptions.XOffset),Hi+(GroupsHeight-2*HiAdd)/2+2);
                        g.DrawLine(Pen1,(int)X+cviewoptions.XOffset,Y1,(int)X+cviewoptions.XOffset,Y2); //+2 is LineWidth
                        string line="[ Value = "+Math.Round(mean,cviewoptions.NRoundToDecimals)+" ] [ Standard deviation = "+Math.Round(deviation,cviewoptions.NRoundToDecimals)+" ]";
                        if (TTestGroup!=-1)
                        {
                            //testing if test possible
                            ArrayList DPA=new ArrayList();
                            for (int c_count=0;c_count<((StatisticsGroup)Groups[counter]).Indices.Length;c_count++)
                                if (((SeriesViewOptions)sviewoptions[((StatisticsGroup)Groups[counter]).Indices[c_count]]).Show)
                                    DPA.Add(AllSeriesData.DataPoint(((StatisticsGroup)Groups[counter]).Indices[c_count]).Clone());
                            if (DPA.Count!=0)
                            {
                                Calculation tc=new Calculation(Calculation.ID_STDDEV_OF,new DataSeries((DataPoint [])DPA.ToArray(typeof(DataPoint))),DPA.Count);
                                // The variance of this group's shown members.
                                double vs1=Math.Pow(((DataSeries)tc.Result).DataPoint(0).y,2);
                                //second one
                                ArrayList DPA2=new ArrayList();
                                double sum=0;
                                for (int c_count=0;c_count<((StatisticsGroup)Groups[TTestGroup]).Indices.Length;c_count++)
                                    if (((SeriesViewOptions)sviewoptions[((StatisticsGroup)Groups[TTestGroup]).Indices[c_count]]).Show)
                                    {
                                        DPA2.Add(AllSeriesData.DataPoint(((StatisticsGroup)Groups[TTestGroup]).Indices[c_count]).Clone());
                                        sum+=((DataPoint)(DPA2[DPA2.Count-1])).y;
                                    }
                                if (DPA2.Count>0)
                                {
                                    // sum becomes the mean of the reference group's shown members.
                                    sum/=DPA2.Count;
                                    Calculation tc2=new Calculation(Calculation.ID_STDDEV_OF,new DataSeries((DataPoint [])DPA2.ToArray(typeof(DataPoint))),DPA2.Count);
                                    double vs2=Math.Pow(((DataSeries)tc2.Result).DataPoint(0).y,2);
                                    //calcfinal
                                    double t=Math.Abs(sum-mean)/Math.Sqrt(vs1/DPA.Count+vs2/DPA2.Count);
                                    int n=DPA2.Count+DPA.Count-2;
                                    // The table decides significance at the level picked by
                                    // Alpha_p_index; a significant result adds "*" to the line.
                                    bool IsSig=_TTable.IsSignificant(t,Alpha_p_index,n);
                                    if (IsSig) line+=" [ T Test Relatively To "+((StatisticsGroup)Groups[TTestGroup]).Name+" : p = "+_TTable.ALPHA_PS[Alpha_p_index]+" t = "+Math.Round(t,cviewoptions.NRoundToDecimals)+" * ]";
                                    else line+=" [ T Test Relatively To "+((StatisticsGroup)Groups[TTestGroup]).Name+" : p = "+_TTable.ALPHA_PS[Alpha_p_index]+" t = "+Math.Round(t,cviewoptions.NRoundToDecimals)+" ]";
                                }
                            }
                        }
                        SizeF Sf2=g.MeasureString(line,cviewoptions.NLaddersFont);
                        g.DrawString(line,cviewoptions.NLaddersFont,b,
                            (int)(Width/2-Sf2.Width/2),counter*GroupsHeight+cviewoptions.YOffset+GroupsHeight-HiAdd+Sf2.Height/2);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Fits NLaddersFont to the widest axis content. That is the widest tag template repeated
        /// _YTagsCount times, or the Average and t-test line template, whichever is wider. The
        /// available width is FullBmp minus both XOffsets and the legend. The font shrinks by 1
        /// while both the base and current fonts overflow, and grows by 1.2 while the current one
        /// leaves over 100 pixels free.
        /// </summary>
        public void AdjustLaddersFontX(Graphics g)
        {
            float size_increment=0;
            double biggest=AllSeriesData.BiggestValue();
            string ADD="";
            for (int counter=0;counter<cviewoptions.NRoundToDecimals;counter++) ADD+="L";
            // A width template for a tag: the rounded largest value followed by one "L" per
            // decimal digit and ".-". For 123.4 with 2 decimals it is "123LL.-".
            string PRE=System.Math.Round(biggest,0).ToString()+ADD+".-";
            String s="";
            string s3="";
            //aranging s
            foreach (StatisticsGroup statg in Groups)
            {
                if (statg.Name.Length>size_increment) size_increment=statg.Name.Length;
                int cnt=statg._Indices.Count;
                if (cnt.ToString().Length>s3.Length) s3=statg._Indices.Count.ToString();
            }
            ADD="";
            // The "L" run is as long as the longest group name and stands in for that name in the
            // t-test template.
            for (int counter=0;counter<size_increment;counter++) ADD+="L";
            s="";
            if (Average) s=" [ Value = "+PRE+" ] [ Standard deviation = "+PRE+" ] ";
            if (TTestGroup!=-1) s+=" [ T Test Relatively To "+ADD+" : p = "+PRE+" t = "+PRE+" * ]";
            SizeF YSTags=g.MeasureString(PRE,cviewoptions.LaddersFont); 
            int YSTAdd=(int)(YSTags.Width*cviewoptions._YTagsCount);
            SizeF YTP=g.MeasureString(s,cviewoptions.LaddersFont);
            int YTPAdd=YSTAdd;
            if (YTP.Width>YSTAdd) YTPAdd=(int)YTP.Width;
            SizeF NSTags=g.MeasureString(PRE,cviewoptions.NLaddersFont);
            int NSTAdd=(int)(NSTags.Width*cviewoptions._YTagsCount);
            SizeF NTP=g.MeasureString(s,cviewoptions.NLaddersFont);
            int NTPAdd=NSTAdd;
            if (NTP.Width>NSTAdd) NTPAdd=(int)NTP.Width;
            // For example, FullBmp 600, XOffset 50 and a 120 pixel legend leave 380 pixels.
            int nBmpWidth=FullBmp.Width-2*cviewoptions.XOffset-ListBmp.Width;
            if (YTPAdd>nBmpWidth&&NTPAdd>nBmpWidth)
            {
                if (YTPAdd<NTPAdd) 
                    cviewoptions.NLaddersFont=(System.Drawing.Font)cviewoptions.LaddersFont.Clone();
                // The floor at size 2 ends the recursion when even tiny fonts overflow.
                if (cviewoptions.NLaddersFont.Size<2) 
                {
                    return; //no ladders font change otherwise stackoverflow
                }
                cviewoptions.NLaddersFont=new System.Drawing.Font(cviewoptions.LaddersFont.Name,cviewoptions.NLaddersFont.Size-1);
                AdjustLaddersFontX(g);
            }
            else if (NTPAdd<nBmpWidth-100) //don't limit incr
            {
                cviewoptions.NLaddersFont=new System.Drawing.Font(cviewoptions.LaddersFont.Name,cviewoptions.NLaddersFont.Size+(float)1.2);
                AdjustLaddersFontX(g);
            }
            else if (YTPAdd>nBmpWidth)
            {
                //there is not possible to increase
            }
            // Whenever the base font fits, it replaces any grown or shrunk candidate. The
            // band-height check follows in every case.
            if (YTPAdd<nBmpWidth)
                cviewoptions.NLaddersFont=(System.Drawing.Font)cviewoptions.LaddersFont.Clone();
            AdjustLaddersFontY(g);
        }

        /// <summary>
        /// Each band must hold three lines of text. For example, 400 pixels over 10 groups gives
        /// H=40; an "L" of 15 pixels needs 45, so the font shrinks by 1 and is checked again,
        /// stopping below size 3.
        /// </summary>
        public void AdjustLaddersFontY(Graphics g)
        {
            SizeF FSize=g.MeasureString("L",cviewoptions.NLaddersFont);
            int H=(int)((this.Height-2*cviewoptions.YOffset)/Groups.Count); //small hack
            if ((H-FSize.Height*3)<0)
            {
                if (cviewoptions.NLaddersFont.Size<3) return; //no ladders font change otherwise stackoverflow
                cviewoptions.NLaddersFont=new System.Drawing.Font(cviewoptions.LaddersFont.Name,cviewoptions.NLaddersFont.Size-1);
                AdjustLaddersFontY(g);
            }
        }

        /// <summary>
        /// Fits NTitleFont to the chart width. The base TitleFont is used when it fits; a grown
        /// font is used while it leaves over 100 pixels free, up to about size 31; and the font
        /// shrinks by 1 while both overflow, down to size 3.
        /// </summary>
        public void AdjustTitleFont(Graphics g)
        {
            // The first call starts from a copy of the base title font.
            if (cviewoptions.NTitleFont==null) 
                cviewoptions.NTitleFont=(System.Drawing.Font)cviewoptions.TitleFont.Clone();
            SizeF TitleSize=g.MeasureString(cviewoptions.Title,cviewoptions.TitleFont);
            SizeF NTitleSize=g.MeasureString(cviewoptions.Title,cviewoptions.NTitleFont);
            int Res=Width-(int)TitleSize.Width;
            int NRes=Width-(int)NTitleSize.Width;
            if (Res>0) 
            {
                cviewoptions.NTitleFont=(System.Drawing.Font)cviewoptions.TitleFont.Clone();
                return;
            }
            if (Res<0&&NRes>0)
            {
                if (NRes>100)
                {
                    if (cviewoptions.NTitleFont.Size>30) 
                    {
                        return; //max value for title increment
                    }
                    cviewoptions.NTitleFont=new System.Drawing.Font(cviewoptions.TitleFont.Name,cviewoptions.NTitleFont.Size+1);
                    AdjustTitleFont(g);
                }
                return;
            }
            if (NRes<0&&Res<0)
            {
                if (cviewoptions.NTitleFont.Size<4) 
                {
                    return;  //no title font change
                }
                cviewoptions.NTitleFont=new System.Drawing.Font(cviewoptions.TitleFont.Name,cviewoptions.NTitleFont.Size-1);
                AdjustTitleFont(g);
            }
        }

        /// <summary>
        /// Counts the shown members of a group, skipping indices beyond the end of sviewoptions;
        /// used for the "N=" label.
        /// </summary>
        private int ShowingIndicesInGroup(int groupindex)
        {
            int counter=0;
            foreach (int var in ((StatisticsGroup)(Groups[groupindex])).Indices)
                if (var<=sviewoptions.Count-1)
                    if (((SeriesViewOptions)(sviewoptions[var])).Show) counter++;
            return counter;
        }

        /// <summary>
        /// Returns pixels per value unit across the plot width. Only points that are shown and
        /// belong to some group set the range. For example, width 500, XOffset 50, TagWidth 5,
        /// LineWidth 4 and range 2..12 give (500-100-10-1-16)/10 = 37.3. In Average mode the range
        /// also widens by twice Stddev().
        /// </summary>
        private double XMult()
        {	
            if (AllSeriesData.PointsCount==0) return 1;
            ArrayList _indices=new ArrayList();
            int counter=0;
            foreach (SeriesViewOptions j in sviewoptions)
            {
                bool Contains=false;
                if (j.Show)
                {
                    foreach (StatisticsGroup g in Groups)
                        if (g.ContainsIndex(counter)) Contains=true;
                    if (Contains) _indices.Add(AllSeriesData.DataPoint(counter));
                }
                counter++;
            }
            DataSeries DS=new DataSeries((DataPoint [])_indices.ToArray(typeof(DataPoint)));
            DataPoint DPb=DS.DataPoint(DS.Biggest());
            DataPoint DPs=DS.DataPoint(DS.Smallest());
            // Equal largest and smallest values would make the range zero, so 5 is added to the
            // top value to keep the divisor non-zero.
            if (DPb.y==DPs.y) DPb.y+=5; //making sure no from-0 is selected
            double BY=DPb.y;
            double SY=DPs.y;
            if (Average)
            {
                return (Width-cviewoptions.XOffset*2-cviewoptions.TagWidth*2-1-cviewoptions.LineWidth*4)/
                    (BY-SY+2*Stddev());
            }
            else
                return (Width-cviewoptions.XOffset*2-cviewoptions.TagWidth*2-1-cviewoptions.LineWidth*4)/
                    (BY-SY);
        }

        /// <summary>
        /// Returns the largest standard deviation among the groups' shown members, or 0 when no
        /// group has any. It pads the scale on both sides in Average mode.
        /// </summary>
        private double Stddev()
        {
            double sd=0;
            for (int counter=0;counter<Groups.Count;counter++)
            {
                DataSeries ds=CreateSeriesFromGroup(counter);
                if (ds.PointsCount!=0)
                {
                    Calculation cal=new Calculation(Calculation.ID_STDDEV_OF,ds,ds.PointsCount);
                    if (cal.Result!=null)
                        if (((DataSeries)cal.Result).PointsCount>0)
                        {
                            double vv=((DataSeries)cal.Result).DataPoint(0).y;
                            if (vv>sd) sd=vv;
                        }
                }
            }
            return sd;
        }

        /// <summary>
        /// Copies the points of a group's shown members into a new series; hidden members are
        /// skipped.
        /// </summary>
        private DataSeries CreateSeriesFromGroup(int index)
        {
            ArrayList points=new ArrayList();
            for (int counter=0;counter<((StatisticsGroup)Groups[index]).Indices.Length;counter++)
                if (((SeriesViewOptions)sviewoptions[((StatisticsGroup)Groups[index]).Indices[counter]]).Show)
                    points.Add(AllSeriesData.DataPoint(((StatisticsGroup)Groups[index]).Indices[counter]).Clone());
            return new DataSeries((DataPoint [])points.ToArray(typeof(DataPoint)));
        }

        /// <summary>
        /// Draws the plot frame and the value axis along the bottom. It also sets XValMult and
        /// SmScrX, which ValueAtMouseX relies on. There are _YTagsCount+1 ticks, equally spaced in
        /// value. For example, range 2..12 with 5 tags gives a step of 2, and with Mult 37.3 a tick
        /// every 74.6 pixels.
        /// </summary>
        private void DrawBorderAndLabels(Graphics g)
        {
            //drawing rectangle
            Pen p=new Pen(cviewoptions.StatsLinesColor,(float)cviewoptions.LaddersLineWidth);
            g.DrawRectangle(p,
                cviewoptions.XOffset,cviewoptions.YOffset,
                Width-2*cviewoptions.XOffset,Height-cviewoptions.YOffset*2);
            Pen p2=new Pen(new SolidBrush(cviewoptions.UnitsBackGround),(float)cviewoptions.LaddersLineWidth);
            // A frame in the legend background color is drawn around the bitmap edge.
            g.DrawRectangle(p2,0,0,Bmp.Width,Bmp.Height);
            double Mult=XMult();
            //new lines horizontal
            //first we need value
            double YDiff=0;
            double BY=0;
            double SY=0;
            if (!Average)
            {
                BY=(AllSeriesData.DataPoint(LargestShowingIndex())).y;
                SY=(AllSeriesData.DataPoint(SmallestShowingIndex())).y;
            }
            else
            {
                BY=(AllSeriesData.DataPoint(LargestShowingIndex())).y+Stddev();
                SY=(AllSeriesData.DataPoint(SmallestShowingIndex())).y-Stddev();
            }
            YDiff=(BY-SY)/cviewoptions._YTagsCount;
            double MaxVal=YDiff*Mult;
            Brush b=new SolidBrush(cviewoptions.LaddersColor);
            // MaxVal / YDiff equals Mult, so the mouse conversion uses the same scale as the
            // ticks.
            XValMult=MaxVal/YDiff;
            double firstTagValue=0;
            if (!Average)
            {
                // With the tick x formula, a value v sits at v*Mult - SmScrX + XOffset.
                // ValueAtMouseX undoes this.
                SmScrX=((AllSeriesData.DataPoint(SmallestShowingIndex())).y)*Mult-cviewoptions.TagWidth-cviewoptions.LineWidth*2;	
                firstTagValue=(AllSeriesData.DataPoint(SmallestShowingIndex())).y;
            }
            else
            {
                SmScrX=((AllSeriesData.DataPoint(SmallestShowingIndex())).y-Stddev())*Mult-cviewoptions.TagWidth-cviewoptions.LineWidth*2;
                firstTagValue=((AllSeriesData.DataPoint(SmallestShowingIndex())).y-Stddev());
            }
            for (int counter=0;counter<cviewoptions._YTagsCount+1;counter++)
            {
                // Each tag value is rounded to the chart's decimal setting before it is measured,
                // so that it can be centred under its tick.
                double tagValue=System.Math.Round(firstTagValue+YDiff*counter,cviewoptions.NRoundToDecimals);
                string tagText=tagValue.ToString();
                SizeF Sf=g.MeasureString(tagText,cviewoptions.NLaddersFont);
                g.DrawLine(p,(int)(cviewoptions.XOffset+cviewoptions.TagWidth+counter*MaxVal+cviewoptions.LineWidth*2),
                    this.Height-cviewoptions.YOffset-cviewoptions.TagWidth,
                    (int)(cviewoptions.XOffset+cviewoptions.TagWidth+counter*MaxVal+cviewoptions.LineWidth*2),
                    this.Height-cviewoptions.YOffset+cviewoptions.TagWidth);
                g.DrawString(tagText,cviewoptions.NLaddersFont,b,(float)(int)(cviewoptions.XOffset+cviewoptions.TagWidth+counter*MaxVal-(int)(Sf.Width/2)+cviewoptions.LineWidth*2),
                    (float)(this.Height-cviewoptions.YOffset+cviewoptions.TagWidth));
            }
        }

        /// <summary>
        /// Returns the first index, in sorted order, of a point that is shown and belongs to some
        /// group, or 0 when there is none.
        /// </summary>
        public int SmallestShowingIndex()
        {
            for (int i=0;i<AllSeriesData.PointsCount;i++)
            {
                bool Contains=false;
                if (((SeriesViewOptions)(sviewoptions[i])).Show)
                {
                    foreach (StatisticsGroup g in Groups)
                        if (g.ContainsIndex(i)) Contains=true;
                    if (Contains) return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the last such index in sorted order. In Average mode it is always the last
        /// point, shown or not; with no match it is also the last point.
        /// </summary>
        public int LargestShowingIndex()
        {	
            if (Average)  return AllSeriesData.PointsCount-1;
            for (int i=AllSeriesData.PointsCount-1;i>=0;i--)
            {
                bool Contains=false;
                if (((SeriesViewOptions)(sviewoptions[i])).Show)
                {
                    foreach (StatisticsGroup g in Groups)
                        if (g.ContainsIndex(i)) Contains=true;
                    if (Contains) return i;
                }
            }
            return (AllSeriesData.PointsCount-1);
        }

        /// <summary>
        /// Returns the selected point's value, rounded like the axis tags, or 0 for an empty
        /// series.
        /// </summary>
        public double GetSelectedValue()
        {	
            if (AllSeriesData.PointsCount==0) return 0;
            return Math.Round(AllSeriesData.DataPoint(Selected).y,cviewoptions.NRoundToDecimals);
        }

        /// <summary>
        /// Converts a mouse x in Bmp coordinates back to a value. For example, Mult 37.3, XOffset
        /// 50 and SmScrX = 2*37.3-5-8 = 61.6: at x=436 this gives (436-50+61.6)/37.3 = 12.
        /// </summary>
        public double ValueAtMouseX(int MouseX)
        {
            return Math.Round((MouseX-cviewoptions.XOffset+SmScrX)/XValMult,cviewoptions.NRoundToDecimals);
        }
    }
}
