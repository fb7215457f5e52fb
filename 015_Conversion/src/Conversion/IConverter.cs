namespace Conversion
{
    /// <summary>
    /// Converts values to and from text.
    /// </summary>
    internal interface IConverter
    {
        /// <summary>
        /// Parse the text into a value of type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        T Parse<T>(string value);

        /// <summary>
        /// Format the value as text.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        string Format(object value);
    }
}
