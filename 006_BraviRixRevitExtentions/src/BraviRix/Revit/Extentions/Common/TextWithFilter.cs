namespace BraviRix.Revit.Extentions.Common
{
    /// <summary>
    /// An energy category, known by the index it is listed under.
    /// </summary>
    public class TextWithFilter
    {
        public TextWithFilter(string displayIndex)
        {
            DisplayIndex = displayIndex;
        }

        public string DisplayIndex { get; }
    }
}
