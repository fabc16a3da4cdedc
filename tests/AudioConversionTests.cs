using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using EasyPay.Tool;
using FFmpegTool;
using FormatFactory.ViewModel;
using Xunit;

public class AudioConversionTests
{
    internal static string TempDir() => Directory.CreateTempSubdirectory("ff").FullName;

    /// <summary>Makes a sine WAV of the given length with the ffmpeg on PATH.</summary>
    internal static string MakeTone(string dir, int seconds)
    {
        var wav = Path.Combine(dir, "tone.wav");
        using (var ffmpeg = Process.Start("ffmpeg", $"-v error -y -f lavfi -i sine=duration={seconds} \"{wav}\""))
            ffmpeg.WaitForExit();
        return wav;
    }

    /// <summary>
    /// The constructor subscribes to UserAccountHelper, whose static DispatcherTimer field needs
    /// WPF, which this runtime lacks; the methods under test run on an instance made without it.
    /// </summary>
    static AudioConvertViewModel NewViewModel() => (AudioConvertViewModel)RuntimeHelpers.GetUninitializedObject(typeof(AudioConvertViewModel));

    [Fact]
    public async Task WavIsProbedAndConvertedToMp3()
    {
        var dir = TempDir();
        var wav = MakeTone(dir, 2);
        var info = FFmpegHelper.GetVideoMsg(wav);
        Assert.True(info.IsValidMediaFile && info.IsLoaded && info.IsConvertAudio);
        Assert.Equal(("pcm_s16le", 44100, 44100), (info.AudioCodec, info.AudioSampleRate, info.ConvertAudioSampleRate));
        Assert.InRange(info.Duration.TotalSeconds, 1.9, 2.1);

        var progress = new ConcurrentQueue<TimeSpan>();
        Action<TimeSpan> onProgress = progress.Enqueue;
        FFmpegHelper.OnProcessChanged += onProgress;
        var target = Path.Combine(dir, "tone." + info.ConvertAudioFormat.Name);
        var converted = await FFmpegHelper.ConvertToAudioFormat(wav, target, info.ConvertAudioFormat.Name, info.ConvertAudioDecodeFormat, info.ConvertAudioSampleRate);
        FFmpegHelper.OnProcessChanged -= onProgress;

        Assert.True(converted);
        Assert.NotEmpty(progress);
        var output = FFmpegHelper.GetVideoMsg(target);
        Assert.Equal("mp3", output.AudioCodec);
        Assert.InRange(output.Duration.TotalSeconds, 1.9, 2.2);

        var text = Path.Combine(dir, "note.mp3");
        File.WriteAllText(text, "not audio");
        Assert.False(FFmpegHelper.GetVideoMsg(text).IsValidMediaFile);
        Assert.False(await FFmpegHelper.ConvertToAudioFormat(text, Path.Combine(dir, "bad.wav"), "wav", null, 0));
    }

    [Fact]
    public async Task StopCallBackCancelsConversion()
    {
        var dir = TempDir();
        var wav = MakeTone(dir, 300);
        var run = FFmpegHelper.ConvertToAudioFormat(wav, Path.Combine(dir, "long.mp3"), "mp3", "libmp3lame", 44100);
        await Task.Delay(300);
        FFmpegHelper.AudioConverterStopCallBack();
        Assert.False(await run);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void TrialRunsOutAfterThreeConversions()
    {
        var localData = LocalDataFactory.GetLocalDataByCurrentEnv();
        localData.SetValue("useTime", "0");
        try
        {
            var vm = NewViewModel();
            Assert.Equal(3, vm.RestTime);
            for (var i = 0; i < 4; i++)
                vm.AddUserTimeOnece();
            Assert.Equal(("4", 0), (localData.GetValue("useTime"), vm.RestTime));
        }
        finally
        {
            localData.SetValue("useTime", "0");
        }
    }

    [Fact]
    public void CheckFileNamesSkipsTakenNames()
    {
        var dir = TempDir();
        var vm = NewViewModel();
        foreach (var expected in new[] { "song_.mp3", "song_1.mp3", "song_2.mp3" })
        {
            var path = vm.CheckFileNames(dir, "song", "mp3");
            Assert.Equal(Path.Combine(dir, expected), path);
            File.WriteAllText(path, "");
        }
    }
}
