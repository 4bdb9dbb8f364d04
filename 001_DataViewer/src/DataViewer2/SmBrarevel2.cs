namespace DataViewer2
{
	/// <summary>
	/// Summary description for SmBrarevel2.
	/// </summary>
	public class SmBrarevel2
	{
		/// <summary>
		/// Holds no state; the constructor does nothing.
		/// </summary>
		public SmBrarevel2()
		{

		}
	}
}
