using System;
using System.IO;
using System.Threading.Tasks;

namespace zalrator.Revit.Api.Extensions
{
    /// <summary>
    /// StreamExtension
    /// </summary>
    public static class StreamExtension
    {
        /// <summary>
        /// Copy the stream to destination and flush it, reporting the percent copied when the source length is known
        /// </summary>
        public static async Task CopyToAsync(this Stream source, Stream destination, Action<int> progress, int bufferSize = 81920)
        {
            long length = -1;
            try { length = source.Length; } catch (NotSupportedException) { }

            var buffer = new byte[bufferSize];
            long total = 0;
            int last = -1;
            int read;
            while ((read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                await destination.WriteAsync(buffer, 0, read);
                total += read;
                if (length > 0)
                {
                    var percent = (int)(total * 100 / length);
                    if (percent != last)
                        progress?.Invoke(last = percent);
                }
            }
            await destination.FlushAsync();
            if (last != 100)
                progress?.Invoke(100);
        }
    }
}
