/*
 * Pairs a Revit family symbol with a power and a length value, and formats all three as one
 * semicolon-separated key=value string.
 */
namespace BraviRix.Revit.Extentions.Calculate.Heating
{
    using Autodesk.Revit.DB;

    public class RadiatorSymbolInfo
    {
        public FamilySymbol symbol;
        public double Power;
        public double Length;

        public RadiatorSymbolInfo(FamilySymbol symbol, double Power, double Length)
        {
            this.symbol = symbol;
            this.Power = Power;
            this.Length = Length;
        }

        public override string ToString()
        {
            // The symbol must not be null here, because reading its Id would throw.
            return "symbolId=" + symbol.Id + ";Power=" + Power + ";Length=" + Length;
        }
    }
}
