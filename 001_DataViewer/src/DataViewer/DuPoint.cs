/*
 * Pairs a System.Drawing Point with a DataPoint, storing both in public fields that callers can
 * change.
 */
using System.Drawing;

namespace DataViewer {
    public class DuPoint {
        public Point scrP = new Point(0, 0);
        public DataPoint dataP = new DataPoint(0, 0);

        /// <summary>
        /// Both arguments are stored as given and replace the origin defaults set on the fields.
        /// </summary>
        public DuPoint(Point scrP, DataPoint dataP) {
            this.scrP = scrP;
            this.dataP = dataP;
        }
    }
}
