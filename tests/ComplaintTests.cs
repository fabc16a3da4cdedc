/*
 * Checks that a multipart complaint request delivers its form fields and a photo to a local
 * server, which stores them in a folder. It also checks that a request to an unreachable address
 * returns failure text instead of a reply. A second test checks that PNG and JPEG bytes cut short
 * are reported as damaged. StartStandIn is shared with the pay tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using FormatFactory.Helper;
using FormatFactoryModel;
using ImageMagick;
using Newtonsoft.Json;
using Xunit;

public class ComplaintTests
{
    static readonly Dictionary<string, object> Fields = new Dictionary<string, object> { ["phoneNo"] = "13800000000", ["reasons"] = "转换太慢" };

    /// <summary>Starts the pay and complaint stand-in on a free 127.0.0.1 port.</summary>
    internal static ServiceStandIn.Server StartStandIn(string complaintFolder)
    {
        // Binding to port 0 makes the OS pick a free loopback port. The listener is stopped at
        // once so the server can bind that same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return new ServiceStandIn.Server(port, complaintFolder);
    }

    [Fact]
    public void MultipartRequestSendsFieldsAndPhoto()
    {
        var dir = AudioConversionTests.TempDir();
        using var server = StartStandIn(dir);
        var photo = new PhotoInfo { FileName = "shot.png", BinaryData = new byte[] { 0, 1, 2, 250, 255 } };

        var reply = new MultipartRequest(server.Address + "/Statistics_branch/api/saveUserComplaints", Fields, new List<PhotoInfo> { photo }).Run();

        Assert.Equal("{\"code\":200}", reply);
        // Assert.Single needs exactly one saved subfolder, holding complaint.json with the fields
        // and the photo under its own file name.
        var saved = Assert.Single(Directory.GetDirectories(dir));
        Assert.Equal(Fields, JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(Path.Combine(saved, "complaint.json"))));
        Assert.Equal(photo.BinaryData, File.ReadAllBytes(Path.Combine(saved, "shot.png")));

        // Nothing normally listens on loopback port 1, so Run returns error text without a 200
        // code.
        var failed = new MultipartRequest("http://127.0.0.1:1/", Fields, new List<PhotoInfo>()).Run();
        Assert.False(string.IsNullOrEmpty(failed));
        Assert.DoesNotContain("200", failed);
    }

    [Fact]
    public void CutShortImagesCountAsDamaged()
    {
        using var image = new MagickImage(MagickColors.Orange, 120, 80);
        foreach (var format in new[] { MagickFormat.Png, MagickFormat.Jpeg })
        {
            var data = image.ToByteArray(format);
            Assert.False(BitmapTool.IsImageDamage(data));
            // Keeping two thirds of the bytes cuts off the image's end, e.g. 300 bytes become
            // data[..200].
            Assert.True(BitmapTool.IsImageDamage(data[..(data.Length * 2 / 3)]));
        }
    }
}
