namespace BraviRix.Utilities.XMLUtils
{
    /// <summary>
    /// Success is zero, so an unset ReadResult reads as Success.
    /// </summary>
    public enum ReadResult
    {
        /// <summary>
        /// Success read.
        /// </summary>
        Success = 0,
        /// <summary>
        /// Failed.
        /// </summary>
        Failed
    }

    /// <summary>
    /// Here too, the default value is Success.
    /// </summary>
    public enum ValidationResult
    {
        /// <summary>
        /// XML schema validated.
        /// </summary>
        Success = 0,
        /// <summary>
        /// Failed. 
        /// </summary>
        Failed
    }
}
