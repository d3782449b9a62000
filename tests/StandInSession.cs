using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Zebra_SSI_Scanner;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Zebra_SSI_Scanner.Tests
{
    /// <summary>
    /// A scanner stand-in on a link of its own, and an SSI_Scanner whose events are recorded
    /// </summary>
    internal sealed class StandInSession : IDisposable
    {
        public readonly string Link = Path.Combine(Path.GetTempPath(), "ssi-test-" + Guid.NewGuid().ToString("N"));
        public readonly SSI_Scanner Scanner = new SSI_Scanner();
        public readonly BlockingCollection<string> Images = new BlockingCollection<string>();
        private readonly BlockingCollection<(SSI_Scanner.DATATYPE type, string data, string symbology, string raw)> events = new();

        /// <param name="standInArgs">image file and barcodes for the stand-in</param>
        public StandInSession(params string[] standInArgs) : this(true, standInArgs)
        {
        }

        /// <param name="watchImages">whether gotImageEvent gets a handler</param>
        /// <param name="standInArgs">image file and barcodes for the stand-in</param>
        public StandInSession(bool watchImages, params string[] standInArgs)
        {
            ScannerStandIn.Scanner standIn = new ScannerStandIn.Scanner(standInArgs.Prepend(Link).ToArray());
            // Run never returns, so it goes on a background thread that won't keep the test
            // process alive.
            new Thread(standIn.Run) { IsBackground = true }.Start();
            Scanner.gotDataEvent += (type, data, symbology, raw) => events.Add((type, data, symbology, raw));
            if (watchImages) Scanner.gotImageEvent += file => Images.Add(file);
        }

        public bool Open()
        {
            Scanner.Open(Link, SSI_Scanner.RATE._9600, SSI_Scanner.PARITY.NONE, SSI_Scanner.STOPBITS.ONE, SSI_Scanner.DATABITS.EIGHT, out bool result, out string message);
            return result;
        }

        /// <summary>
        /// The next event of this type, the ones before it passed over
        /// </summary>
        public (SSI_Scanner.DATATYPE type, string data, string symbology, string raw) Next(SSI_Scanner.DATATYPE type, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // The wait left is worked out again each pass and kept at 0 or more, because a
            // negative timeout other than -1 throws.
            while (events.TryTake(out var e, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
            {
                // Events of other types are dropped for good, so a later Next can't see them.
                if (e.type == type) return e;
            }
            throw new TimeoutException("No " + type + " event came.");
        }

        /// <summary>
        /// The data of the next event of this type
        /// </summary>
        public string NextData(SSI_Scanner.DATATYPE type)
        {
            return Next(type).data;
        }

        public void Dispose()
        {
            Scanner.Close();
            File.Delete(Link);
        }
    }
}
