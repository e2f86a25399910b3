// Stand-in for the maker's framework: the global progress window keeps its state and prints its
// status lines instead of drawing.
using System;

namespace Ac.ProgressBar
{
    public static class Progress
    {
        public static bool IsShown { get; private set; }
        public static bool CancelButtonVisible { get; private set; } = true;
        public static string Title { get; private set; } = "";
        public static string Status { get; private set; } = "";
        public static string Comment { get; private set; } = "";
        public static int Maximum { get; private set; }
        public static int Position { get; private set; }
        public static bool WasTerminatedByUser { get; set; }

        public static void Show(string title, bool marquee)
        {
            Title = title;
            IsShown = true;
            WasTerminatedByUser = false;
            Console.WriteLine("[Progress] " + title);
        }

        public static void Hide() { IsShown = false; }
        public static void HideCancelButton() { CancelButtonVisible = false; }
        public static void ShowCancelButton() { CancelButtonVisible = true; }

        public static void SetStatus(string status)
        {
            Status = status;
            Console.WriteLine("[Progress] " + status);
        }

        public static void SetComment(string comment) { Comment = comment; }
        public static void ProgressMargue() { Maximum = 0; Position = 0; }
        public static void ProgressInit(int max) { Maximum = max; Position = 0; }
        public static void ProgressNext() { if (Position < Maximum) Position++; }
    }
}
