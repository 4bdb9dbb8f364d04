using System;
using System.Collections;
using System.Globalization;
using System.IO;
using DataViewer;

// DataViewer example: reads time,value,value rows from a CSV file, smooths the first series with a
// moving average, adds trend lines to the collection and saves a line chart of it as an image.
// Usage: DataViewerExample.exe [data.csv] [chart.bmp|.jpg|.gif]
class Program
{
	static int Main(string[] args)
	{
		string csv = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.csv");
		string image = args.Length > 1 ? args[1] : "chart.bmp";

		ArrayList first = new ArrayList(), second = new ArrayList();
		foreach (string line in File.ReadAllLines(csv))
		{
			string[] f = line.Split(',');
			double t;
			if (f.Length < 3 || !double.TryParse(f[0], NumberStyles.Float, CultureInfo.InvariantCulture, out t))
				continue; // the header
			first.Add(new DataPoint(t, double.Parse(f[1], CultureInfo.InvariantCulture)));
			second.Add(new DataPoint(t, double.Parse(f[2], CultureInfo.InvariantCulture)));
		}
		SeriesCollection data = new SeriesCollection(Path.GetFileNameWithoutExtension(csv));
		data.AddSeries(new DataSeries((DataPoint[])first.ToArray(typeof(DataPoint)), "first"));
		data.AddSeries(new DataSeries((DataPoint[])second.ToArray(typeof(DataPoint)), "second"));

		DataSeries smooth = (DataSeries)new Calculation(Calculation.ID_SM_M_AVERAGE, data.Series(0), 3).Result;
		smooth.Name = "first, moving average of 3";
		data.AddSeriesNoTrim(smooth);

		SeriesCollection result = new Calculations().DoCalc(Calculations.ID_ADD_TRENDLINES, data);
		for (int i = 0; i < result.SeriesCount; i++)
			Console.WriteLine("{0}: {1} points, {2} .. {3}", result.Series(i).Name, result.Series(i).PointsCount,
				result.Series(i).SmallestValue(), result.Series(i).BiggestValue());

		DataChart chart = new DataChart(result, 800, 500);
		chart.cviewoptions.ViewMode = ChartViewOptions.VIEW_MODE_VALUES;
		chart.SaveAsImage(image);
		Console.WriteLine("chart saved to " + image);
		return 0;
	}
}
