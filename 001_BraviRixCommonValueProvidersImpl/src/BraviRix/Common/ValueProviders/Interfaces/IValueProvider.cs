namespace BraviRix.Common.ValueProviders.Interfaces
{
    /// <summary>
    /// Provides a value computed from the input.
    /// </summary>
    public interface IValueProvider<TIn, TOut>
    {
        TOut Provide(TIn input);
    }
}
