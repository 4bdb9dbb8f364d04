/*
 * Holds the display settings for one data series (color, visibility, increment, vertical offset
 * and scale, units, name, averaging count and event flag). Clone copies them into a separate
 * instance, and SaveToStream and ReadFromStream turn them into and out of a binary record that has
 * no field tags. Because of that, the write order and the read order must match exactly.
 */
using System;
using System.Drawing;
using System.IO;

namespace DataViewer
{
    public class SeriesViewOptions
    {
        /// <summary>
        /// One shared generator, so each RandomColor call takes the next value from the same
        /// sequence instead of reseeding.
        /// </summary>
        private static Random rnd = new Random();

        private Color _Color;
        public Boolean _Show = true;
        public Double _Increment = 1.2;
        public int _YOffset = 0;
        public Double _YScale = 0.8;
        private bool _AlwaysSoleScaled = false;
        private string _YUnits = "Units";
        private string _Name = "";
        public int _XStdevOfSeries = -1;
        public int _YStdevOfSeries = -1;
        public int NumberInSeriesAverage = 0;
        public bool ShowEventsForSeries = true;

        /// <summary>
        /// Leaves _Color as the default Color (R, G and B all 0, alpha 0), so saving and reloading
        /// such an instance gives opaque black.
        /// </summary>
        public SeriesViewOptions() { }

        public static Color RandomColor()
        {
            int r, g, b;
            // The upper bound of Next is exclusive, so each channel falls in 130..254 and the
            // result is a light, fully opaque color.
            r = rnd.Next(130,255);
            g = rnd.Next(130, 255);
            b = rnd.Next(130, 255);
            return Color.FromArgb(r, g, b);
        }

        public SeriesViewOptions(Color color)
        {
            ViewColor = color;
        }

        public SeriesViewOptions Clone()
        {
            // Copies every stored field. The color is a struct and strings are immutable, so later
            // edits to either object never reach the other.
            SeriesViewOptions newObj = new SeriesViewOptions();
            newObj._Color = _Color;
            newObj._Increment = _Increment;
            newObj._Show = _Show;
            newObj._YOffset = _YOffset;
            newObj._YScale = _YScale;
            newObj._YUnits = _YUnits;
            newObj._Name = _Name;
            newObj._XStdevOfSeries = _XStdevOfSeries;
            newObj._YStdevOfSeries = _YStdevOfSeries;
            newObj.NumberInSeriesAverage = NumberInSeriesAverage;
            newObj._AlwaysSoleScaled = _AlwaysSoleScaled;
            newObj.ShowEventsForSeries = ShowEventsForSeries;
            return newObj;
        }

        public int XStdevOfSeries
        {
            get { return _XStdevOfSeries; }
            set { _XStdevOfSeries = value; }
        }

        public int YStdevOfSeries
        {
            get { return _YStdevOfSeries; }
            set { _YStdevOfSeries = value; }
        }

        public bool AlwaysSoleScaled {
            get {return _AlwaysSoleScaled;}
            set {_AlwaysSoleScaled = value;}
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Units
        {
            get { return _YUnits; }
            set { _YUnits = value; }
        }

        public void SaveToStream(BinaryWriter bwriter)
        {
            bwriter.Write(_Show);
            // Only R, G and B are written, so a translucent color reloads fully opaque.
            bwriter.Write(_Color.R);
            bwriter.Write(_Color.G);
            bwriter.Write(_Color.B);
            bwriter.Write(_Increment);
            bwriter.Write(_YOffset);
            bwriter.Write(_YScale);
            // Strings are written with a length prefix, and a null Units or Name makes this call
            // throw.
            bwriter.Write(_YUnits);
            bwriter.Write(_Name);
            bwriter.Write(_XStdevOfSeries);
            bwriter.Write(_YStdevOfSeries);
            bwriter.Write(NumberInSeriesAverage);
            bwriter.Write(_AlwaysSoleScaled);
            bwriter.Write(ShowEventsForSeries);
            // Flushes but does not close, so the caller can keep writing further records to the
            // same stream.
            bwriter.Flush();

        }

        public void ReadFromStream(BinaryReader breader)
        {
            // Reads in write order: a bool, three bytes, a double, an int, a double, two strings,
            // three ints and two bools. A shorter record throws EndOfStreamException partway
            // through, leaving some fields already overwritten.
            _Show = breader.ReadBoolean();
            byte r, g, b;
            r = breader.ReadByte();
            g = breader.ReadByte();
            b = breader.ReadByte();
            _Color = Color.FromArgb(r, g, b);
            _Increment = breader.ReadDouble();
            _YOffset = breader.ReadInt32();
            _YScale = breader.ReadDouble();
            _YUnits = breader.ReadString();
            _Name = breader.ReadString();
            _XStdevOfSeries = breader.ReadInt32();
            _YStdevOfSeries = breader.ReadInt32();
            NumberInSeriesAverage = breader.ReadInt32();
            _AlwaysSoleScaled = breader.ReadBoolean();
            ShowEventsForSeries = breader.ReadBoolean();
        }

        public Boolean Show
        {
            get { return _Show; }
            set { _Show = value; }
        }

        public Color ViewColor
        {
            get { return _Color; }
            set { _Color = value; }
        }
    }
}
