namespace BraviRix.Revit.Extentions.Common
{
    /// <summary>
    /// Names of the parameters the energy calculation reads and writes. The Q, H and P names equal
    /// the field names of the analysed space, which the calculation looks up by name.
    /// </summary>
    public static class EnergyParametersConstantsBE
    {
        public const string Is_ParameterName = "Is";
    }
}
