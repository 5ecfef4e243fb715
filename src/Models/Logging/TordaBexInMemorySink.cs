/*
 * A Serilog sink that renders each event as time, level, message and exception text and keeps only
 * the most recent lines in a concurrent queue.
 */
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;
using System.Collections.Concurrent;

namespace TordaBex.Models.Logging
{
    public class TordaBexInMemorySink : ILogEventSink
    {
        /// <summary>
        /// Produces lines such as "14:03:07.250 [Information] Saved", with any exception text
        /// appended.
        /// </summary>
        private readonly ITextFormatter _textFormatter =
                    new MessageTemplateTextFormatter(
                        "{Timestamp:HH:mm:ss.fff} [{Level}] {Message}{Exception}");

        public ConcurrentQueue<string> Events { get; } = new ConcurrentQueue<string>();

        public void Emit(LogEvent logEvent)
        {
            if (logEvent == null)
            {
                throw new ArgumentNullException(nameof(logEvent));
            }

            var renderSpace = new StringWriter();
            _textFormatter.Format(logEvent, renderSpace);

            // Trimming happens before the enqueue, so with one writer the queue holds at most 31
            // lines; the oldest are dropped first.
            while (Events.Count > 30)
            {
                Events.TryDequeue(out var outItem);
            }

            Events.Enqueue(renderSpace.ToString());
        }
    }
}
