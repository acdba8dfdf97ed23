/*
 * Bundles a FluentFTP client with a remote path, a local path and a flag so they can travel as one
 * object; the constructor only copies its four arguments.
 */
using FluentFTP;

namespace WordSearchAssistant.classes
    {
    public class FtpInput
        {
        public bool FlagInput { get; set; }
        public FtpClient FtpClient { get; set; }
        public string FtpPath { get; set; }
        public string LocalPath { get; set; }

        public FtpInput(bool flagInput, FtpClient ftpClient, string ftpPath, string localPath)
            {
            FlagInput = flagInput;
            FtpClient = ftpClient;
            FtpPath = ftpPath;
            LocalPath = localPath;
            }
        }
    }
