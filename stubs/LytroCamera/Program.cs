// A STAND-IN FOR THE CAMERA, a device that is not here: it plays the camera on 127.0.0.1 for the app and
// the tests. It answers the commands of the wire format written down in LytroNetClient, from a storage
// folder: drive A:\ is storage/A, B:\ is storage/B; its identity and battery level come from
// storage/camera.json, its time from this machine's clock.
// Usage: LytroCamera [port (default 5678)] [storage folder (default its own storage/)]
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

var port = args.Length > 0 ? int.Parse(args[0]) : 5678;
var storage = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "storage");
using var camera = new LytroCamera.CameraStandIn(storage, port);
Console.WriteLine($"Camera stand-in listening on 127.0.0.1:{camera.Port}, storage {storage}. Press Enter to stop.");
Console.ReadLine();

namespace LytroCamera
{
    /// <summary>Plays the camera on a loopback port until disposed.</summary>
    public class CameraStandIn : IDisposable
    {
        private const uint Magic = 0xFAAA55AF;
        private readonly TcpListener _listener;
        private readonly string _storage;

        /// <summary>Starts listening on 127.0.0.1; port 0 takes a free one.</summary>
        public CameraStandIn(string storage, int port)
        {
            _storage = storage;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>The port it listens on.</summary>
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Dispose() => _listener.Stop();

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var connection = _listener.AcceptTcpClient();
                    new Thread(() => Serve(connection)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is SocketException or InvalidOperationException) { } // stopped
        }

        private void Serve(TcpClient connection)
        {
            using (connection)
            {
                var stream = connection.GetStream();
                var reader = new BinaryReader(stream);
                try
                {
                    while (true)
                    {
                        var header = reader.ReadBytes(28);
                        if (header.Length < 28) return;
                        var command = header[12..];
                        var payload = reader.ReadBytes(BitConverter.ToInt32(header, 4));
                        uint flags = 0;
                        byte[] reply;
                        try { reply = Answer(Convert.ToHexString(command, 0, 4), payload); }
                        catch (Exception e) { flags = 1; reply = Encoding.ASCII.GetBytes(e.Message); }
                        stream.Write([.. BitConverter.GetBytes(Magic), .. BitConverter.GetBytes(reply.Length),
                            .. BitConverter.GetBytes(flags), .. command, .. reply]);
                    }
                }
                catch (IOException) { } // the client went away
            }
        }

        private byte[] Answer(string command, byte[] payload)
        {
            JsonNode Camera() => JsonNode.Parse(File.ReadAllText(Path.Combine(_storage, "camera.json")));
            switch (command)
            {
                case "C2000000": // hardware info
                    var camera = Camera();
                    return Encoding.ASCII.GetBytes(string.Concat(new[] { "manufacturer", "serialNumber", "buildId", "softwareVersion" }
                        .Select(name => (string)camera[name] + "\0")));
                case "C2000100": // download file
                    return File.ReadAllBytes(FilePath(Encoding.ASCII.GetString(payload).TrimEnd('\0')));
                case "C6000003": // battery level
                    return BitConverter.GetBytes((float)Camera()["batteryLevel"]);
                case "C6000006": // camera time
                    var now = DateTime.UtcNow;
                    return new[] { now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond }
                        .SelectMany(part => BitConverter.GetBytes((ushort)part)).ToArray();
                case "C0000000": // take picture: one more shutter actuation
                    lock (_listener)
                    {
                        var path = FilePath(@"B:\LENSODOMETER.TXT");
                        var odometer = JsonNode.Parse(File.ReadAllText(path));
                        var halves = odometer["shutterActuations"];
                        var count = ((ulong)(uint)halves[1] << 32 | (uint)halves[0]) + 1;
                        odometer["shutterActuations"] = new JsonArray((uint)count, (uint)(count >> 32));
                        File.WriteAllText(path, odometer.ToJsonString());
                    }
                    return [];
                default:
                    throw new InvalidOperationException("Unknown command " + command + ".");
            }
        }

        private string FilePath(string cameraPath)
        {
            var path = Path.Combine(_storage, cameraPath.Substring(0, 1), cameraPath.Substring(3));
            if (!File.Exists(path)) throw new FileNotFoundException("File not found: " + cameraPath);
            return path;
        }
    }
}
