using System;
using System.IO;
using System.Runtime.InteropServices;
using SecureClientCore.Logging;

namespace SecureClientCore.Utility.Audio
{
    /// <summary>
    /// Converts the candidate's recorded audio: raw 16-bit PCM (in the default writer format) to WAV, and raw or
    /// WAV audio to MP3 through the LAME encoder library (lame_enc.dll). Where the encoder can't be loaded the
    /// MP3 conversion reports Fail and the callers keep the audio they have.
    /// </summary>
    public class CAudioConverter : IAudioConverter
    {
        private const string LameLibrary = "lame_enc.dll";
        private const uint BE_CONFIG_MP3 = 0;
        private const uint BE_ERR_SUCCESSFUL = 0;
        private const int WaveHeaderSize = 44;

        private readonly CWaveFormat _rawFormat;

        public CAudioConverter() : this(new CAudioWriterConfig().Format)
        {
        }

        public CAudioConverter(CWaveFormat rawFormat)
        {
            _rawFormat = rawFormat;
        }

        public CAudioConversionResult ConvertRaw2Wav(byte[] input)
        {
            if (input == null)
            {
                return Failed();
            }

            using (var output = new MemoryStream(WaveHeaderSize + input.Length))
            using (var writer = new BinaryWriter(output))
            {
                writer.Write(new[] { 'R', 'I', 'F', 'F' });
                writer.Write(36 + input.Length);
                writer.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
                writer.Write(16);
                writer.Write(_rawFormat.wFormatTag);
                writer.Write(_rawFormat.nChannels);
                writer.Write(_rawFormat.nSamplesPerSec);
                writer.Write(_rawFormat.nAvgBytesPerSec);
                writer.Write(_rawFormat.nBlockAlign);
                writer.Write(_rawFormat.wBitsPerSample);
                writer.Write(new[] { 'd', 'a', 't', 'a' });
                writer.Write(input.Length);
                writer.Write(input);
                writer.Flush();
                return new CAudioConversionResult { Success = true, Output = output.ToArray(), Status = ELameConversionStatus.Success };
            }
        }

        public CAudioConversionResult ConvertRawToMp3(byte[] input, int mp3BitRate)
        {
            return input == null ? Failed() : Encode(input, _rawFormat, mp3BitRate);
        }

        public CAudioConversionResult ConvertWavToMp3(byte[] input, int mp3BitRate)
        {
            CWaveFormat format;
            byte[] samples;
            if (!TryReadWave(input, out format, out samples))
            {
                return Failed();
            }

            return Encode(samples, format, mp3BitRate);
        }

        /// <summary>
        /// Reads the format and the sample data of a PCM WAV file.
        /// </summary>
        private static bool TryReadWave(byte[] input, out CWaveFormat format, out byte[] samples)
        {
            format = null;
            samples = null;
            if (input == null || input.Length < WaveHeaderSize)
            {
                return false;
            }

            using (var reader = new BinaryReader(new MemoryStream(input)))
            {
                if (new string(reader.ReadChars(4)) != "RIFF")
                {
                    return false;
                }

                reader.ReadInt32();
                if (new string(reader.ReadChars(4)) != "WAVE")
                {
                    return false;
                }

                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    var chunkId = new string(reader.ReadChars(4));
                    var chunkSize = reader.ReadInt32();
                    if (chunkId == "fmt ")
                    {
                        var tag = reader.ReadInt16();
                        var channels = reader.ReadInt16();
                        var samplesPerSecond = reader.ReadInt32();
                        reader.ReadInt32();
                        reader.ReadInt16();
                        var bitsPerSample = reader.ReadInt16();
                        reader.BaseStream.Seek(chunkSize - 16, SeekOrigin.Current);
                        if (tag != (short)WaveFormats.Pcm)
                        {
                            return false;
                        }

                        format = new CWaveFormat(samplesPerSecond, bitsPerSample, channels);
                    }
                    else if (chunkId == "data")
                    {
                        samples = reader.ReadBytes(Math.Min(chunkSize, (int)(reader.BaseStream.Length - reader.BaseStream.Position)));
                        break;
                    }
                    else
                    {
                        reader.BaseStream.Seek(chunkSize, SeekOrigin.Current);
                    }
                }
            }

