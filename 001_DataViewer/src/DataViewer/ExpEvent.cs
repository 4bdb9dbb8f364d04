using System.IO;
using System.Drawing;

namespace DataViewer {
    /// <summary>
    /// An event that happens at a given time
    /// </summary>
    public class ExpEvent
    {
        /// <summary>
        /// The time at which this event happens
        /// </summary>
        public double AtTime;
        /// <summary>
        /// The vertical draw position on the graph
        /// </summary>
        public int YPos;
        /// <summary>
        /// The series the event belongs to (-1 is none)
        /// </summary>
        public int SeriesIndex;
        /// <summary>
        /// The bounding rectangle of the drawn flag
        /// </summary>
        public Rectangle Bounds;

        /// <summary>
        /// The description of this event
        /// </summary>
        public string Desc = "";
        /// <summary>
        /// Is this flag a northern one? Or southern?
        /// </summary>
        public bool IsNorth = true;
        /// <summary>
        /// Link to more data
        /// </summary>
        public string Link = "";

        public ExpEvent()
        {

        }
        public ExpEvent(BinaryReader breader) {
            ReadFromStream(breader);
        }
        /// <param name="AtTime"> the time at which this event happens</param>
        /// <param name="YPos">the vertical draw position on the graph</param>
        /// <param name="Desc">the description of this event</param>
        /// <param name="IsNorth">is this flag a northern one? Or southern?</param>
        public ExpEvent(double AtTime, int YPos, string Desc, bool IsNorth)
        {
            this.AtTime = AtTime;
            this.YPos = YPos;
            this.Desc = Desc;
            this.IsNorth = IsNorth;
        }

        /// <returns>A description including the time</returns>
        public string FullDesc()
        {
            Time t = new Time();
            return Desc + " " + t.ToDateString(AtTime) + " " + t.ToTimeString(AtTime);
        }

        /// <summary>
        /// Writes AtTime, YPos, Desc and IsNorth in this order, and ReadFromStream must read the
        /// same order and types. SeriesIndex, Link and Bounds are not stored.
        /// </summary>
        public void SaveToStream(BinaryWriter bwriter) {
            bwriter.Write(AtTime);
            bwriter.Write(YPos);
            // BinaryWriter throws on a null string, so Desc must not be null here.
            bwriter.Write(Desc);
            bwriter.Write(IsNorth);
            bwriter.Flush();
        }
        /// <summary>
        /// Fields missing from the stream keep their current values; an ExpEvent built from a
        /// reader has SeriesIndex 0, not -1.
        /// </summary>
        public void ReadFromStream(BinaryReader breader) {
            AtTime = breader.ReadDouble();
            YPos = breader.ReadInt32();
            Desc = breader.ReadString();
            IsNorth = breader.ReadBoolean();
        }

        /// <summary>
        /// Copies every field, including the ones SaveToStream leaves out.
        /// </summary>
        public ExpEvent Clone()
        {
            ExpEvent evt = new ExpEvent(this.AtTime, this.YPos, this.Desc, this.IsNorth);
            evt.SeriesIndex = this.SeriesIndex;
            evt.Link = this.Link;
            evt.Bounds = this.Bounds;
            return evt;
        }

    }


}
