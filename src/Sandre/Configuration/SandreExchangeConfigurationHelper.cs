/*
 * Seeds the configuration repository with a fixed table of Sandre parameter codes and names, and
 * keeps stored names in line with it. ImportStandardParameters reads the stored SandreParameter
 * entities once, then walks the table from GetSandrePollutantImports. A code that is already
 * stored gets its name updated only when the name differs, and an unknown code becomes a new
 * parameter. Stored parameters whose codes are not in the table are left alone, and a second run
 * with unchanged names writes nothing.
 */
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Metadata;


namespace FendaVia.Influx.Monitoring.Sandre.Configuration
{
    /// <summary>
    /// One row of the built-in table; Code is unsigned here and is narrowed to int when a new
    /// SandreParameter is built.
    /// </summary>
    internal class SandreParameterImport
    {
        public string Name { get; set; }
        public uint Code { get; set; }
    }
    public static class SandreParametersConfigurationHelper
    {
        /// <summary>
        /// Both arguments go straight to the repository; the method adds and updates entities but
        /// never removes any.
        /// </summary>
        public static void ImportStandardParameters(IConfigurationRepository repository, IModelMetadata modelMetadata)
        {
            // Read once before the loop; parameters added below are not put into this list, so
            // matching only sees what was stored before the import began.
            List<SandreParameter> existingParameters = [.. repository.GetEntities<SandreParameter>(modelMetadata)];
            foreach (SandreParameterImport pollutantToImport in GetSandrePollutantImports())
            {
                // Parameters are matched by code alone, never by name, so a changed resource
                // string still finds its stored parameter.
                SandreParameter? parameterWithMatchingCode = existingParameters.FirstOrDefault(p => p.Code == pollutantToImport.Code);
                if (parameterWithMatchingCode != null)
                {
                    // Update is issued only on a real name change, so repeat imports make no
                    // writes. Example: if stored code 1305 has a name different from
                    // SandreResource.MES, it is renamed and updated; if the names are equal,
                    // nothing happens.
                    if (parameterWithMatchingCode.Name != pollutantToImport.Name)
                    {
                        parameterWithMatchingCode.Name = pollutantToImport.Name;
                        repository.Update(parameterWithMatchingCode);
                    }
                }
                else
                {
                    // Only Code and Name are set; any other SandreParameter properties keep their
                    // defaults.
                    SandreParameter paramToImport = new()
                    {
                        Code = (int)pollutantToImport.Code,
                        Name = pollutantToImport.Name
                    };
                    repository.Add(paramToImport);
                }
            }
        }

        /// <summary>
        /// Builds a new list on every call, and each code appears once. Names come from
        /// SandreResource, so changing a resource text changes what the next import writes to
        /// matching stored parameters.
        /// </summary>
        private static List<SandreParameterImport> GetSandrePollutantImports()
        {
            return new List<SandreParameterImport>()
            {
                new() { Code = 1552, Name = SandreResource.VolumeEau },
                new() { Code = 1782, Name = SandreResource.TempsDeversement },
                new() { Code = 1553, Name = SandreResource.HauteurPrecipitations },
                new() { Code = 1305, Name = SandreResource.MES },
                new() { Code = 1313, Name = SandreResource.DBO5 },
                new() { Code = 1314, Name = SandreResource.DCO },
                new() { Code = 1319, Name = SandreResource.NTK },
                new() { Code = 1335, Name = SandreResource.NH4 },
                new() { Code = 1339, Name = SandreResource.NO2 },
                new() { Code = 1340, Name = SandreResource.NO3 },
                new() { Code = 1551, Name = SandreResource.NGL },
                new() { Code = 1350, Name = SandreResource.PT },
                new() { Code = 1433, Name = SandreResource.Orthophosphates },
                new() { Code = 1095, Name = SandreResource.DBO5ad2 },
                new() { Code = 1096, Name = SandreResource.DCOad2 },
                new() { Code = 1295, Name = SandreResource.Turbidite },
                new() { Code = 1301, Name = SandreResource.Temperature },
                new() { Code = 1302, Name = SandreResource.pH },
                new() { Code = 1303, Name = SandreResource.Conductivite },
                new() { Code = 1311, Name = SandreResource.OxygeneDissous },
                new() { Code = 1312, Name = SandreResource.SATURO2 },
                new() { Code = 1330, Name = SandreResource.PotentielOxydoreduction },
                new() { Code = 1332, Name = SandreResource.LimpiditeDisqueSecchi },
                new() { Code = 1345, Name = SandreResource.Durete },
                new() { Code = 1372, Name = SandreResource.Magnesium },
                new() { Code = 1440, Name = SandreResource.IndicePhenol },
                new() { Code = 1337, Name = SandreResource.Chlorures },
                new() { Code = 1338, Name = SandreResource.Sulfates },
                new() { Code = 1380, Name = SandreResource.Etain },
                new() { Code = 1382, Name = SandreResource.Plomb },
                new() { Code = 1383, Name = SandreResource.Zinc },
                new() { Code = 1386, Name = SandreResource.Nickel },
                new() { Code = 1387, Name = SandreResource.Mercure },
                new() { Code = 1388, Name = SandreResource.Cadmium },
                new() { Code = 1389, Name = SandreResource.Chrome },
                new() { Code = 1390, Name = SandreResource.CyanuresTotaux },
                new() { Code = 1391, Name = SandreResource.Fluor },
                new() { Code = 1392, Name = SandreResource.Cuivre },
                new() { Code = 1781, Name = SandreResource.MEH },
                new() { Code = 1037, Name = SandreResource.METOX },
                new() { Code = 1356, Name = SandreResource.TestDaphnie24h },
                new() { Code = 1841, Name = SandreResource.CarboneOrganique },
                new() { Code = 1842, Name = SandreResource.Salinite },
                new() { Code = 2962, Name = SandreResource.HydrocarburesDissous },
                new() { Code = 1149, Name = SandreResource.Ecoli },
                new() { Code = 6455, Name = SandreResource.Enterocoque },
                new() { Code = 1098, Name = SandreResource.VolumeBoues },
                new() { Code = 1099, Name = SandreResource.Masse },
                new() { Code = 1799, Name = SandreResource.MS },
                new() { Code = 2521, Name = SandreResource.ConsoEnergie },
                new() { Code = 1821, Name = SandreResource.SelsFer },
                new() { Code = 1822, Name = SandreResource.SelsAluminium },
                new() { Code = 1823, Name = SandreResource.Chaux },
                new() { Code = 1824, Name = SandreResource.Polymeres },
            };
        }

    }
}
