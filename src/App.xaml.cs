using System.Windows;

namespace NetworkUpdater
{
    public partial class App : Application
    {
    }
}
