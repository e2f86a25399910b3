namespace BraviRix.Revit.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// Names and values of the parameters that mark a virtual grid component's kind.
    /// </summary>
    public static class GlobalParametersVG
    {
        public const string VirtualGridClassificationTypeParameter = "VG_ClassificationType";
        public const string VirtualGridSubComponentParameter = "VG_SubComponent";
        public const string VirtualGridSubComponentParameterValueSupply = "Supply";
        public const string VirtualGridSubComponentParameterValueReturn = "Return";
        public const string VirtualGridSubComponentParameterValueSprinkler = "Sprinkler";
    }

    public enum VirtualGridType
    {
        Supply,
        Return,
        Sprinkler
    }
}
