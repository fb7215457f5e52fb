using System.Text;

namespace zalrator.CircuitName.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// "PowerCircuit" to "Power circuit".
        /// </summary>
        public static string ToSentence(this string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            var builder = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                var c = value[i];
                if (i > 0 && char.IsUpper(c) && !char.IsUpper(value[i - 1]))
                {
                    builder.Append(' ');
                    c = char.ToLower(c);
                }
                builder.Append(c);
            }
            return builder.ToString();
        }
    }
}
