using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.Sandre
{
	/// <summary>
	/// Analysis
	/// </summary>
	public class Analysis
	{
		/// <summary>
		/// Analysis
		/// </summary>
		/// <param name="sample">Sample</param>
		public Analysis(DataSample<double> sample)
		{
			Sample = sample;
		}

		/// <summary>
		/// Gets or sets the Support
		/// </summary>
		public string Support { get; set; }

		/// <summary>
		/// Gets the sample
		/// </summary>
		public DataSample<double> Sample { get; private set; }

		/// <summary>
		/// Gets or sets the comment
		/// </summary>
		public DataSamplesComment Comment { get; set; }

		/// <summary>
		/// Gets the InSitu
		/// </summary>
		public string InSitu
		{
			get
			{
				// Any non-blank lab code yields "2", otherwise "1"; the value depends only on
				// LabCode.
				if (!string.IsNullOrWhiteSpace(LabCode))
					return "2";
				return "1";
			}
		}

		/// <summary>
		/// Gets or sets the Detection Limit
		/// </summary>
		public double? DetectionLimit { get; set; }

		/// <summary>
		/// Gets or sets the SaturationLimit
		/// </summary>
		public double? SaturationLimit { get; set; }

		/// <summary>
		/// Gets or sets the Quantification Limit
		/// </summary>
		public double? QuantificationLimit { get; set; }

		/// <summary>
		/// Gets or sets the AnalysedFraction
		/// </summary>
		public string AnalysedFraction { get; set; }

		/// <summary>
		/// Gets or sets the Accreditation
		/// </summary>
		public string Accreditation { get; set; }

		/// <summary>
		/// Gets or sets the ParameterCode
		/// </summary>
		public string ParameterCode { get; set; }

		/// <summary>
		/// Gets or sets the Unit
		/// </summary>
		public string Unit { get; set; }

		/// <summary>
		/// Gets or sets the decimal offset
		/// </summary>
		public int DecimalOffset { get; set; }

		/// <summary>
		/// Gets or sets the laboratory name
		/// </summary>
		public string LabName { get; set; }

		/// <summary>
		/// Gets or sets the laboratory code
		/// </summary>
		public string LabCode { get; set; }

		/// <summary>
		/// Gets the remark
		/// </summary>
		public string Remark
		{
			get
			{
				// Order matters: a missing or invalid sample returns "0" before any limit is
				// compared against its value.
				if (DataSampleHelper.IsInvalidOrMissing(Sample))
					return "0";

				if (SaturationLimit.HasValue)
				{
					// Saturation is checked first, so a value above saturation gets "3" even if
					// other limits are set.
					if (Sample.Value > SaturationLimit.Value)
						return "3"; //3 - Réponse supérieure à la limite de saturation validée de la méthode
				}

				if (DetectionLimit.HasValue)
				{
					// With detection 0.5 and quantification 2, a value of 0.3 gives "2", 1.0 gives
					// "7", and 2.0 gives "1".
					if (Sample.Value < DetectionLimit.Value)
						return "2"; //2 - Réponse inférieure à la limite de détection validée de la méthode
				}

				if (QuantificationLimit.HasValue)
				{
					if (Sample.Value < QuantificationLimit.Value)
					{
						if (DetectionLimit.HasValue && Sample.Value >= DetectionLimit.Value)
							return "7"; //7 Réponse comprise entre la limite de détection et la limite de quantification validées de la méthode

						// Quantification 2 with no detection limit: a value of 1.0 gives "10".
						if (!DetectionLimit.HasValue)
							return "10"; //10 - Réponse inférieure à la limite de quantification validée de la méthode, la limite de détection n’étant pas notifiée
					}
				}

				// Also reached when every limit is unset.
				return "1"; //1 - Réponse correcte
			}
		}

		/// <summary>
		/// Gets the analysis status
		/// http://sandre.eaufrance.fr/atlas/srv/api/records/2429/attachments/5096145/FormatDonneesPV.pdf
		/// </summary>
		public string Status
		{
			// Fixed status; nothing in the analysis changes it.
			get
			{
				// https://www.sandre.eaufrance.fr/atlas/srv/fre/catalog.search#/metadata/711ee2cb-99cf-4235-9816-f973c1c50eae
				return "A";
			}
		}

		/// <summary>
		/// Gets the analysis quality
		/// http://sandre.eaufrance.fr/atlas/srv/api/records/2429/attachments/5096145/FormatDonneesPV.pdf
		/// https://www.sandre.eaufrance.fr/atlas/srv/fre/catalog.search#/metadata/711ee2cb-99cf-4235-9816-f973c1c50eae
		/// </summary>
		public string Quality
		{
			get
			{
				// Fixed quality code regardless of the sample.
				return "4"; //Analyse intègre
			}
		}
	}
}
