/*
 * Declares the WPF application class, which adds nothing to Application itself.
 */
using System.Windows;

namespace Bribebex.PTrade
{
    public class App : Application
    {
    }
}
