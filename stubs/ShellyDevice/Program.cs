// Starts the stand-in for a Shelly relay device (see ShellyDevice.cs) until Ctrl+C.
// Usage: ShellyDevice <port> <login> <password> <model> <firmware> [relays]
// An empty login or password ("") turns authentication off.
using System;
using System.Threading;
using Stubs;

if (args.Length < 5)
{
    Console.WriteLine("Usage: ShellyDevice <port> <login> <password> <model> <firmware> [relays]");
    return 1;
}
var device = new ShellyDevice(int.Parse(args[0]), args[1], args[2], args[3], args[4], args.Length > 5 ? int.Parse(args[5]) : 2);
device.Start();
Console.WriteLine($"Shelly stand-in listening on http://127.0.0.1:{args[0]}/ (Ctrl+C stops it)");
Thread.Sleep(Timeout.Infinite);
return 0;
