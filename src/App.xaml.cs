using System.Windows;

namespace MiriLor
{
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
    }
}
