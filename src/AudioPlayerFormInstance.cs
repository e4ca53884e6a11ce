/*
 * Specializes Maintenance.CustomFormBaseClass for frmAudioPlayer and adds no members of its own.
 */
using System.Windows.Forms;

namespace AudioTools
{
    public class AudioPlayerFormInstance : Maintenance.CustomFormBaseClass<frmAudioPlayer>
    {
    }
}
