// Stand-in for the maker's framework: the link launcher prints the address it would open.
using System;

namespace Ac.Gui.Controls
{
    public static class HttpLinkLauncher
    {
        public static void OpenLink(string url)
        {
            Console.WriteLine("[HttpLinkLauncher] open " + url);
        }
    }
}
