using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ELTADEX.DravaRel.Text.Json;
using ELTADEX.Optics.LightField.Lytro.Net;
using LytroCamera;

namespace ELTADEX.Tests;

/// <summary>The client against the camera stand-in, over a temporary copy of its storage.</summary>
public class CameraTests : IDisposable
{
    private readonly string _storage = Directory.CreateTempSubdirectory().FullName;
    private readonly CameraStandIn _camera;
    private readonly LytroNetClient _client;

    public CameraTests()
    {
        var shipped = Path.Combine(AppContext.BaseDirectory, "storage");
        foreach (var file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
        {
            var copy = Path.Combine(_storage, Path.GetRelativePath(shipped, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        // Port 0 lets the listener pick a free port; Port then reads the one it got.
        _camera = new CameraStandIn(_storage, 0);
        _client = new LytroNetClient("127.0.0.1", _camera.Port);
    }

    public void Dispose()
    {
        _client.Dispose();
        _camera.Dispose();
        Directory.Delete(_storage, true);
    }

    [Fact]
    public void GetHardwareInfoReadsTheCameraIdentity()
    {
        var info = _client.GetHardwareInfo();
        Assert.Equal(("Stand-in", "SN00012345", "stub-1", "1.2.0"),
            (info.Manufacturer, info.SerialNumber, info.BuildID, info.SoftwareVersion));
    }

    [Fact]
    public void GetBatteryLevelReadsPercent()
    {
        Assert.Equal(87.5f, _client.GetBatteryLevel());
    }

    [Fact]
    public void GetCameraTimeReadsTheClock()
    {
        Assert.InRange(_client.GetCameraTime(), DateTimeOffset.UtcNow.AddSeconds(-5), DateTimeOffset.UtcNow);
    }

    [Fact]
    public void DownloadFileReportsProgressAndGivesAPropertyFile()
    {
        var progress = new List<int>();
        _client.ProgressChanged += (sender, e) => progress.Add(e.ProgressPercentage);
        var properties = new Dictionary<string, object>();
        properties.LoadFromJson(Encoding.UTF8.GetString(_client.DownloadFile(@"A:\FIRMWARE.TXT")));

        Assert.Equal("1.2.0", properties["version"]);
        // Progress is reported only while the payload is read, and the last report is read * 100 /
        // length with read equal to length, so it is 100.
        Assert.Equal(100, progress[^1]);
    }

    [Fact]
    public void TakePictureAddsOneShutterActuation()
    {
        _client.TakePicture();
        var odometer = new Hashtable();
        odometer.LoadFromJson(Encoding.UTF8.GetString(_client.DownloadFile(@"B:\LENSODOMETER.TXT")));
        Assert.Equal(43m, ((IList)odometer["shutterActuations"])[0]);
    }

    [Fact]
    public void AFailedRequestThrowsIOExceptionWithTheCameraMessage()
    {
        var error = Assert.Throws<IOException>(() => _client.DownloadFile(@"B:\MISSING.TXT"));
        Assert.Contains("MISSING.TXT", error.Message);
    }
}
