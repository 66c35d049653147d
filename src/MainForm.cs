/*
 * Builds the main window, whose File and Clip menus work on the loaded DBFile. Open replaces
 * _dbfile and rebuilds the list. Save writes it under a chosen name. Export and replace act on the
 * selected row. Every file job goes through run, so an exception becomes an error box and the
 * window stays open. A row's index is used directly as its clip number, so showFile must list
 * clips in DBFile order, from 0. Export and replace need a selected row, and rows exist only after
 * a file has been opened.
 */
using System;
using System.IO;
using System.Resources;
using System.Windows.Forms;

namespace FenveTo
{
	/// <summary>
	/// Main window: opens a voice file, lists its clips, exports and replaces clips, saves the file.
	/// </summary>
	class MainForm : Form
	{
		private const string DBFilter = "Voice files (*.db)|*.db|All files (*.*)|*.*";
		private const string OggFilter = "Ogg Vorbis (*.ogg)|*.ogg|All files (*.*)|*.*";

		private ResourceManager _rm;
		private DBFile _dbfile;
		private ListView _list = new ListView();
		private StatusStrip _status = new StatusStrip();

		public MainForm()
		{
			// With namespace FenveTo this reads "FenveTo.Properties.Resources" from this assembly;
			// showFile takes its FileStatus format string from there.
			_rm = new ResourceManager(GetType().Namespace + ".Properties.Resources", GetType().Assembly);
			Text = "FenveTo";
			Width = 1000;
			Height = 600;

			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem file = new ToolStripMenuItem("&File");
			file.DropDownItems.Add(menuItem("&Open...", open, Keys.Control | Keys.O));
			file.DropDownItems.Add(menuItem("&Save as...", save, Keys.Control | Keys.S));
			ToolStripMenuItem clip = new ToolStripMenuItem("&Clip");
			clip.DropDownItems.Add(menuItem("&Export...", export, Keys.Control | Keys.E));
			clip.DropDownItems.Add(menuItem("&Replace...", replace, Keys.Control | Keys.R));
			menu.Items.Add(file);
			menu.Items.Add(clip);

			_list.Dock = DockStyle.Fill;
			_list.View = View.Details;
			_list.FullRowSelect = true;
			_list.MultiSelect = false;
			_list.HideSelection = false;
			// Nine columns; the string array built per clip in showFile must keep this count and
			// order.
			foreach (string column in new string[] { "No.", "Size", "Bitrate", "Channels", "Sampling rate", "Streams", "Serial", "Vendor", "Comments" }) {
				_list.Columns.Add(column, 100);
			}
			// This empty label becomes Items[0], which showFile overwrites with the file status.
			_status.Items.Add("");

			Controls.Add(_list);
			Controls.Add(_status);
			// Docking works from the last added control back, so the menu takes the top edge
			// first, the status strip the bottom, and the list fills what is left.
			Controls.Add(menu);
			MainMenuStrip = menu;
		}

		/// <summary>
		/// A menu item with its shortcut, set as a property: Mono's constructor drops it
		/// </summary>
		private ToolStripMenuItem menuItem(string text, EventHandler onClick, Keys shortcutKeys)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text, null, onClick);
			item.ShortcutKeys = shortcutKeys;
			return item;
		}

		/// <summary>
		/// Shows the open file and lists its clips
		/// </summary>
		private void showFile()
		{
			Text = "FenveTo - " + _dbfile.getFilename();
			// FileStatus is formatted with three arguments: the full path, the clip count and the
			// total length as given by FormatSize.
			_status.Items[0].Text = String.Format(_rm.GetString("FileStatus"), _dbfile.getFullPath(), _dbfile.CountStreams(), SizeManager.FormatSize(_dbfile.Length()));
			_list.BeginUpdate();
			_list.Items.Clear();
			for (int i = 0; i < _dbfile.CountStreams(); i++) {
				OggStream os = _dbfile.GetOggStream(i);
				_list.Items.Add(new ListViewItem(new string[] { i.ToString(), SizeManager.FormatSize(os.Length), os.Bitrate.ToString(), os.Channels.ToString(), os.SamplingRate.ToString(), os.Streams.ToString(), os.Serial.ToString(), os.Vendor, os.Comments }));
			}
			_list.EndUpdate();
		}

		/// <summary>
		/// Asks for a file name; null if the user cancels
		/// </summary>
		private string askFile(FileDialog dialog, string filter)
		{
			dialog.Filter = filter;
			return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
		}

		/// <summary>
		/// Runs a job and shows the message of any error it throws
		/// </summary>
		private void run(MethodInvoker job)
		{
			try {
				job();
			} catch (Exception e) {
				MessageBox.Show(this, e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void open(object sender, EventArgs e)
		{
			string filename = askFile(new OpenFileDialog(), DBFilter);
			if (filename != null) {
				// If the DBFile constructor throws, the assignment never happens and the file
				// opened before stays loaded and listed.
				run(() => { _dbfile = new DBFile(filename); showFile(); });
			}
		}

		private void save(object sender, EventArgs e)
		{
			// Until a file has been opened there is nothing to save, and the menu item does
			// nothing.
			if (_dbfile != null) {
				string filename = askFile(new SaveFileDialog(), DBFilter);
				if (filename != null) {
					run(() => _dbfile.saveToDBFile(filename));
				}
			}
		}

		private void export(object sender, EventArgs e)
		{
			if (_list.SelectedIndices.Count > 0) {
				OggStream os = _dbfile.GetOggStream(_list.SelectedIndices[0]);
				string filename = askFile(new SaveFileDialog(), OggFilter);
				if (filename != null) {
					run(() => os.SaveToFile(filename, this));
				}
			}
		}

		private void replace(object sender, EventArgs e)
		{
			if (_list.SelectedIndices.Count > 0) {
				// The index is captured before the dialog. showFile rebuilds every row and drops
				// the selection, so it is restored by this number afterwards.
				int no = _list.SelectedIndices[0];
				string filename = askFile(new OpenFileDialog(), OggFilter);
				if (filename != null) {
					run(() => {
						// If the new bytes are rejected, the setter throws before showFile runs,
						// so the list and the clip stay as they were.
						_dbfile.GetOggStream(no).Bytestream = File.ReadAllBytes(filename);
						showFile();
						_list.Items[no].Selected = true;
						_list.EnsureVisible(no);
					});
				}
			}
		}
	}
}
