namespace Belvara.Core.Api.Templating;

/// <summary>
/// Provides example values.
/// </summary>
public interface IExampleValueProvider
{
    /// <summary>
    /// Gets an example value for the given scenario.
    /// </summary>
    /// <typeparam name="T">The example value type.</typeparam>
    /// <returns>An example value.</returns>
    T GetExampleValue<T>();

    /// <summary>
    /// Gets a random example item from the given example value enumeration.
    /// </summary>
    /// <typeparam name="T">The example value type.</typeparam>
    /// <param name="items">The example values.</param>
    /// <returns>An example value.</returns>
    T GetRandomItem<T>(IEnumerable<T> items);

    /// <summary>
    /// Gets an example value from the template list of keys.
    /// </summary>
    /// <param name="fieldName">The key.</param>
    /// <returns>A templated example value.</returns>
    string GetTemplatedExampleValue(string fieldName);
}
