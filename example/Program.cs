// Does the larger program's part: creates a ShellyConnector from its settings, listens to its
// error event and runs each of its jobs once.
// Usage: dotnet run --project example -- <ip> <port> <login> <password> <door> <delay> [manual]
using System;

if (args.Length < 6)
{
    Console.WriteLine("Usage: dotnet run --project example -- <ip> <port> <login> <password> <door> <delay> [manual]");
    return 1;
}
int door = int.Parse(args[4]);
int delay = int.Parse(args[5]);
bool manual = args.Length > 6 && args[6] == "manual";

var connector = new ShellyConnector.ShellyConnector("1", "Porta principal", "Entrada", args[0], int.Parse(args[1]), true,
                                                    args[2], args[3], false, true, false, false, false, false, 0, false, 0, 0, 0,
                                                    false, false, 0, false);
connector.DeviceConnError += (sender, e) =>
    Console.WriteLine($"Error event: device {e.IdDevice} '{e.Name}' at {e.Ip}, {e.Date:HH:mm:ss}: {e.ErrorString}");

void Show(string job, object result)
{
    Console.WriteLine($"{job}: {result}");
    if (result is false)
    {
        Console.WriteLine($"  last error: {connector.LastErrorString}");
    }
}

Show("ConnectEthernet", connector.ConnectEthernet());
Show("FirmwareVersion", connector.FirmwareVersion());
Show("ProductCode", connector.ProductCode());
Show($"UnlockDoor(door {door}, {delay} s{(manual ? ", manual" : "")})", connector.UnlockDoor("1", delay, door, manual));
Show("CheckConnection", connector.CheckConnection());
Show("ReadFingerPrint", $"'{connector.ReadFingerPrint()}'");
Show("Restart", connector.Restart());
Show("CheckConnection", connector.CheckConnection());
return 0;
