// Stand-in for the Novel host: the host's control panel of an activity, showing its name.
using System.Collections.Generic;
using System.Windows.Controls;
using NovelProtocolInterface;

namespace NovelUILib
{
    public class NovelCustomControlPanel : UserControl
    {
        public NovelCustomControlPanel(INovelActivity activity, List<string> commands)
        {
            this.Content = new TextBlock { Text = activity.ActivityDisplayName };
        }
    }
}
