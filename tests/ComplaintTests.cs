using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using FormatFactory.Helper;
using FormatFactoryModel;
using ImageMagick;
using Xunit;

public class ComplaintTests
{
    static readonly Dictionary<string, object> Fields = new Dictionary<string, object> { ["phoneNo"] = "13800000000", ["reasons"] = "too slow" };

    [Fact]
    public async Task MultipartRequestSendsFieldsAndPhoto()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        var photo = new PhotoInfo { FileName = "shot.png", BinaryData = new byte[] { 0, 1, 2, 250, 255 } };

        var reply = Task.Run(new MultipartRequest(url, Fields, new List<PhotoInfo> { photo }).run);
        var context = await listener.GetContextAsync();
        var body = new MemoryStream();
        context.Request.InputStream.CopyTo(body);
        var text = Encoding.Latin1.GetString(body.ToArray());
        var answer = Encoding.UTF8.GetBytes("{\"code\":200}");
        context.Response.OutputStream.Write(answer);
        context.Response.Close();

        Assert.Equal("POST", context.Request.HttpMethod);
        Assert.StartsWith("multipart/form-data; boundary=", context.Request.ContentType);
        foreach (var field in Fields)
            Assert.Contains($"name=\"{field.Key}\"\r\n\r\n{field.Value}\r\n", text);
        Assert.Contains("filename=\"shot.png\"", text);
        Assert.Contains(Encoding.Latin1.GetString(photo.BinaryData), text);
        Assert.Equal("{\"code\":200}", await reply);

        var failed = new MultipartRequest("http://127.0.0.1:1/", Fields, new List<PhotoInfo>()).run();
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
            Assert.True(BitmapTool.IsImageDamage(data[..(data.Length * 2 / 3)]));
        }
    }
}
