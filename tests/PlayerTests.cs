/*
 * Drives the player window through Program.Main and AudioPlayerFormThread, reading and changing
 * controls only through Invoke because the window runs on its own thread. Each test ends by
 * closing the form and checking that IsVisible has dropped, so no visible player is left for later
 * tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace AudioTools.Tests
{
    public class PlayerTests
    {
        private static frmAudioPlayer OpenForm()
        {
            // Single throws unless exactly one player window is open, which also checks that Show
            // reuses it.
            return Application.OpenForms.OfType<frmAudioPlayer>().Single();
        }

        private static T OnForm<T>(Form form, Func<T> action)
        {
            return (T)form.Invoke(action);
        }

        private static void Close(Form form)
        {
            form.Invoke((MethodInvoker)form.Close);
            // Polls IsVisible for up to five seconds before asserting, so a slow shutdown does not
            // fail the test.
            SpinWait.SpinUntil(() => !AudioPlayerFormThread.IsVisible, 5000);
            Assert.False(AudioPlayerFormThread.IsVisible);
        }

        [Fact]
        public void StartOpensTitledPlayerThatShowRetitlesUntilClosed()
        {
            // The title is built from this InstanceId: 7 gives "Snooper Professional [7]".
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.ini"), "InstanceId=7\n");

            // Main is not public, so it is called by reflection with one file path argument.
            typeof(Snooper.Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[] { Recording.Write(true) } });
            frmAudioPlayer form = OpenForm();
            Assert.True(AudioPlayerFormThread.IsVisible);
            Assert.Equal("Snooper Professional [7]", OnForm(form, () => form.Text));

            // A second Show while the window is open reuses it and applies the given title.
            new AudioPlayerFormThread().Show(Recording.Write(false), "Dictation 2");
            Assert.Same(form, OpenForm());
            Assert.Equal("Dictation 2", OnForm(form, () => form.Text));
            Close(form);
        }

        [Fact]
        public void PlayerListsMarkersPlaysFromThemAndWritesTagEditsToCurrentFile()
        {
            string first = Recording.Write(true);
            string second = Recording.Write(true);
            // Only the first file gets a title, so "Memo" in the grid shows that file was loaded.
            new Id3v2Helper(first).SetId3v1TagInfo(new Id3Info { Title = "Memo" });
            AudioPlayerFormThread player = new AudioPlayerFormThread();
            player.Show(first);
            frmAudioPlayer form = OpenForm();
            ListView markers = form.Controls.OfType<ListView>().Single();
            PropertyGrid tag = form.Controls.OfType<PropertyGrid>().Single();
            Label mediaPlayer = form.Controls.OfType<AxWMPLib.AxWindowsMediaPlayer>().Single();

            Assert.Equal("00:01:05.000", OnForm(form, () => markers.Items[1].SubItems[1].Text));
            Assert.Equal(new DateTime(2024, 3, 2, 11, 30, 0).ToString(), OnForm(form, () => markers.Items[1].Text));
            // Selecting the second marker fires SelectedIndexChanged, which seeks to 65000 ms; the
            // player control's text then shows 65.000 s.
            Assert.Equal("Playing " + first + " from 65.000 s", OnForm(form, () => { markers.Items[1].Selected = true; return mediaPlayer.Text; }));

            Assert.Equal("Memo", OnForm(form, () => ((Id3Info)tag.SelectedObject).Title));

            // Loads the second file into the same window; the following edit must go to this file
            // and leave the first file's tag as it was.
            player.Show(second);
            OnForm(form, () =>
            {
                // Edits the Title row as the grid itself would, raising PropertyValueChanged;
                // SetValue is reached by reflection on the item's runtime type.
                GridItem title = tag.SelectedGridItem.Parent.GridItems["Title"];
                return title.GetType().GetMethod("SetValue").Invoke(title, new object[] { "Letter", null });
            });
            Assert.Equal("Letter", new Id3v2Helper(second).GetId3v1TagInfo().Title);
            Assert.Equal("Memo", new Id3v2Helper(first).GetId3v1TagInfo().Title);
            Close(form);
        }
    }
}
