/*
 * One media file in a conversion list: what ffprobe reported about it, the audio format it is to be
 * converted to and how far its conversion has come. The list rows bind to these properties, so
 * each raises its change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalaSoft.MvvmLight;

namespace FormatFactoryModel
{
    public class MediaInfo : ObservableObject
    {
        public enum VideoStateInFFmpeg
        {
            /// <summary>
            /// The placeholder shown while the file is probed; GetVideoMsg replaces it with NotExec.
            /// </summary>
            NotLoaded,
            NotExec,
            Executing,
            OK,
            Error,
        }

        /// <summary>
        /// The five audio targets offered; the first is the default a probed file gets.
        /// </summary>
        public static readonly List<AudioFormat> AudioFormatList = new List<AudioFormat>
        {
            new AudioFormat { Name = "mp3", Description = "MP3", ValidFormats = new List<AudioCodec> { new AudioCodec { Name = "libmp3lame" } } },
            new AudioFormat { Name = "wav", Description = "WAV", ValidFormats = new List<AudioCodec> { new AudioCodec { Name = "pcm_s16le" } } },
            new AudioFormat { Name = "ogg", Description = "OGG", ValidFormats = new List<AudioCodec> { new AudioCodec { Name = "libvorbis" } } },
            new AudioFormat { Name = "flac", Description = "FLAC", ValidFormats = new List<AudioCodec> { new AudioCodec { Name = "flac" } } },
            new AudioFormat { Name = "aac", Description = "AAC", ValidFormats = new List<AudioCodec> { new AudioCodec { Name = "aac" } } },
        };

        private string fileName;
        private string fileSourcePath;
        private FileInfo fileInfo;
        private TimeSpan duration;
        private string audioCodec;
        private int audioSampleRate;
        private bool isLoaded;
        private bool isValidMediaFile;
        private VideoStateInFFmpeg stateInFFmpeg = VideoStateInFFmpeg.NotLoaded;
        private bool isConvertAudio;
        private AudioFormat convertAudioFormat;
        private string convertAudioDecodeFormat;
        private int convertAudioSampleRate;
        private int convertedSeconds;

        public string FileName { get => fileName; set => Set(() => FileName, ref fileName, value); }
        public string FileSourcePath { get => fileSourcePath; set => Set(() => FileSourcePath, ref fileSourcePath, value); }
        public FileInfo FileInfo { get => fileInfo; set => Set(() => FileInfo, ref fileInfo, value); }
        public TimeSpan Duration { get => duration; set => Set(() => Duration, ref duration, value); }
        /// <summary>
        /// Codec of the first audio stream as ffprobe names it, null when there is none.
        /// </summary>
        public string AudioCodec { get => audioCodec; set => Set(() => AudioCodec, ref audioCodec, value); }
        public int AudioSampleRate { get => audioSampleRate; set => Set(() => AudioSampleRate, ref audioSampleRate, value); }
        /// <summary>
        /// False only for the placeholder shown while the file is being probed.
        /// </summary>
        public bool IsLoaded { get => isLoaded; set => Set(() => IsLoaded, ref isLoaded, value); }
        public bool IsValidMediaFile { get => isValidMediaFile; set => Set(() => IsValidMediaFile, ref isValidMediaFile, value); }
        public VideoStateInFFmpeg StateInFFmpeg
        {
            get => stateInFFmpeg;
            set
            {
                Set(() => StateInFFmpeg, ref stateInFFmpeg, value);
                RaisePropertyChanged(() => IsExecutingInFFmpeg);
            }
        }
        public bool IsExecutingInFFmpeg => StateInFFmpeg == VideoStateInFFmpeg.Executing;
        public bool IsConvertAudio { get => isConvertAudio; set => Set(() => IsConvertAudio, ref isConvertAudio, value); }
        public AudioFormat ConvertAudioFormat { get => convertAudioFormat; set => Set(() => ConvertAudioFormat, ref convertAudioFormat, value); }
        /// <summary>
        /// Codec chosen for the output; null makes Convert take the target format's first codec.
        /// </summary>
        public string ConvertAudioDecodeFormat { get => convertAudioDecodeFormat; set => Set(() => ConvertAudioDecodeFormat, ref convertAudioDecodeFormat, value); }
        public int ConvertAudioSampleRate { get => convertAudioSampleRate; set => Set(() => ConvertAudioSampleRate, ref convertAudioSampleRate, value); }
        /// <summary>
        /// Whole seconds of the input converted so far.
        /// </summary>
        public int ConvertedSeconds { get => convertedSeconds; set => Set(() => ConvertedSeconds, ref convertedSeconds, value); }
        /// <summary>
        /// Items source of the row's format picker.
        /// </summary>
        public List<AudioFormat> AudioFormats => AudioFormatList;
    }
}
