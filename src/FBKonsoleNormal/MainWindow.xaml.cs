/*
 * Main window of a WPF SQL console for database files (*.fdb), reached through the Dbs object from
 * Dbs.getInstance. The user creates or opens a file, browses its tables in listBox1 and their
 * fields in listBox2, types SQL into tInputSQL and runs it with the Start command; query results
 * go to datagrid and can be exported to the clipboard or to Excel. Window_Loaded must run first,
 * because it fetches dbs and binds every command. The start flag and the dtResult1 table are
 * shared between handlers: start gates field lookups while the table list is rebuilt, and
 * dtResult1 feeds both exports.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FBKonsoleNormal.Dialoge;
using Microsoft.Win32;

using Excel = Microsoft.Office.Interop.Excel;
using System.ComponentModel;
using FBKonsoleNormal.DataBase;

namespace FBKonsoleNormal {
    ///<summary>
    /// Interaktionslogik für MainWindow.xaml
    ///</summary>
    public partial class MainWindow : Window {
        /// <summary>
        /// True while setTables refills listBox1, so selection events raised during the rebuild do
        /// not query fields; starting as true also blocks field lookups until a table list has been
        /// loaded.
        /// </summary>
        private bool start = true;
        /// <summary>
        /// Assigned in Window_Loaded; null before that, so no handler that uses it may run earlier.
        /// </summary>
        private Dbs dbs = null;
        /// <summary>
        /// Last non-null result of a non-modifying statement; both export buttons read it and do
        /// nothing while it is null.
        /// </summary>
        private DataTable dtResult1 = null;
        /// <summary>
        /// Toolbar icons collected so setFontsize can resize them together.
        /// </summary>
        private List <System.Windows.Controls.Image> images = new List<System.Windows.Controls.Image> ();
        private List<string> dtDataBase = null;

        public MainWindow () {
            InitializeComponent ();
        }

        /// <summary>
        /// Makes the result grid read-only but sortable, then wires commands, collects icons,
        /// applies font size and restores the saved window placement.
        /// </summary>
        private void Window_Loaded (object sender, RoutedEventArgs e) {
            datagrid.IsReadOnly = true;
            datagrid.CanUserAddRows = false;
            datagrid.CanUserDeleteRows = false;
            datagrid.CanUserResizeColumns = true;
            datagrid.CanUserSortColumns = true;

            dbs = Dbs.getInstance ();
            this.CommandBindings.Add (new CommandBinding (MyCommands.NewDBFile, NewDBFileExecuted));
            this.CommandBindings.Add (new CommandBinding (MyCommands.OpenDBFile, OpenDBFileExecuted));
            this.CommandBindings.Add (new CommandBinding (MyCommands.Opentextfile, OpentextfileExecuted));
            this.CommandBindings.Add (new CommandBinding (MyCommands.Savetextfile, SavetextfileExecuted));
            this.CommandBindings.Add (new CommandBinding (MyCommands.Undo, UndoExecuted));
            this.CommandBindings.Add (new CommandBinding (MyCommands.Redo, RedoExecuted));
            this.CommandBindings.Add (new CommandBinding (MyCommands.Copy, CopyExecuted));
            this.CommandBindings.Add (new CommandBinding (MyCommands.Paste, PasteExecuted));
            this.CommandBindings.Add (new CommandBinding (MyCommands.Cut, CutExecuted));
            this.CommandBindings.Add (new CommandBinding (MyCommands.Selectall, SelectallExecuted));
            // Only Start has a CanExecute check; the other commands stay enabled even with no
            // database open.
            this.CommandBindings.Add (new CommandBinding (MyCommands.Start, StartExecuted, CheckCanExecuted));

            images.Add (imgOpenDB);
            images.Add (imgNewDB);
            images.Add (imgOpenSQLText);
            images.Add (imgSaveSQLText);
            images.Add (imgCut);
            images.Add (imgCopy);
            images.Add (imgPaste);
            images.Add (imgUndo);
            images.Add (imgRedo);

            // The icons must already be in the list here so this first call sizes them.
            setFontsize ();

            Basis.setWindowPositionFromRegistry (this, MyRegistry.C_REG_ADR, "mainWindow");
            // Applied a second time after the position and size under the key "mainWindow" have
            // been restored from the registry.
            setFontsize ();
        }

        private void CheckCanExecuted (object sender, CanExecuteRoutedEventArgs e) {
            // Start can run only once Dbs holds a non-empty file name, so no SQL is sent before a
            // database is chosen.
            e.CanExecute = Dbs.getInstance ().getFilename ().Length > 0;
        }

        /// <summary>
        /// Applies MyRegistry.Fontsize to the window and every menu level, then makes each icon a
        /// square 2 units smaller than the label height, e.g. label 22 gives 20x20 icons.
        /// </summary>
        private void setFontsize () {
            this.FontSize = MyRegistry.Fontsize;
            foreach (MenuItem item in mainMenu.Items) {
                SetFontsize (item);
            }

            double h = labelAnzahl.ActualHeight;
            foreach (var img in images) {
                img.Width= h-2;
                img.Height=h-2;
            }
        }

        /// <summary>
        /// Recurses into submenus; entries that are not MenuItem, such as separators, are skipped.
        /// </summary>
        private void SetFontsize (MenuItem menu) {
            menu.FontSize = MyRegistry.Fontsize;
            foreach (var item in menu.Items) {
                if (item is System.Windows.Controls.MenuItem)
                    SetFontsize ((System.Windows.Controls.MenuItem) item);

            }

        }

        /// <summary>
        /// neue Datenbank anlegen
        /// </summary>
        ///
        private void NewDBFileExecuted (object sender, ExecutedRoutedEventArgs e) {
            // If the dialog is cancelled, nothing is created and the current database stays open.
            string filename = "";

            SaveFileDialog dlg = new SaveFileDialog ();
            dlg.Filter = "Datenbankdateien (*.fdb)|*.fdb|Alle Dateien (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.DefaultExt = ".fdb";
            dlg.InitialDirectory = Environment.CurrentDirectory;
            dlg.RestoreDirectory = true;
            bool? result = dlg.ShowDialog ();
            if (result == true) {
                filename = dlg.FileName;
                // The new file is created first and then opened through the same path as an
                // existing file.
                dbs.createDatabase  (filename);
                openDataBase (filename);
            }

        }

        /// <summary>
        /// existierende Datenbank öffnen
        /// </summary>
        private void OpenDBFileExecuted (object sender, ExecutedRoutedEventArgs e) {
            OpenFileDialog dlg = new OpenFileDialog ();
            dlg.Filter = "Datenbankdateien (*.fdb)|*.fdb|Alle Dateien|*.*";
            dlg.DefaultExt = ".fdb";
            dlg.FilterIndex = 1;
            dlg.InitialDirectory = Environment.CurrentDirectory;
            bool? result = dlg.ShowDialog ();
            if (result == true) {
                openDataBase (dlg.FileName);
            }
        }

        /// <summary>
        /// Closes the current connection before switching files, so the next Dbs call works on the
        /// new file; the window title shows the full path.
        /// </summary>
        private void openDataBase (string filename) {
            dbs.Close ();
            dbs.setFilename (filename);
            this.Title = filename;

            listBox1.Items.Clear ();
            listBox2.Items.Clear ();
            setTables ("");
            bnStart.IsEnabled = true;
        }

        /// <summary>
        /// Lists only rows whose type column (index 3) is exactly "TABLE", using the name in column
        /// 2. The filter is matched as a prefix of the lowercased name, so callers must pass it
        /// lowercased: filter "ku" keeps "KUNDEN". An empty filter keeps every table.
        /// </summary>
        private void setTables (string filter) {
            start = true;
            Dbs dbs = Dbs.getInstance ();
            DataTable dt = dbs.getTables ();
            listBox1.Items.Clear ();
            for (int i = 0; i < dt.Rows.Count; i++) {
                string type = (string) dt.Rows[i][3];
                if (type.Equals ("TABLE")) {
                    if (filter.Length > 0) {
                        if (dt.Rows[i][2].ToString ().ToLower ().StartsWith (filter))
                            listBox1.Items.Add (dt.Rows[i][2].ToString ());

                    } else
                        listBox1.Items.Add (dt.Rows[i][2].ToString ());
                }
            }
            listBox2.Items.Clear ();
            // Cleared before selecting the first table so the direct call below can fill the field
            // list.
            start = false;
            if (listBox1.Items.Count > 0) {
                listBox1.SelectedIndex = 0;
                // The handler ignores its arguments, so nulls are passed to show the fields of the
                // first table.
                listBox1_SelectionChanged (null, null);
            }

        }

        ///<summary>
        /// Schriftgrösse mittels <Strg>+Mausrad
        ///</summary>
        private void Window_PreviewMouseWheel (object sender, MouseWheelEventArgs e) {
            // Ctrl plus wheel changes the font size by one step, clamped to 8..80; marking the
            // event handled stops the wheel from also scrolling.
            if (Keyboard.Modifiers.HasFlag (ModifierKeys.Control)) {
                e.Handled = true;
                if (e.Delta > 0) {
                    MyRegistry.Fontsize++;
                    if (MyRegistry.Fontsize > 80) MyRegistry.Fontsize = 80;
                } else {
                    MyRegistry.Fontsize--;
                    if (MyRegistry.Fontsize < 8) MyRegistry.Fontsize = 8;
                }
                setFontsize ();
            }
        }

        /// <summary>
        /// ein Textfile als SQL-Text öffnen
        /// </summary>
        private void OpentextfileExecuted (object sender, ExecutedRoutedEventArgs e) {
            OpenSQLText ();
        }

        /// <summary>
        /// SQL-Text abspeichern
        /// </summary>
        private void SavetextfileExecuted (object sender, ExecutedRoutedEventArgs e) {
            SaveSQLText ();
        }

        /// <summary>
        /// SQL-Text laden
        /// </summary>
        private void OpenSQLText () {
            OpenFileDialog dlg = new OpenFileDialog ();
            dlg.Filter = "Textdateien (*.txt)|*.txt|Alle Dateien (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.DefaultExt = ".txt";
            dlg.InitialDirectory = Environment.CurrentDirectory;
            dlg.Multiselect = false;
            dlg.RestoreDirectory = true;
            bool? result = dlg.ShowDialog ();
            if (result == true) {
                // Replaces the whole editor content with the file text.
                tInputSQL.Text = System.IO.File.ReadAllText (dlg.FileName);
            }

        }

        /// <summary>
        /// SQL-TEXT speichern als Text
        ///  </summary>
        ///
        private void SaveSQLText () {
            SaveFileDialog dlg = new SaveFileDialog ();
            dlg.Filter = "Textdateien (*.txt)|*.txt|Alle Dateien (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.DefaultExt = ".txt";
            dlg.InitialDirectory = Environment.CurrentDirectory;
            dlg.RestoreDirectory = true;
            bool? result = dlg.ShowDialog ();
            if (result == true) {
                // Overwrites an existing file with the editor text without asking again.
                System.IO.File.WriteAllText (dlg.FileName, tInputSQL.Text);
            }

        }

        //=================
        /// <summary>
        /// Dateneingabe ausschneiden
        /// </summary>
        //=================
        private void CutExecuted (object sender, ExecutedRoutedEventArgs e) {
            // The edit commands here and below all act on the SQL editor only.
            tInputSQL.Cut ();
        }

        /// <summary>
        /// Dateneingabe kopieren
        /// </summary>
        ///
        private void CopyExecuted (object sender, ExecutedRoutedEventArgs e) {
            tInputSQL.Copy ();
        }

        /// <summary>
        /// Dateneingabe alles markieren
        /// </summary>
        ///
        private void SelectallExecuted (object sender, ExecutedRoutedEventArgs e) {
            tInputSQL.SelectAll ();
        }

        /// <summary>
        /// Dateneingabe einfügen
        /// </summary>
        ///
        private void PasteExecuted (object sender, ExecutedRoutedEventArgs e) {
            tInputSQL.Paste ();

        }

        /// <summary>
        /// letzte Editierung zurücknehmen
        /// </summary>
        ///
        private void UndoExecuted (object sender, ExecutedRoutedEventArgs e) {
            tInputSQL.Undo ();
        }

        /// <summary>
        /// letzte Editierung wiederholen
        /// </summary>
        ///
        private void RedoExecuted (object sender, ExecutedRoutedEventArgs e) {
            tInputSQL.Redo ();
        }

        //=========================
        // SQL-Statements ausführen
        //=========================
        private void StartExecuted (object sender, ExecutedRoutedEventArgs e) {
            // Text is split at every semicolon, with no regard for quotes; empty pieces, such as
            // after a trailing ';', are skipped.
            string allText = tInputSQL.Text.Trim ();
            if (allText.Equals ("")) return;
            string[] sqlStatements = allText.Split (new char[] { ';' });
            DateTime dtStart = DateTime.Now;
            bool tableSchema = false;
            foreach (var sqlStatement in sqlStatements) {
                if (sqlStatement.Trim ().Length > 0) {
                    // A statement containing any of these words as a whole word goes to changeDBS,
                    // everything else to selectDBS. So "SELECT * FROM t WHERE s = 'update'" is
                    // sent to changeDBS, while "delete_flag" does not match, because '_' is a word
                    // character.
                    if (Regex.IsMatch (sqlStatement, @"\b(create|recreate|alter|drop|insert|update|delete)\b", RegexOptions.IgnoreCase)) {
                        dbs.changeDBS (sqlStatement);
                        tableSchema = true;
                    } else {
                        // Each query replaces the grid, so after several SELECTs only the last
                        // non-null result stays visible and exportable.
                        dtResult1 = dbs.selectDBS (sqlStatement);
                        if (dtResult1 != null) {
                            tCount.Text = dtResult1.Rows.Count.ToString () + " ";
                            datagrid.ItemsSource = dtResult1.DefaultView;

                        }
                    }
                }
            }

            DateTime dtEnd = DateTime.Now;
            TimeSpan ts = dtEnd - dtStart;
            // Elapsed time covers all statements together, shown in TimeSpan's default
            // hh:mm:ss.fffffff form.
            tTime.Text = ts.ToString ();

            // After any modifying statement, the filter is cleared and the table list reloaded so
            // created or dropped tables appear. Clearing a non-empty filter also fires
            // TextChanged, which reloads the list once more.
            if (tableSchema) {
                listBox2.Items.Clear ();
                tFilterListeTabelle.Text = "";
                setTables ("");
            }
        }

        private void tFilterListeTabelle_TextChanged (object sender, TextChangedEventArgs e) {
            // Lowercasing here makes the prefix match in setTables case-insensitive.
            setTables (tFilterListeTabelle.Text.Trim ().ToLower ());
        }

        private void listBox1_SelectionChanged (object sender, SelectionChangedEventArgs e) {
            showFields ();

        }

        /// <summary>
        /// A preview event runs before the selection changes, so this shows the fields of the
        /// previously selected table; SelectionChanged then shows the new one.
        /// </summary>
        private void listBox1_PreviewMouseLeftButtonDown (object sender, MouseButtonEventArgs e) {
            showFields ();
        }

        /// <summary>
        /// Each field is listed as "NAME (TYPE)" from columns 3 and 4 of getDataTyps;
        /// listBox2_MouseDoubleClick relies on that format to cut the type off.
        /// </summary>
        private void showFields () {
            int index = listBox1.SelectedIndex;
            if (start || index < 0) return;

            string tablename = (string) listBox1.SelectedItem;
            DataTable dt = dbs.getDataTyps (tablename);

            listBox2.Items.Clear ();
            for (int i = 0; i < dt.Rows.Count; i++) {
                string field = (string) dt.Rows[i][3];
                string typ = (string) dt.Rows[i][4];
                listBox2.Items.Add (field + " (" + typ + ")");
            }

        }

        /// <summary>
        /// Shift+double-click replaces the editor text with a SELECT * of the table. A plain
        /// double-click inserts " table" at the caret by way of the clipboard, overwriting what the
        /// clipboard held.
        /// </summary>
        private void listBox1_MouseDoubleClick (object sender, MouseButtonEventArgs e) {
            showFields ();
            int index = listBox1.SelectedIndex;
            if (start || index < 0) return;

            string table = (string) listBox1.SelectedItem;
            if (Keyboard.Modifiers.HasFlag (ModifierKeys.Shift)) {
                tInputSQL.Text = "SELECT * FROM " + table.Trim ();
            } else {
                Clipboard.SetText (" " + table.Trim ());
                tInputSQL.Paste ();
                tInputSQL.Focus ();
            }
        }

        private void listBox2_MouseDoubleClick (object sender, MouseButtonEventArgs e) {
            int index = listBox2.SelectedIndex;
            if (start || index < 0) return;

            string fieldWithType = (string) listBox2.SelectedItem;
            // Position of the parenthesis that starts the type suffix added by showFields.
            int pos = fieldWithType.IndexOf ('(');
            if (index == -1) {
                Clipboard.SetText (" " + fieldWithType.Trim ());
            } else {
                // Drops the space and the type: for "ID (INTEGER)" pos is 3, and Substring(0, 2)
                // gives "ID".
                if (index >= 0) Clipboard.SetText (" " + fieldWithType.Substring (0, pos - 1).Trim ());
                else Clipboard.SetText (" " + fieldWithType.Trim ());
            }
            // Like the table double-click, the clipboard is used to insert text at the caret,
            // replacing its earlier content.
            tInputSQL.Paste ();
            tInputSQL.Focus ();
        }
        /// <summary>
        /// Writes the result as tab-separated text: a header of column names, then one line per
        /// row, with no tab after the last column. This pastes into spreadsheet cells; a DBNull
        /// value becomes an empty string.
        /// </summary>
        private void bnExportClipboard_Click (object sender, RoutedEventArgs e) {
            if (dtResult1 == null) return;
            StringBuilder sb = new StringBuilder ();
            DataRowCollection dataRowCollection = dtResult1.Rows;
            DataColumnCollection dataColumnCollection = dtResult1.Columns;

            for (int j = 0; j < dataColumnCollection.Count; j++) {
                if (j < dataColumnCollection.Count - 1) {
                    sb.Append (dataColumnCollection[j].ColumnName);
                    sb.Append ("\t");
                } else
                    sb.Append (dataColumnCollection[j].ColumnName);
            }
            sb.AppendLine ();
            foreach (DataRow item in dtResult1.Rows) {
                object[] fields = item.ItemArray;
                for (int j = 0; j < fields.Length; j++) {
                    object field = fields[j];
                    if (j < fields.Length - 1) {
                        sb.Append (field.ToString ());
                        sb.Append ("\t");
                    } else
                        sb.Append (field.ToString ());
                }
                sb.AppendLine ();
            }
            Clipboard.SetText (sb.ToString ());
            MessageBox.Show ("Die Ergebnisse sind in der Zwischenablage gespeichert", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Asterisk);

        }

        /// <summary>
        /// Starts Excel through COM, writes bold 12-point column captions into row 1, then writes
        /// data from A2 down in blocks of 10 rows taken from a reusable 10-by-column-count array.
        /// </summary>
        private void bnExportComExcel_Click (object sender, RoutedEventArgs e) {
            if (dtResult1 == null) return;
            Excel.Application ExcelApp = new Excel.Application ();
            Excel.Workbook wb = ExcelApp.Workbooks.Add (System.Reflection.Missing.Value);

            DataColumnCollection dataColumnCollection = dtResult1.Columns;
            int colcount = dataColumnCollection.Count;
            for (int i = 0; i < colcount; i++) {
                // Cells on the application refers to the active sheet of the new workbook, the
                // same sheet as wsh below.
                ExcelApp.Cells[1, i + 1] = dataColumnCollection[i].Caption;
                ExcelApp.Cells[1, i + 1].Select ();
                ExcelApp.ActiveCell.Font.Size = 12;
                ExcelApp.ActiveCell.Font.Bold = true;
            }
            string title = this.Title;
            Excel.Worksheet wsh = (Excel.Worksheet) wb.ActiveSheet;
            int batchSize = 10;
            var fields = new object[batchSize, colcount];
            int line = 1;

            int j = 0, temp = 0, start = 0, zeilen = 0;
            foreach (DataRow item in dtResult1.Rows) {
                line++;
                this.Title = temp.ToString () + "  /  " + dtResult1.Rows.Count.ToString ();
                object[] items = item.ItemArray;
                for (int ii = 0; ii < items.Length; ii++) {
                    fields[j, ii] = items[ii];
                }
                j++;
                zeilen++;
                if (j == batchSize) {
                    // A full block fills the 10-row range exactly; start then moves 10 rows down,
                    // e.g. offsets 0, 10 and 20 for 35 rows.
                    wsh.Range["A2"].Offset[start, 0].Resize[batchSize, colcount].Value = fields;
                    j = 0;
                    zeilen = 0;
                    start += batchSize;
                }
            }

            if (j > 0) {
                // Remaining rows: with 23 rows, j and zeilen are 3 and the range at offset 20 is
                // resized to 3 rows, so rows left in the array from the earlier block are not
                // written.
                wsh.Range["A2"].Offset[start, 0].Resize[zeilen, colcount].Value = fields;
            }

            // Excel is shown only after all data is written and is left open for the user.
            ExcelApp.Visible = true;

            // Restores the title, which showed progress during the export.
            this.Title = title;
        }

        /// <summary>
        /// Hilfe-Samples-Dialog
        /// </summary>

        private void bnSamples_Click (object sender, RoutedEventArgs e) {
            // The samples window is modeless, so the console stays usable while it is open.
            WSamples wSamples = new WSamples (this);
            wSamples.Show ();
        }

        /// <summary>
        ///Hilfe-Programminfo-Dialog
        /// </summary>
        private void bnProgInfo_Click (object sender, RoutedEventArgs e) {
            WProgInfo wProgInfo = new WProgInfo (this);
            // The program info dialog is modal and blocks the main window until closed.
            wProgInfo.ShowDialog ();
        }

        private void mnClose_Click (object sender, RoutedEventArgs e) {
            this.Close ();
        }

        private void Window_Closing (object sender, CancelEventArgs e) {
            // Saves position and size under "mainWindow", the key Window_Loaded reads at the next
            // start.
            Basis.writeWindowPosition2Registry (this, MyRegistry.C_REG_ADR, "mainWindow");
        }
    }
}
