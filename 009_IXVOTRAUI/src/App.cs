using System.Windows;

namespace IXVOTRA.UI
{
    /// <summary>
    /// The front end's application type; view models reach the running application through
    /// App.Current.
    /// </summary>
    public class App : Application
    {
    }
}
