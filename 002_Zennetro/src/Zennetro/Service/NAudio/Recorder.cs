/*
 * Records audio with NAudio in three ways: microphone input written to a WAV file between
 * StartRecording and StopRecord; system output captured through WASAPI loopback for a fixed number
 * of seconds into an MP3 or WAV memory stream; and an MCI recording through winmm. The constructor
 * picks the default communications capture device and maps it to the WaveIn index that
 * StartRecording uses. Each capture shares a writer field with its DataAvailable handler, and the
 * loopback methods block the calling thread for the whole sample length. ConvertToMP3 re-encodes a
 * finished file with LAME.
 */
using Arsenal.Core.Utils;
using NAudio.CoreAudioApi;
using NAudio.Lame;
using NAudio.Utils;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Zennetro.Service.NAudio
{
    public class Recorder : NotifyPropertyChangedBase
    {
        /// <summary>
        /// P/Invoke to winmm's MCI string interface. The two ByWindows methods drive a recording
        /// through it.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "mciSendStringA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int mciSendString(string lpstrCommand,
        string lpstrReturnString, int uReturnLength, int hwndCallback);

        private WaveIn _sourceStream;
        public WaveFileWriter waveWriter;

        /// <summary>
        /// WaveIn device number used by StartRecording. It keeps its previous value (0 at first)
        /// when no device name matches.
        /// </summary>
        public int MicDefaultIndex;
        public string MicDefaultName;
        public bool MicNotFound;
        private string finalFilename = StringTable.D_;
        public Recorder()
        {
            // The name lookup runs first. If it fails, MicNotFound is set and the index search
            // receives null.
            MicDefaultName = GetDefaultMicName();
            MicDefaultIndex = GetMicIndex(MicDefaultName);
        }

        public string GetDefaultMicName()
        {
            var enumerator = new MMDeviceEnumerator();
            try
            {
                // Asks Core Audio for the default capture endpoint of the Communications role. Any
                // exception here yields null.
                return enumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Communications).FriendlyName;
            }
            catch (Exception)
            {
                MicNotFound = true;
            }

            return null;
        }
        public int GetMicIndex(string micName)
        {
            // Compares WaveIn product names with micName exactly and stores the first match in
            // MicDefaultIndex, so calling this also changes that field.
            for (int i = 0; i < WaveIn.DeviceCount; i++)
            {
                var capabilities = WaveIn.GetCapabilities(i);
                if (capabilities.ProductName == micName)
                {
                    MicDefaultIndex = i;
                    break;
                }
            }
            return MicDefaultIndex;
        }
        public List<string> GetListOfMic()
        {
            List<string> enumMics = new List<string>();
            // Adds one entry per WaveIn device in device-number order, so a list position can be
            // used as a device number.
            for (int i = 0; i < WaveIn.DeviceCount; i++)
            {
                var capabilities = WaveIn.GetCapabilities(i);
                var mic = capabilities.ProductName;
                enumMics.Add(mic);
            }
            return enumMics;
        }

        #region Audio Steps
        public void StartRecording(string FilePath)
        {
            // Records at 16 kHz with the device's own channel count. The handler is attached
            // before StartRecording so no buffer is missed.
            _sourceStream = new WaveIn
            {
                DeviceNumber = MicDefaultIndex,
                WaveFormat = new WaveFormat(16000, WaveIn.GetCapabilities(MicDefaultIndex).Channels)
            };
            _sourceStream.DataAvailable += SourceStreamDataAvailable;

            // Cria a pasta onde vão ficar os arquivos temporários, se ela não existir
            if (!Directory.Exists(Controller.FolderAppDataTemp))
            {
                Directory.CreateDirectory(Controller.FolderAppDataTemp);
            }
            // Deletes any existing file at FilePath so the new WAV starts empty.
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }

            waveWriter = new WaveFileWriter(FilePath, _sourceStream.WaveFormat);
            _sourceStream.StartRecording();
        }

        public void SourceStreamDataAvailable(object sender, WaveInEventArgs e)
        {
            // Drops buffers that arrive after StopRecord has cleared waveWriter.
            if (waveWriter == null)
            {
                return;
            }

            waveWriter.Write(e.Buffer, 0, e.BytesRecorded);
            // Flushing each buffer keeps the WAV header's lengths current on disk while recording
            // goes on.
            waveWriter.Flush();
        }

        public MemoryStream GetMp3Sample(int seconds, string filepath = "")
        {
            try
            {
                var mp3 = new MemoryStream();

                // Loopback capture records what the system plays, in the device's mix format. LAME
                // encodes it at an average of about 96 kbit/s.
                IWaveIn waveIn = new WasapiLoopbackCapture();
                waveIn.DataAvailable += OnDataAvailable;
                waveIn.RecordingStopped += OnRecordingStopped;

                _mp3Writer = new LameMP3FileWriter(mp3, waveIn.WaveFormat, LAMEPreset.ABR_96, null);

                waveIn.StartRecording();
                // Blocks the calling thread while NAudio's capture thread feeds OnDataAvailable.
                Thread.Sleep(seconds * 1000);
                waveIn.StopRecording();

                _mp3Writer.Flush();

                waveIn.Dispose();
                _mp3Writer.Dispose();

                // Also writes the stream to filepath unless filepath equals StringTable.D_.
                // WriteTo copies the whole buffer whatever its Position.
                if (filepath != StringTable.D_)
                {
                    using (var fileStream = new FileStream(filepath, FileMode.Create, FileAccess.Write))
                    {
                        mp3.WriteTo(fileStream);
                    }
                }
                return mp3;
            }
            catch (Exception)
            {
                throw;
            }

        }

        private void OnRecordingStopped(object sender, StoppedEventArgs e)
        {
        }

        private LameMP3FileWriter _mp3Writer;
        private void OnDataAvailable(object sender, WaveInEventArgs args)
        {
            if (_mp3Writer != null)
            {
                _mp3Writer.Write(args.Buffer, 0, args.BytesRecorded);
            }
        }

        private IWaveIn _waveIn;
        private WaveFileWriter _writer;
        /// <summary>
        /// Blocks for the given seconds capturing system output into an in-memory WAV.
        /// RecordingStopped closes the writer and disposes the capture; closing the writer leaves
        /// the returned stream open.
        /// </summary>
        public MemoryStream GetWavSample(int seconds, string filepath)
        {
            var wav = new MemoryStream();
            finalFilename = filepath;

            _waveIn = new WasapiLoopbackCapture();
            _writer = new WaveFileWriter(new IgnoreDisposeStream(wav), _waveIn.WaveFormat);

            _waveIn.DataAvailable += _waveIn_DataAvailable;
            _waveIn.RecordingStopped += _waveIn_RecordingStopped;
            _waveIn.StartRecording();
            Thread.Sleep(seconds * 1000);

            _waveIn.StopRecording();
            // Dispose waits for the capture thread, so the last buffers are written; Flush then
            // sets the WAV header's lengths, unless RecordingStopped has closed the writer already.
            _waveIn.Dispose();
            _writer?.Flush();
            if (filepath != StringTable.D_)
            {
                using (var fileStream = new FileStream(filepath, FileMode.Create, FileAccess.Write))
                {
                    wav.WriteTo(fileStream);
                }
            }

            return wav;
        }

        /// <summary>
        /// Runs when capture stops. It closes the writer first so the WAV header is final, then
        /// disposes the capture; a capture error is rethrown from the event.
        /// </summary>
        private void _waveIn_RecordingStopped(object sender, StoppedEventArgs e)
        {
            if (_writer != null)
            {
                _writer.Close();
                _writer = null;
            }

            if (_waveIn != null)
            {
                _waveIn.Dispose();
                _waveIn = null;
            }

            if (e.Exception != null)
            {
                throw e.Exception;
            }
        }

        private void _waveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            _writer.Write(e.Buffer, 0, e.BytesRecorded);
        }


        /// <summary>
        /// Stops and disposes the microphone capture before the writer, so no buffer reaches a
        /// disposed writer. Both fields are nulled, so a second call does nothing.
        /// </summary>
        public void StopRecord()
        {
            if (_sourceStream != null)
            {
                _sourceStream.StopRecording();
                _sourceStream.Dispose();
                _sourceStream = null;
            }

            if (waveWriter == null)
            {
                return;
            }

            waveWriter.Dispose();
            waveWriter = null;
        }

        /// <summary>
        /// Decodes any format AudioFileReader accepts and encodes it to targetFilename with LAME's
        /// STANDARD preset. Disposing the writer finishes the MP3 file.
        /// </summary>
        public static void ConvertToMP3(string sourceFilename, string targetFilename)
        {
            using (var reader = new AudioFileReader(sourceFilename))
            using (var writer = new LameMP3FileWriter(targetFilename, reader.WaveFormat, LAMEPreset.STANDARD, null))
                reader.CopyTo(writer);
        }
        #endregion


        public void StartRecordingByWindows()
        {
            mciSendString(StringTable.D_open_new_type_waveaudio_alias_recsound, StringTable.D_, 0, 0);
            mciSendString(StringTable.D_record_recsound, StringTable.D_, 0, 0);
        }

        public void StopRecordByWindows(string filePath)
        {
            // Quotes the path so a path with spaces passes as one MCI argument.
            mciSendString(StringTable.D_save_recsound_ + "\"" + filePath + "\"", StringTable.D_, 0, 0);
            mciSendString(StringTable.D_close_recsound, StringTable.D_, 0, 0);
        }
    }
}
