/*
 * An audio target format and the ffmpeg encoders that can write it.
 */
using System.Collections.Generic;

namespace FormatFactoryModel
{
    public class AudioFormat
    {
        /// <summary>
        /// Extension of the written file, without the dot.
        /// </summary>
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Encoders for this format, the default first.
        /// </summary>
        public List<AudioCodec> ValidFormats { get; set; }
    }

    public class AudioCodec
    {
        /// <summary>
        /// ffmpeg's encoder name.
        /// </summary>
        public string Name { get; set; }
    }
}
