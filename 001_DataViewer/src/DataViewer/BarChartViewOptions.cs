/*
 * Holds the display settings for a bar chart: label and title fonts, title text, X and Y drawing
 * offsets, background colour, and the colour and line width of the ladder lines. Each value starts
 * with a default, so a new instance can be used without setting anything.
 */
using System.Drawing;

namespace DataViewer
{
	public class BarChartViewOptions
	{
		#region _________FIELDS___________
		public Font Font
		{
			get{return _Font;}
			set{_Font = value;}
		}
		private string _Title = "";
		public Font TitleFont
		{
			get{return _TitleFont;}
			set{_TitleFont = value;}
		}
		public string Title
		{
			get{return _Title;}
			set{_Title = value;}
		}
		public int XOffset = 50;
		public int YOffset = 50;
		/// <summary>
		/// These backing fields are public, so writing them directly has the same effect as setting
		/// Font or TitleFont.
		/// </summary>
		public  Font _Font = new Font("Arial",10,System.Drawing.FontStyle.Bold);
		public  Font _TitleFont = new Font("Times New Roman",12,System.Drawing.FontStyle.Regular);
		public Color BackColor
		{
			get{return _BackColor;}
			set{_BackColor = value;}
		}
		Color _BackColor = Color.Wheat;
        public Color LaddersColor
        {
            get { return _LaddersColor; }
            set { _LaddersColor = value; }
        }
        float _LaddersLineWidth = 1;
        public float LaddersLineWidth
        {
            get { return _LaddersLineWidth; }
            set { _LaddersLineWidth = value; }
        }
        Color _LaddersColor = Color.DarkGray;
		#endregion

		public BarChartViewOptions()
		{
		}
	}
}
