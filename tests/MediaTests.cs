/*
 * Tests MCI.Media playback and the main menu's sound, using short WAV files written to the temp
 * folder. Each test drives a Media through open, play, pause, stop and close, and checks its
 * Status strings, its position and completion events, and its exceptions. The Program collection
 * keeps these tests from running in parallel with others in that collection, because they change
 * the shared Config.App settings.
 */
using System;
using System.IO;
using System.Threading;
using MCI;
using Xunit;

namespace WindowsTutorial.Tests
{
    /// <summary>
    /// MCI.Media over the winmm stand-in, and the main menu's sound.
    /// </summary>
    [Collection("Program")]
    public class MediaTests
    {
        /// <summary>
        /// A silent 8 kHz mono 8-bit WAV file of the given length.
        /// </summary>
        static string WriteWav(double seconds)
        {
            var path = Path.Combine(Path.GetTempPath(), "wt-sound-" + Guid.NewGuid().ToString("N") + ".wav");
            // One byte per sample at 8000 samples a second gives the data length in bytes: 2
            // seconds gives 16000 and 0.5 gives 4000. The cast truncates any fraction.
            int data = (int)(8000 * seconds);
            using (var w = new BinaryWriter(File.Create(path)))
            {
                // The RIFF size counts everything after its own 8-byte header: 4 for WAVE, 24 for
                // the fmt chunk and 8 for the data header make 36, plus the samples.
                w.Write("RIFF".ToCharArray()); w.Write(36 + data); w.Write("WAVE".ToCharArray());
                // The fmt chunk body is 16 bytes, format tag 1 (PCM), 1 channel.
                w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1);
                // Byte rate is 8000 × 1 channel × 1 byte, and block align is 1 byte.
                w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
                w.Write("data".ToCharArray()); w.Write(data); w.Write(new byte[data]);
            }
            return path;
        }

        [Fact]
        public void MainMenuPlaysItsSoundUnlessMuted()
        {
            var lessons = ScriptHost.WriteScript("1.1\tFirst");
            // The lesson script is renamed to a .txt file before the menu form reads it.
            Config.App.LessonDBFile = Path.ChangeExtension(lessons, "txt");
            File.Move(lessons, Config.App.LessonDBFile);
            Config.App.MenuSoundFile = WriteWav(2);
            try
            {
                Config.App.MuteMenuSounds = false;
                using (var menu = new MainMenuForm())
                {
                    menu.Show();
                    Assert.Equal("playing", menu.MenuSound.Status);
                }
                Config.App.MuteMenuSounds = true;
                using (var menu = new MainMenuForm())
                {
                    menu.Show();
                    Assert.Null(menu.MenuSound);
                }
            }
            finally
            {
                // Restores muting so later tests in the collection create no menu sound.
                Config.App.MuteMenuSounds = true;
            }
        }

        [Fact]
        public void MediaOpensPlaysPausesStopsAndCloses()
        {
            using (var media = new Media())
            {
                int lastPosition = -1;
                PositionEventHandler onPosition = (s, e) => lastPosition = e.Position;
                media.PositionChanged += onPosition;
                media.Open(WriteWav(3));
                Assert.Equal(3, media.Duration);
                Assert.Equal("stopped", media.Status);
                media.Play();
                Assert.True(media.IsPlaying);
                Assert.True(ScriptHost.PumpUntil(() => lastPosition == 1, 3000));
                media.Pause = true;
                Assert.Equal("paused", media.Status);
                // Sleeping past one second shows that the position stays at 1 while paused.
                Thread.Sleep(1100);
                Assert.Equal(1, media.Position);
                media.Pause = false;
                Assert.Equal("playing", media.Status);
                media.Stop();
                Assert.Equal("stopped", media.Status);
                // Stop rewinds the position as well as changing the status.
                Assert.Equal(0, media.Position);
                // A first subscriber added while the file plays gets the position events too.
                media.PositionChanged -= onPosition;
                media.Play();
                // Reset before resubscribing, so only an event raised after the new subscription
                // can satisfy the wait.
                lastPosition = -1;
                media.PositionChanged += onPosition;
                Assert.True(ScriptHost.PumpUntil(() => lastPosition == 1, 3000));
                media.Stop();
                media.Close();
                Assert.Equal("closed", media.Status);
            }
        }

        [Fact]
        public void PlayCompleteReachesItsSubscriberAtTheEnd()
        {
            using (var media = new Media())
            {
                bool complete = false;
                media.PlayComplete += (s, e) => complete = true;
                media.Open(WriteWav(0.5));
                media.Play();
                Assert.True(ScriptHost.PumpUntil(() => complete, 3000));
                // After the end of playback is reached, the status is back to stopped.
                Assert.Equal("stopped", media.Status);
            }
        }

        [Fact]
        public void MissingFileAndUnknownCommandRaiseMediaException()
        {
            using (var media = new Media())
            {
                var ex = Assert.Throws<MediaException>(() => media.Open("/no/such/file.wav"));
                // A missing file must give MCI error 275 and a message, and leave no file open.
                Assert.Equal(275, ex.MciErrorNumber);
                Assert.False(string.IsNullOrEmpty(ex.Message));
                Assert.False(media.FileIsOpen);
                Assert.Throws<MediaException>(() => media.SendMci("bogus {id}"));
            }
        }
    }
}
