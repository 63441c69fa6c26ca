/*
 * Dialog window, owned by the caller's window, that shows the name and version of the assembly
 * this code is compiled into.
 */
using System.Reflection;
using System.Windows;

namespace FBKonsoleNormal.Dialoge {
    ///<summary>
    /// Interaktionslogik für WProgInfo.xaml
    ///</summary>
    public partial class WProgInfo : Window {
        public WProgInfo (Window owner) {
            InitializeComponent ();
            this.Owner = owner;
            AssemblyName name = Assembly.GetExecutingAssembly ().GetName ();
            tName.Text = name.Name;
            // Version.ToString gives the four-part form major.minor.build.revision.
            tVersion.Text = "Version " + name.Version.ToString ();
        }
    }
}
