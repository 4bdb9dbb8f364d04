/*
 * Builds a 500 by 500 BarChart from a SeriesCollection. The input is passed through
 * GetModeXCollection and TrimByPointsNumber, then the ID_DUPLICATE calculation, and the chart's
 * view options are set from the source's X mode and Imprinted flag.
 */
namespace DataViewer
{
	public class ChartOps
	{
		public ChartOps()
		{
		}

		public BarChart ConvToBarChart(SeriesCollection Data)
		{
			Calculations calcs = new Calculations();
			SeriesCollection c_dc = Data.GetModeXCollection().TrimByPointsNumber();
			SeriesCollection c_bc = calcs.DoCalc(Calculation.ID_DUPLICATE,c_dc);
			BarChart result = new BarChart(c_bc,500,500);

			result.cviewoptions.IsSinglePointChart = true;
			result.Data.Imprinted = Data.Imprinted;
			// Only data that uses time as X and is not imprinted gets the DTX1 scale. Everything
			// else gets a value scale with one X tag, and imprinted data also copies its X mode
			// onto the chart's data.
			if (Data.DataXMode != SeriesCollection.TIME_AS_X || Data.Imprinted) 
			{
				result.cviewoptions.BarChartXScaleMode = ChartViewOptions.BAR_CHART_XSCALE_MODE_VALUES_X1; 
				if (Data.Imprinted)
				{
					result.Data.SetXMode(Data.DataXMode);
				}
				result.cviewoptions._XTagsCount = 1;
			}
			else result.cviewoptions.BarChartXScaleMode = ChartViewOptions.BAR_CHART_XSCALE_MODE_DTX1;

			return result;

		}
	}
}
