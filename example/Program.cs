// Example: a caller of the Zebra_SSI_Scanner library.
// Usage: dotnet run --project example -- /tmp/ssi-scanner
using System;
using System.Threading;
using Zebra_SSI_Scanner;

class Program
{
    static void Main(string[] args)
    {
        string port = args.Length > 0 ? args[0] : "/tmp/ssi-scanner";
        // The count of two matches the two requests sent below, but any two signals from the
        // counted data types release the wait.
        CountdownEvent answers = new CountdownEvent(2);

        SSI_Scanner scanner = new SSI_Scanner();
        scanner.gotDataEvent += (type, data, symbology, raw) =>
        {
            Console.WriteLine(type + ": " + data + (symbology != "" ? " (" + symbology + ")" : "") + (raw != "" ? " [" + raw + "]" : ""));
            // Only a revision reply or barcode data counts toward the wait; other data types are
            // printed and ignored.
            if (type == SSI_Scanner.DATATYPE.REPLY_REVISION || type == SSI_Scanner.DATATYPE.PACKETED_BARCODE_DATA || type == SSI_Scanner.DATATYPE.UNPACKETED_BARCODE_DATA)
            {
                answers.Signal();
            }
        };
        scanner.gotImageEvent += file => Console.WriteLine("Image written to " + file);

        // Success and the reason come back through out parameters, and a failed open ends the
        // program before any command is sent.
        scanner.Open(port, SSI_Scanner.RATE._9600, SSI_Scanner.PARITY.NONE, SSI_Scanner.STOPBITS.ONE, SSI_Scanner.DATABITS.EIGHT, out bool result, out string message);
        Console.WriteLine("Open: " + result + ", " + message);
        if (!result) return;

        scanner.FirmwareRevision();
        scanner.Trigger();
        // Close runs whether both answers arrived or the ten-second wait timed out.
        if (!answers.Wait(TimeSpan.FromSeconds(10))) Console.WriteLine("The scanner did not answer.");
        scanner.Close();
    }
}
