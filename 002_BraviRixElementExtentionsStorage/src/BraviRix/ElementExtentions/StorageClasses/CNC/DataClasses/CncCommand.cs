namespace BraviRix.ElementExtentions.StorageClasses.CNC.DataClasses
{
    /// <summary>
    /// The kind of a CNC operation; a new command info starts at None.
    /// </summary>
    public enum CncCommand
    {
        None
    }
}
