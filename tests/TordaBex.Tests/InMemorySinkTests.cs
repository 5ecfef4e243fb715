/*
 * Checks that TordaBexInMemorySink keeps only a bounded window of the newest rendered lines.
 */
using Serilog;
using TordaBex.Models.Logging;

namespace TordaBex.Tests
{
    public class InMemorySinkTests
    {
        [Fact]
        public void SinkKeepsOnlyTheNewestLines()
        {
            var sink = new TordaBexInMemorySink();
            using var logger = new LoggerConfiguration().WriteTo.Sink(sink).CreateLogger();

            for (int i = 0; i < 40; i++)
            {
                logger.Information("line {Number}", i);
            }

            Assert.Equal(31, sink.Events.Count);
            Assert.EndsWith("line 9", sink.Events.First());
            Assert.EndsWith("line 39", sink.Events.Last());
        }
    }
}
