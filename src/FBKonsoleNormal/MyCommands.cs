/*
 * Defines the routed commands used by the menus and toolbar as shared static instances, so every
 * element that invokes a command and the handler bound to it refer to the same object.
 */
using System.Windows.Input;

namespace FBKonsoleNormal
{
    /// <summary>
    /// Befehle der Menüs und der Werkzeugleiste; die Bindungen stehen in MainWindow.Window_Loaded
    /// </summary>
    public class MyCommands
    {
        /// <summary>
        /// Each constructor takes the text shown to users, the command name used in markup, and the
        /// owner type it is registered under.
        /// </summary>
        public static readonly RoutedUICommand OpenDBFile = new RoutedUICommand("Datenbank öffnen", "OpenDBFile", typeof(MyCommands));
        public static readonly RoutedUICommand NewDBFile = new RoutedUICommand("Neue Datenbank", "NewDBFile", typeof(MyCommands));
        public static readonly RoutedUICommand Opentextfile = new RoutedUICommand("SQL-Text öffnen", "Opentextfile", typeof(MyCommands));
        public static readonly RoutedUICommand Savetextfile = new RoutedUICommand("SQL-Text speichern", "Savetextfile", typeof(MyCommands));
        /// <summary>
        /// These editing commands are separate from WPF's built-in ApplicationCommands, so the
        /// controls using them stay disabled until a CommandBinding for these exact instances
        /// exists.
        /// </summary>
        public static readonly RoutedUICommand Undo = new RoutedUICommand("Rückgängig", "Undo", typeof(MyCommands));
        public static readonly RoutedUICommand Redo = new RoutedUICommand("Wiederholen", "Redo", typeof(MyCommands));
        public static readonly RoutedUICommand Copy = new RoutedUICommand("Kopieren", "Copy", typeof(MyCommands));
        public static readonly RoutedUICommand Cut = new RoutedUICommand("Ausschneiden", "Cut", typeof(MyCommands));
        public static readonly RoutedUICommand Paste = new RoutedUICommand("Einfügen", "Paste", typeof(MyCommands));
        public static readonly RoutedUICommand Selectall = new RoutedUICommand("Alles markieren", "Selectall", typeof(MyCommands));
        public static readonly RoutedUICommand Start = new RoutedUICommand("Start", "Start", typeof(MyCommands));
    }
}
