/*
 * Carries two strings, a mode and a local path, set together in the constructor.
 */
namespace WordSearchAssistant.classes
{
    public class ScreenInput
    {
        public string Mode { get; set; }
        public string LocalPath { get; set; }

        public ScreenInput(string mode, string localPath)
        {
            Mode = mode;
            LocalPath = localPath;
        }
    }
}
