/*
 * Player window with a media control, a list of dictation markers and an editor for the file's
 * ID3v1 tag. InitMediaPlayer loads a file, starts playback, shows its tag and lists its markers;
 * picking a marker seeks there and plays, and each grid edit is written through the helper of the
 * file loaded last.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AudioTools
{
    public class frmAudioPlayer : Form
    {
        private AxWMPLib.AxWindowsMediaPlayer mediaPlayer;
        private ListView lvDictations;
        private PropertyGrid pgId3Tag;
        private Id3v2Helper id3Helper;

        public frmAudioPlayer()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            mediaPlayer = new AxWMPLib.AxWindowsMediaPlayer();
            lvDictations = new ListView();
            pgId3Tag = new PropertyGrid();
            SuspendLayout();

            mediaPlayer.Dock = DockStyle.Top;
            mediaPlayer.Height = 40;

            lvDictations.Dock = DockStyle.Fill;
            lvDictations.View = View.Details;
            lvDictations.FullRowSelect = true;
            lvDictations.MultiSelect = false;
            lvDictations.Columns.Add("Date", 160);
            lvDictations.Columns.Add("Position", 120);
            lvDictations.SelectedIndexChanged += new EventHandler(lvDictations_SelectedIndexChanged);

            pgId3Tag.Dock = DockStyle.Right;
            pgId3Tag.Width = 280;
            pgId3Tag.ToolbarVisible = false;
            pgId3Tag.PropertyValueChanged += new PropertyValueChangedEventHandler(pgId3Tag_PropertyValueChanged);

            ClientSize = new Size(600, 300);
            Controls.Add(lvDictations);
            Controls.Add(pgId3Tag);
            Controls.Add(mediaPlayer);
            ResumeLayout(false);
        }

        public void InitMediaPlayer(string filename)
        {
            // Calls from other threads re-enter on the form's thread and wait for it to finish.
            if (InvokeRequired)
            {
                Invoke(new Action<string>(InitMediaPlayer), filename);
                return;
            }

            id3Helper = new Id3v2Helper(filename);
            mediaPlayer.URL = filename;
            pgId3Tag.SelectedObject = id3Helper.GetId3v1TagInfo();

            lvDictations.Items.Clear();
            foreach (Tuple<DateTime, int> dictation in id3Helper.GetDictationInfo())
            {
                ListViewItem item = new ListViewItem(dictation.Item1.ToString());
                item.SubItems.Add(TimeSpan.FromMilliseconds(dictation.Item2).ToString(@"hh\:mm\:ss\.fff"));
                item.Tag = dictation.Item2;
                lvDictations.Items.Add(item);
            }
        }

        private void lvDictations_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvDictations.SelectedItems.Count > 0)
            {
                // Markers hold milliseconds but the control takes seconds, so 65000 becomes 65.0.
                mediaPlayer.Ctlcontrols.currentPosition = (int)lvDictations.SelectedItems[0].Tag / 1000.0;
                mediaPlayer.Ctlcontrols.play();
            }
        }

        private void pgId3Tag_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            id3Helper.SetId3v1TagInfo((Id3Info)pgId3Tag.SelectedObject);
        }
    }
}
