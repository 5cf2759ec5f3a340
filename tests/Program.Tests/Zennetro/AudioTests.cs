using System;
using System.IO;
using NAudio.Wave;
using Xunit;
using Zennetro;
using Zennetro.Model;
using Zennetro.Service.ALiteDB;
using Zennetro.Service.NAudio;

namespace Program.Tests.Zennetro
{
    // The user folder follows a process-wide variable: these tests run apart from all others.
    [CollectionDefinition("Zennetro user folder", DisableParallelization = true)]
    public class ZennetroUserFolder { }

    /// <summary>
    /// A note's audio through the program's own conversion and storage code. The machine has no
    /// microphone: a short sine written as Recorder.StartRecording writes (16 kHz WAV) stands for
    /// the recording.
    /// </summary>
    [Collection("Zennetro user folder")]
    public class AudioTests
    {
        readonly string home = Path.Combine(Path.GetTempPath(), "zennetro-" + Guid.NewGuid().ToString("N"));
        readonly float[] sine = new float[24000];

        public AudioTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            for (int i = 0; i < sine.Length; i++)
                sine[i] = 0.5f * (float)Math.Sin(2 * Math.PI * 440 * i / 16000);
        }

        string Record()
        {
            var path = Path.Combine(Directory.CreateDirectory(home).FullName, "recording.wav");
            using (var writer = new WaveFileWriter(path, new WaveFormat(16000, 1)))
                writer.WriteSamples(sine, 0, sine.Length);
            return path;
        }

        static float[] Samples(string path)
        {
            using (var reader = new WaveFileReader(path))
            {
                var samples = new float[reader.SampleCount];
                Assert.Equal(samples.Length, reader.ToSampleProvider().Read(samples, 0, samples.Length));
                return samples;
            }
        }

        [Fact]
        public void RecordingConvertedAndStoredInTheNotebookIsReadBackByThePlayer()
        {
            var notebook = new MDNotebook(null);
            Directory.CreateDirectory(notebook.DBTempDir);
            var note = new MDNote { Notebook = notebook };
            note.MAud = new MDAudio(note);
            // As MDAudio.StopRecord and VMNote.PlayPauseStop: converted onto the note's audio path, stored.
            Recorder.ConvertToMP3(Record(), note.MAud.FilePathMP3);
            note.MAud.AddFileDb();
            File.Delete(note.MAud.FilePathMP3);

            // As VMNote.InitializeAudio when the note's file is not in the temp folder.
            Assert.True(CRUD.DownloadFile(notebook.DBTempConnection, LSTR.Básico_TBAudios, note.Id.ToString(), note.MAud.FilePathMP3));
            var back = Samples(note.MAud.FilePathMP3);
            Assert.Equal(sine.Length, back.Length);
            for (int i = 0; i < sine.Length; i++)
                Assert.InRange(back[i] - sine[i], -1e-4f, 1e-4f);
        }

        [Fact]
        public void AudioTimeTextHasTheNotesFormat()
        {
            // As VMNote.InitializeAudio stores MDAudio.Time and TimeToShow shows the position.
            using (var reader = new AudioFileReader(Record()))
                Assert.Equal("00:01", reader.TotalTime.ToString(LSTR.FT_Tempo_Audio));
            Assert.Equal("01:05", TimeSpan.FromSeconds(65.9).ToString(LSTR.FT_Tempo_Audio));
        }
    }
}
