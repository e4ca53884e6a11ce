// Stand-in for Windows Media Player's control, which does not run under Mono: it decodes no audio and only shows which file it plays and from what position.
using System.Windows.Forms;

namespace AxWMPLib
{
    public class AxWindowsMediaPlayer : Label
    {
        private string url;

        public AxWindowsMediaPlayer()
        {
            Ctlcontrols = new WMPControls(this);
        }

        public WMPControls Ctlcontrols { get; }

        public string URL
        {
            get { return url; }
            set
            {
                url = value;
                Ctlcontrols.currentPosition = 0;
                Ctlcontrols.play();
            }
        }
    }

    public class WMPControls
    {
        private readonly AxWindowsMediaPlayer player;

        public WMPControls(AxWindowsMediaPlayer player)
        {
            this.player = player;
        }

        public double currentPosition { get; set; }

        public void play()
        {
            player.Text = string.Format("Playing {0} from {1:0.000} s", player.URL, currentPosition);
        }
    }
}
