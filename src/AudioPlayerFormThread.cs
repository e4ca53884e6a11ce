/*
 * Opens the audio player window and hands it a file through InitMediaPlayer. Every object of this
 * class shares one AudioPlayerFormInstance through static fields, so IsVisible reports false until
 * the first object is constructed.
 */
using System.Windows.Forms;

namespace AudioTools
{
    public class AudioPlayerFormThread
    {
        static AudioPlayerFormInstance instance;
        static frmAudioPlayer form;

        public AudioPlayerFormThread()
        {
            // Only the first constructed object creates the shared instance, and later ones reuse
            // it.
            if (instance == null)
                instance = new AudioPlayerFormInstance();
        }

        public void Show(string filename)
        {
            // The window title carries the configured instance id; each Show replaces the stored
            // form.
            form = instance.Show(string.Format("Snooper Professional [{0}]", Maintenance.IniSettings.InstanceId));
            form.InitMediaPlayer(filename);
        }

        public void Show(string filename, string windowName)
        {
            form = instance.Show(windowName);
            form.InitMediaPlayer(filename);
        }

        public static bool IsVisible
        {
            get { return instance != null ? instance.IsVisible() : false; }
        }
    }
}
