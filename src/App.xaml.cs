using System.Windows;

namespace WordSearchAssistant
{
    public partial class App : Application
    {
    }
}
