using System;

namespace FendaVia.Influx.Monitoring.Sandre
{
	/// <summary>
	/// One discharge value for a parameter at a given time, with the destination it goes to.
	/// ComputePeriod is an integer with no unit stated here, and Value is a plain double, so a
	/// missing measurement cannot be told apart from zero.
	/// </summary>
	public class Rejet
	{
		/// <summary>
		/// Gets or sets the time
		/// </summary>
		public DateTime Time { get; set; }

		/// <summary>
		/// Gets or sets the compute period
		/// </summary>
		public int ComputePeriod { get; set; }

		/// <summary>
		/// Gets or sets the parameter code
		/// </summary>
		public string Parameter { get; set; }

		/// <summary>
		/// Gets or sets the support
		/// </summary>
		public string Support { get; set; }

		/// <summary>
		/// Gets or sets the destination code
		/// </summary>
		public string DestinationCode { get; set; }

		/// <summary>
		/// Gets or sets the destination type
		/// </summary>
		public SewageStructureType DestinationType { get; set; }

		/// <summary>
		/// Gets or sets the value
		/// </summary>
		public double Value { get; set; }

		/// <summary>
		/// Gets or sets the unit
		/// </summary>
		public string Unit { get; set; }
	}
}
