/*
 * Declares which properties of the Sandre configuration types appear in the configurator's edit
 * forms. Each ForType call starts from a form with all fields hidden and reveals only the chained
 * Show properties. Any property not listed stays invisible, so adding a field to a form means
 * adding a Show line here. SandreModule registers this builder with the configurator as its form
 * metadata builder.
 */
using System;
using Lordetro.Em2s.Configuration.Services;
using FendaVia.Em2s;
using FendaVia.Influx.Monitoring.Sandre;

namespace FendaVia.Influx.Monitoring
{
    public class SandreConfigurationFormBuilder : IFormMetadataBuilder
    {
        public void Configure(IFormMetadataService metadataService)
        {
            // Checks that the service is not null before any of the nine type registrations below
            // run.
            ValidationHelper.IsNotNull(metadataService);

            metadataService
                .ForType<Scenario>(AllFieldsBehavior.Hide)
                .Show(p => p.Period)
                .Show(p => p.Issuer)
                .Show(p => p.Recipient)
                .Show(p => p.Structures)
                ;

            metadataService
               .ForType<SandreOverflowProperties>(AllFieldsBehavior.Hide)
               .Show(p => p.Name)
               .Show(p => p.Code)
               .Show(p => p.Localisation)
               .Show(p => p.EventTimeSeries)
               .Show(p => p.ExportOverflowDuration)
               .Show(p => p.ExportVolume)
               .Show(p => p.ExportRain)
               .Show(p => p.Variables)
               ;

            // Properties between BeginAdvancedSection and EndAdvancedSection, here the three
            // thresholds, are grouped in a separate advanced part of the form. The begin and end
            // calls have to stay paired around them.
            metadataService
               .ForType<SandreVariable>(AllFieldsBehavior.Hide)
               .Show(p => p.Name)
               .Show(p => p.Parameter)
               .Show(p => p.Unit)
               .Show(p => p.TimeSeries)
               .Show(p => p.Support)
               .Show(p => p.AnalysedFraction)
               .Show(p => p.Lab)
               .BeginAdvancedSection()
               .Show(p => p.DetectionThreshold)
               .Show(p => p.QuantificationThreshold)
               .Show(p => p.SaturationThreshold)
               .EndAdvancedSection()
               ;

            metadataService
                .ForType<SubContractor>(AllFieldsBehavior.Hide)
                .Show(p => p.Name)
                .Show(p => p.Code)
                .Show(p => p.Service)
                .Show(p => p.ContactName)
                .Show(p => p.ContactMail)
                .Show(p => p.Street)
                .Show(p => p.Building)
                .Show(p => p.Locality)
                .Show(p => p.City)
                .Show(p => p.PostDetail)
                ;

            metadataService
          .ForType<CollectStructure>(AllFieldsBehavior.Hide)
          .Show(p => p.Code)
          .Show(p => p.CityCode)
          .Show(p => p.CityName)
          .Show(p => p.MeasuringPoints);

            metadataService
          .ForType<SewageStructure>(AllFieldsBehavior.Hide)
          .Show(p => p.Code)
          .Show(p => p.EventTimeSeries)
          .Show(p => p.MeasuringPoints)
          .Show(p => p.Type)
          .Show(p => p.Nature)
          .Show(p => p.Municipality)
          .Show(p => p.INSEENumber)
          .Show(p => p.ContractingAuthority)
          .Show(p => p.Operator);

            // The Lab and Structure forms expose only Code, so every other property of these types
            // is kept out of the form.
            metadataService
                 .ForType<Lab>(AllFieldsBehavior.Hide)
                 .Show(e => e.Code);


            metadataService
                 .ForType<Structure>(AllFieldsBehavior.Hide)
                 .Show(e => e.Code);


            // SandreProperties shows the same Name, Code and Localisation trio that opens the
            // overflow form above.
            metadataService
                 .ForType<SandreProperties>(AllFieldsBehavior.Hide)
                 .Show(e => e.Name)
                 .Show(e => e.Code)
                 .Show(e => e.Localisation)
                 ;
         }
    }
}
