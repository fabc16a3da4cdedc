/*
 * Drops four files on the convert page view model: a real PNG, a text file named .png, a text file
 * named .mp4 and a one-second tone. Only the real PNG and the tone should be queued. The picture's
 * width, height, upper-case extension, format and path must come from the file itself.
 */
using System.IO;
using FormatFactory.ViewModel;
using FormatFactoryModel;
using ImageMagick;
using Xunit;

public class ConvertPageTests
{
    [Fact]
    public void DroppedPicturesAndMediaAreQueued()
    {
        var dir = AudioConversionTests.TempDir();
        var picture = Path.Combine(dir, "photo.PNG");
        using (var image = new MagickImage(MagickColors.Blue, 64, 48))
            image.Write(picture, MagickFormat.Png);
        var notMedia = Path.Combine(dir, "readme.mp4");
        File.WriteAllText(notMedia, "text");
        var fakePicture = Path.Combine(dir, "fake.png");
        File.WriteAllText(fakePicture, "text");
        var vm = new ConvertPageViewModel();

        vm.AddFileByDropDown(picture);
        vm.AddFileByDropDown(fakePicture);
        vm.AddFileByDropDown(notMedia);
        vm.AddFileByDropDown(AudioConversionTests.MakeTone(dir, 1));

        // Both text files are refused despite their media extensions, so two of the four drops
        // remain, in drop order.
        Assert.Equal(2, vm.Files.Count);
        var queued = Assert.IsType<PictureInfo>(vm.Files[0]);
        Assert.Equal((64, 48, "PNG", false, "PNG", picture), (queued.PictureWidth, queued.PictureHeight, queued.FileExtension, queued.IsGifFile, queued.ConvertPictureFormat.Name, queued.FileSourcePath));
        Assert.True(Assert.IsType<MediaInfo>(vm.Files[1]).IsValidMediaFile);
    }
}
