/*
 * Wraps FFMpegCore for the program: GetVideoMsg probes a file with ffprobe into a MediaInfo that is
 * ready for audio conversion, and ConvertToAudioFormat runs ffmpeg on one file at a time, reporting
 * the processed time through OnProcessChanged and exposing its cancel action as
 * AudioConverterStopCallBack. The ffmpeg and ffprobe binaries are looked up where App's
 * GlobalFFOptions point, which is the PATH.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FFMpegCore;
using FormatFactoryModel;

namespace FFmpegTool
{
    public static class FFmpegHelper
    {
        /// <summary>
        /// Raised from ffmpeg's output thread with the time of the input processed so far.
        /// </summary>
        public static event Action<TimeSpan> OnProcessChanged;

        /// <summary>
        /// Cancels the conversion started last; ffmpeg is killed and that conversion returns false.
        /// Invoking it after the run has ended does nothing.
        /// </summary>
        public static Action AudioConverterStopCallBack;

        /// <summary>
        /// Never throws: a file ffprobe cannot read comes back with IsValidMediaFile false. A readable
        /// file comes back loaded, NotExec and set to convert to the first audio format, with the
        /// sample rate left to ffmpeg, so Convert can take it as it is.
        /// </summary>
        public static MediaInfo GetVideoMsg(string path)
        {
            var fileInfo = new FileInfo(path);
            var mediaInfo = new MediaInfo
            {
                FileName = fileInfo.Name,
                FileSourcePath = fileInfo.FullName,
                FileInfo = fileInfo,
            };
            try
            {
                var analysis = FFProbe.Analyse(fileInfo.FullName);
                mediaInfo.Duration = analysis.Duration;
                mediaInfo.AudioCodec = analysis.PrimaryAudioStream?.CodecName;
                mediaInfo.AudioSampleRate = analysis.PrimaryAudioStream?.SampleRateHz ?? 0;
                mediaInfo.IsConvertAudio = true;
                mediaInfo.ConvertAudioFormat = MediaInfo.AudioFormatList[0];
                mediaInfo.IsValidMediaFile = true;
            }
            catch (Exception)
            {
                mediaInfo.IsValidMediaFile = false;
            }
            mediaInfo.IsLoaded = true;
            mediaInfo.StateInFFmpeg = MediaInfo.VideoStateInFFmpeg.NotExec;
            return mediaInfo;
        }

        /// <summary>
        /// Writes target, replacing a file of that name. ffmpeg picks the container from the
        /// target's extension, which is formatName, and the codec from it too when codecName is
        /// null. A sample rate of 0 keeps the source's. True only when ffmpeg succeeded and the
        /// target exists; otherwise the unfinished target is deleted.
        /// </summary>
        public static async Task<bool> ConvertToAudioFormat(string source, string target, string formatName, string codecName, int sampleRate)
        {
            var processor = FFMpegArguments
                .FromFileInput(source)
                .OutputToFile(target, true, options =>
                {
                    if (codecName != null)
                    {
                        options.WithAudioCodec(codecName);
                    }
                    if (sampleRate > 0)
                    {
                        options.WithAudioSamplingRate(sampleRate);
                    }
                })
                .NotifyOnProgress(time => OnProcessChanged?.Invoke(time))
                .CancellableThrough(out AudioConverterStopCallBack);
            var ret = await processor.ProcessAsynchronously(false) && File.Exists(target);
            if (!ret && File.Exists(target))
            {
                File.Delete(target);
            }
            return ret;
        }

        /// <summary>
        /// Ends the running conversion's ffmpeg process, if any, when the program exits. ffprobe
        /// runs only synchronously inside GetVideoMsg and is not tracked.
        /// </summary>
        public static void CloseApp()
        {
            AudioConverterStopCallBack?.Invoke();
        }
    }
}
