using System;
using System.Collections.Generic;
using System.Linq;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Indicators.Components;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Em2s;

namespace FendaVia.Influx.Monitoring.ECP
{
	/// <summary>
	/// An <see cref="ISamplesComputer"/> computing the theoretical population equivalent from a set of source samples.
	/// </summary>
	internal sealed class AreaIndicatorComputeAreaInstantTheoreticalPopulationEquivalent : ISamplesComputer
	{
		/// <summary>
		/// This sequence is enumerated by Any and again by Count on each computation, so it should
		/// be stable across enumerations.
		/// </summary>
		private readonly IEnumerable<DateTime> computationDays;

		/// <summary>
		/// Creates a new <see cref="AreaIndicatorComputeAreaInstantTheoreticalPopulationEquivalent"/>.
		/// </summary>
		/// <param name="computationDays">Days concerned by the computation.</param>
		/// <param name="theoreticalRejectionPerCapita">Theoretical daily rejection per capita.</param>
		public AreaIndicatorComputeAreaInstantTheoreticalPopulationEquivalent(IEnumerable<DateTime> computationDays, double theoreticalRejectionPerCapita)
		{
			ValidationHelper.IsNotNull(computationDays, nameof(computationDays));
			this.computationDays = computationDays;
			this.theoreticalRejectionPerCapita = theoreticalRejectionPerCapita;
		}

		private readonly double theoreticalRejectionPerCapita;

		/// <inheritdoc />
		public double? ComputeSamples(IIndicatorComputationContext computeContext)
		{
			// A rejection per capita of zero or below, or an empty day set, yields null rather
			// than a division by zero or a negative head count.
			if (this.theoreticalRejectionPerCapita <= 0 || !computationDays.Any())
			{
				return null;
			}

			IEnumerable<DataSample<double>> values = computeContext.Samples;
			// When every sample is missing, the result is null instead of zero. An empty sample
			// set also passes All, so it returns null too.
			if (values.All(s => s.IsMissing))
			{
				return null;
			}

			double totalRejection = 0;
			if (values.Any())
			{
				// Missing samples are left out of the sum rather than counted as zero.
				totalRejection = values.Where(s => s.IsNotMissing()).Sum(ds => ds.Value);
			}

			// Average daily rejection divided by the rejection per capita. For example, 3000 over
			// 10 days at 150 per capita gives 300 / 150 = 2.
			return totalRejection / computationDays.Count() / theoreticalRejectionPerCapita;
		}
	}

	/// <summary>
	/// An <see cref="ISamplesComputer"/> computing the linear infiltration factor from a set of source samples.
	/// </summary>
	internal sealed class AreaIndicatorComputeAreaLinearInfiltrationFactor : ISamplesComputer
	{
		private readonly IEnumerable<DateTime> computationDays;
		private readonly double linearNetwork;

		/// <summary>
		/// Creates a new <see cref="AreaIndicatorComputeAreaLinearInfiltrationFactor"/>.
		/// </summary>
		/// <param name="computationDays">Days concerned by the computation.</param>
		/// <param name="linearNetwork">The value of the LinearNetwork configured in the collection-system properties.</param>
		public AreaIndicatorComputeAreaLinearInfiltrationFactor(IEnumerable<DateTime> computationDays, double linearNetwork)
		{
			ValidationHelper.IsNotNull(computationDays, nameof(computationDays));
			this.computationDays = computationDays;
			this.linearNetwork = linearNetwork;
		}

		/// <inheritdoc />
		public double? ComputeSamples(IIndicatorComputationContext computeContext)
		{
			// A network length of zero or below, or no days, yields null so the division below is
			// never by zero.
			if (this.linearNetwork <= 0 || !computationDays.Any())
			{
				return null;
			}

			IEnumerable<DataSample<double>> values = computeContext.Samples;

			double cumulativeTotalVolume = 0;
			if (values.Any())
			{
				// Missing samples are left out of the sum, and an empty set leaves the total at zero.
				cumulativeTotalVolume = values.Where(s => s.IsNotMissing()).Sum(ds => ds.Value);
			}

			// Average daily volume per unit of network length. For example, 600 over 3 days on a
			// network of 50 gives 200 / 50 = 4.
			return cumulativeTotalVolume / computationDays.Count() / linearNetwork;
		}
	}
}
