/*
 * Dialog window with no logic beyond loading its markup and taking the given window as owner.
 */
using System.Windows;

namespace FBKonsoleNormal.Dialoge {
    ///<summary>
    /// Interaktionslogik für WSamples.xaml
    ///</summary>
    public partial class WSamples : Window {
        public WSamples (Window owner) {
            InitializeComponent ();
            this.Owner = owner;
        }
    }
}
