// Stand-in for the USB-GPIB adapter Remote drives (a device; not rebuilt), on the far end of a
// pseudo-terminal: usage GpibAdapterSim <pty>. "++name" lines from Remote query and "++name value"
// lines set the adapter's settings (kept in memory; an unknown name answers "Unrecognized command").
// Every other line from Remote is what the instrument sends on the bus and goes to stdout; each line
// on stdin is a bus controller's command, passed on to Remote.
using System.IO.Ports;

var port = new SerialPort(args[0], 115200) { NewLine = "\n" };
port.Open();
var settings = new Dictionary<string, string>
{
    ["addr"] = "10", ["mode"] = "1", ["savecfg"] = "1", ["eot_enable"] = "0", ["eot_char"] = "10", ["eoi"] = "1", ["eos"] = "0",
};
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null) port.Write(line + "\n");
}) { IsBackground = true }.Start();

while (true)
{
    var line = port.ReadLine().TrimEnd('\r');
    if (!line.StartsWith("++"))
    {
        Console.WriteLine(line);
        continue;
    }
    var parts = line.Substring(2).Split(' ', 2, StringSplitOptions.TrimEntries);
    if (!settings.ContainsKey(parts[0]))
        port.Write("Unrecognized command\r\n");
    else if (parts.Length == 1)
        port.Write(settings[parts[0]] + "\r\n");
    else
        settings[parts[0]] = parts[1];
}
