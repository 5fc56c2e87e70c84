using System;
using System.Collections.Generic;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.Sandre
{
	/// <summary>
	/// Prelevement
	/// </summary>
	public class Prelevement
	{
		/// <summary>
		/// Prelevement
		/// </summary>
		/// <param name="date">Date</param>
		/// <param name="support">Support</param>
		public Prelevement(DateTime date, string support)
		{
			// Starts with an empty analysis list so callers can add results straight away.
			Analysis = new List<Analysis>();
			Date = date;
			Support = support;
		}

		/// <summary>
		/// Gets or sets the date
		/// </summary>
		public DateTime Date { get; set; }

		/// <summary>
		/// Gets or sets the Support
		/// </summary>
		public string Support { get; set; }

		/// <summary>
		/// Gets or sets the analysis
		/// </summary>
		public List<Analysis> Analysis { get; set; }
	}
}