            return format != null && samples != null;
        }

        private static CAudioConversionResult Encode(byte[] pcm, CWaveFormat format, int mp3BitRate)
        {
            var config = new BE_CONFIG
            {
                dwConfig = BE_CONFIG_MP3,
                mp3 = new MP3
                {
                    dwSampleRate = (uint)format.nSamplesPerSec,
                    byMode = (byte)(format.nChannels == 1 ? MpegMode.MONO : MpegMode.STEREO),
                    wBitrate = (ushort)mp3BitRate,
                    bOriginal = 1
                }
            };

            uint samplesPerChunk = 0, outputBufferSize = 0, stream = 0;
            try
            {
                if (beInitStream(ref config, ref samplesPerChunk, ref outputBufferSize, ref stream) != BE_ERR_SUCCESSFUL)
                {
                    return new CAudioConversionResult { Status = ELameConversionStatus.RequiresReattempt };
                }

                try
                {
                    using (var output = new MemoryStream())
                    {
                        var buffer = new byte[outputBufferSize];
                        var chunkBytes = (int)samplesPerChunk * 2;
                        var chunk = new short[samplesPerChunk];
                        for (var offset = 0; offset < pcm.Length; offset += chunkBytes)
                        {
                            var count = Math.Min(chunkBytes, pcm.Length - offset) / 2;
                            Buffer.BlockCopy(pcm, offset, chunk, 0, count * 2);
                            uint written = 0;
                            if (beEncodeChunk(stream, (uint)count, chunk, buffer, ref written) != BE_ERR_SUCCESSFUL)
                            {
                                return new CAudioConversionResult { Status = ELameConversionStatus.RequiresReattempt };
                            }

                            output.Write(buffer, 0, (int)written);
                        }

                        uint flushed = 0;
                        if (beDeinitStream(stream, buffer, ref flushed) == BE_ERR_SUCCESSFUL)
                        {
                            output.Write(buffer, 0, (int)flushed);
                        }

                        return new CAudioConversionResult { Success = true, Output = output.ToArray(), Status = ELameConversionStatus.Success };
                    }
                }
                finally
                {
                    beCloseStream(stream);
                }
            }
            catch (Exception exception) when (exception is DllNotFoundException || exception is EntryPointNotFoundException || exception is BadImageFormatException)
            {
                Logger.GetInstance().LogWarning("The MP3 encoder is not available: " + exception.Message, nameof(CAudioConverter), nameof(Encode));
                return Failed();
            }
        }

        private static CAudioConversionResult Failed()
        {
            return new CAudioConversionResult { Success = false, Status = ELameConversionStatus.Fail };
        }

        /// <summary>
        /// The encoder's configuration (BE_CONFIG) in its MP3 form; the union is as large as its largest member.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 331)]
        private struct BE_CONFIG
        {
            [FieldOffset(0)] public uint dwConfig;
            [FieldOffset(4)] public MP3 mp3;
        }

        [DllImport(LameLibrary)]
        private static extern uint beInitStream(ref BE_CONFIG pbeConfig, ref uint dwSamples, ref uint dwBufferSize, ref uint phbeStream);

        [DllImport(LameLibrary)]
        private static extern uint beEncodeChunk(uint hbeStream, uint nSamples, short[] pSamples, [In, Out] byte[] pOutput, ref uint pdwOutput);

        [DllImport(LameLibrary)]
        private static extern uint beDeinitStream(uint hbeStream, [In, Out] byte[] pOutput, ref uint pdwOutput);

        [DllImport(LameLibrary)]
        private static extern uint beCloseStream(uint hbeStream);
    }
}
