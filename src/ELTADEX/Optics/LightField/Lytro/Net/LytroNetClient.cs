using System;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Text;
using ELTADEX.Optics.LightField.Lytro.Camera;

namespace ELTADEX.Optics.LightField.Lytro.Net {
  // Wire format. Every message, request or reply, is a 28-byte little-endian header, then its payload:
  //   uint32 magic 0xFAAA55AF
  //   int32  payload length
  //   uint32 flags: 0, or 1 on a reply that reports a failure; its payload is then the message in ASCII
  //   16 command bytes: the command's bytes first, zeros after
  // The camera answers each request with one reply.
  //
  //   job            command bytes  request payload              reply payload
  //   hardware info  C2 00 00       none                         manufacturer, serial number, build id,
  //                                                              software version: ASCII, each ended by 0
  //   download file  C2 00 01       the path, ASCII, ended by 0  the file's bytes
  //   battery level  C6 00 00 03    none                         float32, percent
  //   camera time    C6 00 00 06    none                         seven uint16: year, month, day, hour,
  //                                                              minute, second, millisecond (UTC)
  //   take picture   C0 00 00       none                         none

  /// <summary>
  /// One TCP connection to the camera
  /// </summary>
  public class LytroNetClient : IDisposable {
    private const uint Magic = 0xFAAA55AF;
    private const int HeaderLength = 28;
    private const int CommandLength = 16;

    private readonly TcpClient client;
    private readonly NetworkStream stream;

    /// <summary>
    /// Reports, in percent, how much of a reply's payload has come in
    /// </summary>
    public event ProgressChangedEventHandler ProgressChanged;

    /// <summary>
    /// Connects to the camera
    /// </summary>
    /// <param name="host">The camera's host name or address</param>
    /// <param name="port">The camera's port</param>
    public LytroNetClient(string host, int port) {
      client = new TcpClient(host, port);
      stream = client.GetStream();
    }

    /// <summary>
    /// Reads the camera's identity
    /// </summary>
    /// <returns>The camera's hardware info</returns>
    public HardwareInfo GetHardwareInfo() {
      string[] fields = Encoding.ASCII.GetString(Request(new byte[] { 0xC2, 0, 0 }, new byte[0])).Split('\0');
      return new HardwareInfo {
        Manufacturer = fields[0], SerialNumber = fields[1], BuildID = fields[2], SoftwareVersion = fields[3]
      };
    }

    /// <summary>
    /// Reads the battery level
    /// </summary>
    /// <returns>The battery level in percent, 0 to 100</returns>
    public float GetBatteryLevel() {
      return Reader(Request(new byte[] { 0xC6, 0, 0, 3 }, new byte[0])).ReadSingle();
    }

    /// <summary>
    /// Reads the camera's clock
    /// </summary>
    /// <returns>The camera's time</returns>
    public DateTimeOffset GetCameraTime() {
      BinaryReader reader = Reader(Request(new byte[] { 0xC6, 0, 0, 6 }, new byte[0]));
      int[] t = new int[7];
      for (int i = 0; i < t.Length; i++) t[i] = reader.ReadUInt16();
      return new DateTimeOffset(t[0], t[1], t[2], t[3], t[4], t[5], t[6], TimeSpan.Zero);
    }

    /// <summary>
    /// Downloads a file from the camera
    /// </summary>
    /// <param name="path">The file's path on the camera, such as A:\FIRMWARE.TXT</param>
    /// <returns>The file's bytes</returns>
    public byte[] DownloadFile(string path) {
      return Request(new byte[] { 0xC2, 0, 1 }, Encoding.ASCII.GetBytes(path + "\0"));
    }

    /// <summary>
    /// Takes a picture
    /// </summary>
    public void TakePicture() {
      Request(new byte[] { 0xC0, 0, 0 }, new byte[0]);
    }

    /// <summary>
    /// Closes the connection
    /// </summary>
    public void Dispose() {
      client.Dispose();
    }

    private static BinaryReader Reader(byte[] payload) {
      return new BinaryReader(new MemoryStream(payload));
    }

    private byte[] Request(byte[] command, byte[] payload) {
      MemoryStream request = new MemoryStream();
      BinaryWriter writer = new BinaryWriter(request);
      writer.Write(Magic);
      writer.Write(payload.Length);
      writer.Write(0u);
      writer.Write(command);
      writer.Write(new byte[CommandLength - command.Length]);
      writer.Write(payload);
      stream.Write(request.GetBuffer(), 0, (int)request.Length);

      BinaryReader header = Reader(Read(HeaderLength, false));
      if (header.ReadUInt32() != Magic) throw new IOException("The camera's reply has no valid header.");
      int length = header.ReadInt32();
      uint flags = header.ReadUInt32();
      byte[] reply = Read(length, true);
      if (flags == 1) throw new IOException(Encoding.ASCII.GetString(reply));
      return reply;
    }

    private byte[] Read(int length, bool reportProgress) {
      byte[] buffer = new byte[length];
      for (int read = 0; read < length; ) {
        int count = stream.Read(buffer, read, length - read);
        if (count == 0) throw new EndOfStreamException("The camera closed the connection.");
        read += count;
        if (reportProgress) ProgressChanged?.Invoke(this, new ProgressChangedEventArgs((int)(read * 100L / length), null));
      }
      return buffer;
    }
  }
}
