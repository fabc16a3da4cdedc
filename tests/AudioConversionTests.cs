/*
 * Tests the audio converter against the ffmpeg on PATH: probing and converting a file, stopping a
 * conversion partway, the view model's batch loop, the trial counter and the choice of output
 * names. Each test makes its own tones in a fresh temp folder with MakeTone. The view model tests
 * work on an instance built without its constructor, so any field the constructor would set is
 * filled by reflection. FFmpegHelper.OnProcessChanged is static and shared by all tests, so each
 * handler is removed once its conversion has finished. The trial test resets the stored "useTime"
 * count in a finally block because that value is kept between runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using EasyPay.Tool;
using FFmpegTool;
using FormatFactory.ViewModel;
using FormatFactoryModel;
using Infrastructure.Service;
using Xunit;

public class AudioConversionTests
{
    /// <summary>
    /// Each call creates a new folder under the system temp path, so tests never see each other's
    /// files.
    /// </summary>
    internal static string TempDir() => Directory.CreateTempSubdirectory("ff").FullName;

    /// <summary>Makes a sine tone of the given length with the ffmpeg on PATH, a 44.1 kHz WAV unless told.</summary>
    internal static string MakeTone(string dir, int seconds, string name = "tone.wav", int sampleRate = 44100)
    {
        var file = Path.Combine(dir, name);
        // The lavfi sine source makes the tone, -y overwrites an existing file, and the file's
        // extension picks the output format. The exit code is not checked, so a failed run only
        // shows up in later assertions.
        using (var ffmpeg = Process.Start("ffmpeg", $"-v error -y -f lavfi -i sine=duration={seconds}:sample_rate={sampleRate} \"{file}\""))
            ffmpeg.WaitForExit();
        return file;
    }

    /// <summary>
    /// The constructor subscribes to UserAccountHelper, whose static DispatcherTimer field needs
    /// WPF, which this runtime lacks; the methods under test run on an instance made without it.
    /// </summary>
    static AudioConvertViewModel NewViewModel() => (AudioConvertViewModel)RuntimeHelpers.GetUninitializedObject(typeof(AudioConvertViewModel));

    [Fact]
    public async Task HighSampleRateFlacIsProbedAndConvertedToMp3()
    {
        var dir = TempDir();
        var flac = MakeTone(dir, 2, "tone.flac", 96000);
        // A fresh MediaInfo does not start at NotExec, so the NotExec expected on the next lines
        // shows that GetVideoMsg set it.
        Assert.NotEqual(MediaInfo.VideoStateInFFmpeg.NotExec, new MediaInfo().StateInFFmpeg);
        var info = FFmpegHelper.GetVideoMsg(flac);
        Assert.True(info.IsValidMediaFile && info.IsLoaded && info.IsConvertAudio);
        // Comparing one tuple puts all four values into a single failure message.
        Assert.Equal(("flac", 96000, 0, MediaInfo.VideoStateInFFmpeg.NotExec), (info.AudioCodec, info.AudioSampleRate, info.ConvertAudioSampleRate, info.StateInFFmpeg));
        Assert.InRange(info.Duration.TotalSeconds, 1.9, 2.1);

        var progress = new ConcurrentQueue<TimeSpan>();
        // The handler is removed after the await so that later conversions, in this test or
        // others, don't feed this queue.
        Action<TimeSpan> onProgress = progress.Enqueue;
        FFmpegHelper.OnProcessChanged += onProgress;
        // The target takes the format the probe chose, and the check on the line below expects
        // that format to be mp3.
        var target = Path.Combine(dir, "tone." + info.ConvertAudioFormat.Name);
        var converted = await FFmpegHelper.ConvertToAudioFormat(flac, target, info.ConvertAudioFormat.Name, info.ConvertAudioDecodeFormat, info.ConvertAudioSampleRate);
        FFmpegHelper.OnProcessChanged -= onProgress;

        Assert.True(converted);
        Assert.NotEmpty(progress);
        var output = FFmpegHelper.GetVideoMsg(target);
        Assert.Equal("mp3", output.AudioCodec);
        // This is a range rather than 96000 because the probe gave ConvertAudioSampleRate, not the
        // source rate, to the converter.
        Assert.InRange(output.AudioSampleRate, 8000, 48000);
        Assert.InRange(output.Duration.TotalSeconds, 1.9, 2.2);

        var text = Path.Combine(dir, "note.mp3");
        File.WriteAllText(text, "not audio");
        Assert.False(FFmpegHelper.GetVideoMsg(text).IsValidMediaFile);
        // A text file renamed to .mp3 fails the probe, and converting it returns false without
        // writing the target.
        Assert.False(await FFmpegHelper.ConvertToAudioFormat(text, Path.Combine(dir, "bad.wav"), "wav", null, 0));
        Assert.False(File.Exists(Path.Combine(dir, "bad.wav")));
    }

    [Fact]
    public async Task StopCallBackCancelsConversion()
    {
        var dir = TempDir();
        // The tone is 300 seconds long, so the conversion is still running when the first progress
        // report arrives.
        var wav = MakeTone(dir, 300);
        var target = Path.Combine(dir, "long.mp3");
        Action<TimeSpan> stop = null;
        // The handler unsubscribes itself first, so the stop call is made once even if more
        // progress reports follow.
        stop = _ =>
        {
            FFmpegHelper.OnProcessChanged -= stop;
            FFmpegHelper.AudioConverterStopCallBack();
        };
        FFmpegHelper.OnProcessChanged += stop;
        var converted = await FFmpegHelper.ConvertToAudioFormat(wav, target, "mp3", "libmp3lame", 44100);
        FFmpegHelper.OnProcessChanged -= stop;
        Assert.False(converted);
        Assert.False(File.Exists(target));
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// RegisterBlock and UnregisterBlock are counted, so a final Held of 0 means every block taken
    /// was released.
    /// </summary>
    class ShutdownBlock : IBlockProgramShutdownService
    {
        public int Held;
        public void RegisterBlock(string reason) => Held++;
        public void UnregisterBlock() => Held--;
    }

    [Fact]
    public async Task ConvertPassesOverItemsWithNothingToConvert()
    {
        var dir = TempDir();
        var vm = NewViewModel();
        var block = new ShutdownBlock();
        // The field is set by reflection because the constructor that would set it never ran.
        typeof(AudioConvertViewModel).GetField("blockProgramService", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, block);
        vm.ExportCustomPath = dir;
        var wav = new FileInfo(MakeTone(dir, 1));
        vm.AudioInfos = new ObservableCollection<MediaInfo>
        {
            new MediaInfo { FileInfo = wav, IsConvertAudio = false, ConvertAudioFormat = MediaInfo.AudioFormatList[0], StateInFFmpeg = MediaInfo.VideoStateInFFmpeg.NotExec },
            new MediaInfo { FileInfo = wav, IsConvertAudio = true, StateInFFmpeg = MediaInfo.VideoStateInFFmpeg.NotExec },
        };

        // Running Convert on the pool with a 20 second limit makes a hung loop fail Assert.Same
        // instead of stalling the test run.
        var convert = Task.Run(vm.Convert);
        Assert.Same(convert, await Task.WhenAny(convert, Task.Delay(TimeSpan.FromSeconds(20))));
        Assert.All(vm.AudioInfos, v => Assert.Equal(MediaInfo.VideoStateInFFmpeg.Error, v.StateInFFmpeg));
        Assert.Equal(0, block.Held);
    }

    [Fact]
    public void TrialRunsOutAfterThreeConversions()
    {
        var localData = LocalDataFactory.GetLocalDataByCurrentEnv();
        // The stored count outlives the test, so it is reset before the test and again in finally.
        localData.SetValue("useTime", "0");
        try
        {
            var vm = NewViewModel();
            Assert.Equal(3, vm.RestTime);
            for (var i = 0; i < 4; i++)
                vm.AddUserTimeOnece();
            // Four uses from a start of 3 would give -1, and RestTime stops at 0.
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
            // Each path is written at once, so the next call finds it taken: "song_.mp3" comes
            // first, then "song_1.mp3" and "song_2.mp3".
            var path = vm.CheckFileNames(dir, "song", "mp3");
            Assert.Equal(Path.Combine(dir, expected), path);
            File.WriteAllText(path, "");
        }
    }
}
