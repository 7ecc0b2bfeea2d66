using Grpc.Core;

namespace Belvara.Grpc.Core.Extensions;

public static class AsyncStreamExtensions
{
    /// <summary>
    /// Writes the messages one after the other; with complete set, the request stream is closed
    /// afterwards, otherwise it stays open for more writes.
    /// </summary>
    public static async Task WriteAllAsync<T>(this IClientStreamWriter<T> streamWriter, IEnumerable<T> messages, bool complete)
    {
        foreach (var message in messages)
        {
            await streamWriter.WriteAsync(message);
        }

        if (complete)
        {
            await streamWriter.CompleteAsync();
        }
    }

    /// <summary>
    /// Reads at most count messages, fewer when the stream ends first.
    /// </summary>
    public static async IAsyncEnumerable<T> Take<T>(this IAsyncStreamReader<T> streamReader, int count)
    {
        for (var i = 0; i < count && await streamReader.MoveNext(CancellationToken.None); i++)
        {
            yield return streamReader.Current;
        }
    }
}
