/*
 * The client's main window: a search box and a selector of the dictionary kinds above a browser
 * pane. A lookup asks the server's dictlib for the word's page; in the phraseology kind it also
 * opens the phrase window. Ctrl held with C pressed twice looks up the clipboard's word.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Windows.Forms;
using gldescript;
using mfdb;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace dict
{
	/// <summary>
	/// The user's settings, kept between runs.
	/// </summary>
	[Serializable]
	public class dictsettings
	{
		/// <summary>
		/// These defaults apply only when no settings file exists at start-up; otherwise the
		/// constructor restores all three fields from the file.
		/// </summary>
		public string fontFamily = "Arial";
		public float listSize = 10;
		public int opacity = 100;
	}

	public class mainform : System.Windows.Forms.Form
	{
		public static lib5.dictlib dict5;
		public static WebBrowser web;
		public static string wstyle = "dict.css";
		public static dictsettings perobj;
		public static mainform mf;
		/// <summary>
		/// The settings file sits beside the executing assembly, so it is read and written in the
		/// program's own folder.
		/// </summary>
		public static string settingsFile = Path.Combine(Path.GetDirectoryName(typeof(mainform).Assembly.Location), "dict.dat");

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStrip toolStrip1;
		internal System.Windows.Forms.ToolStripComboBox kinds;
		internal System.Windows.Forms.ToolStripComboBox search;
		private System.Windows.Forms.ToolStripButton sok;
		internal System.Windows.Forms.ToolStripButton phrasVisible;
		private System.Windows.Forms.Timer keyTimer;
		internal ViewPhras phras;
		private KeyIntercept keys;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.kinds = new System.Windows.Forms.ToolStripComboBox();
			this.search = new System.Windows.Forms.ToolStripComboBox();
			this.sok = new System.Windows.Forms.ToolStripButton();
			this.phrasVisible = new System.Windows.Forms.ToolStripButton();
			this.keyTimer = new System.Windows.Forms.Timer(this.components);
			web = new System.Windows.Forms.WebBrowser();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.kinds,
			this.search,
			this.sok,
			this.phrasVisible});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(640, 25);
			this.toolStrip1.TabIndex = 0;
			// 
			// kinds: in the order of gldesc.dic
			// 
			this.kinds.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.kinds.Items.AddRange(new object[] { "Словозміна", "Транскрипція", "Фразеологія", "Синоніми", "Антоніми" });
			this.kinds.Name = "kinds";
			this.kinds.SelectedIndex = 0;
			// 
			// search
			// 
			this.search.AutoSize = false;
			this.search.Name = "search";
			this.search.Size = new System.Drawing.Size(200, 25);
			this.search.KeyDown += new System.Windows.Forms.KeyEventHandler(this.search_KeyDown);
			// 
			// sok
			// 
			this.sok.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.sok.Image = global::dict.Properties.Resources.search;
			this.sok.Name = "sok";
			this.sok.Size = new System.Drawing.Size(23, 22);
			this.sok.Click += new System.EventHandler(this.sok_Click);
			// 
			// phrasVisible
			// 
			this.phrasVisible.Name = "phrasVisible";
			this.phrasVisible.Text = "Фразеологізми";
			this.phrasVisible.Visible = false;
			this.phrasVisible.Click += new System.EventHandler(this.phrasVisible_Click);
			// 
			// keyTimer
			// 
			this.keyTimer.Interval = 50;
			this.keyTimer.Tick += new System.EventHandler(this.keyTimer_Tick);
			// 
			// web
			// 
			web.Dock = System.Windows.Forms.DockStyle.Fill;
			web.Name = "web";
			web.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.web_Navigating);
			// 
			// mainform
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.Controls.Add(web);
			this.Controls.Add(this.toolStrip1);
			this.Name = "mainform";
			this.Text = "Словник";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.mainform_FormClosed);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		public mainform()
		{
			mf = this;
			perobj = File.Exists(settingsFile) ? persistobj.store<dictsettings>.BinRestoreObj(settingsFile) : new dictsettings();
			GVar.VerticalScrollBarWidth = SystemInformation.VerticalScrollBarWidth;
			InitializeComponent();
			// The timer is set to a 50 ms interval in InitializeComponent, and each tick calls
			// TryIntercept; when the key sequence is caught, keys_Intercepted runs the clipboard
			// lookup.
			keys = new KeyIntercept();
			keys.Intercepted += new EventHandler(this.keys_Intercepted);
			keyTimer.Start();
		}

		[STAThread]
		static void Main()
		{
			// Remoting is configured from the application's config file before dictlib is created,
			// so the new dictlib follows whatever remoting setup that file gives.
			RemotingConfiguration.Configure(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, false);
			dict5 = new lib5.dictlib();
			Application.Run(new mainform());
		}

		/// <summary>
		/// Shows the page of the typed word in the chosen kind; a word with no page leaves the pane
		/// as it is.
		/// </summary>
		internal void lookup()
		{
			// The combo index is cast straight to gldesc.dic, so reordering or inserting kinds
			// items would change which dictionary is queried.
			gldesc.dic kind = (gldesc.dic)kinds.SelectedIndex;
			bool found;
			int pos = dict5.SearchWord(search.Text, out found, kind, GVar.singledict);
			if (!found) return;
			int uid = dict5.ReestrGetID(pos, kind, GVar.singledict);
			byte[] page;
			// Inflection and transcription pages are built from the typed text as well as the uid.
			// Every other kind is prepared from the uid alone.
			if (kind == gldesc.dic.INFL_DIC || kind == gldesc.dic.TRANSCR_DIC)
				page = dict5.GenerateWPar(search.Text, uid, wstyle, kind);
			else
				page = dict5.DictPrepare(uid, "", wstyle, kind, GVar.singledict);
			if (page == null) return;
			web.DocumentStream = new MemoryStream(page);
			if (kind != gldesc.dic.PHRAS_DIC) return;
			ArrayList list;
			dict5.phrasPrepare(uid, out list);
			// Any earlier phrase window is disposed first, so this method leaves at most one
			// ViewPhras open.
			if (phras != null) phras.Dispose();
			phras = new ViewPhras();
			phras.phraseology = list;
			phras.Show(this);
			// The button is hidden while the new window is showing; phrasVisible_Click hides it
			// again after making the window visible.
			phrasVisible.Visible = false;
		}

		private void search_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return) lookup();
		}

		private void sok_Click(object sender, EventArgs e)
		{
			lookup();
		}

		private void phrasVisible_Click(object sender, EventArgs e)
		{
			phras.Visible = true;
			phrasVisible.Visible = false;
		}

		/// <summary>
		/// The phraseology page links each phraseologism as app:&lt;aid&gt;; following one selects it in
		/// the phrase window, whose selection handler shows its article.
		/// </summary>
		internal void web_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			// Only app: links are cancelled and handled here. Every other navigation, including
			// loading DocumentStream, goes ahead unchanged.
			if (e.Url.Scheme != "app") return;
			e.Cancel = true;
			int aid = int.Parse(e.Url.AbsolutePath);
			// The loop does not stop at the first hit. Because the selection is cleared at each
			// match, the last row with that aid is the one left selected.
			for (int i = 0; i < phras.phraseology.Count; i++)
				if (((fdict.phrasdict.phraseology)phras.phraseology[i]).aid == aid)
				{
					phras.list.SelectedIndices.Clear();
					phras.list.Items[i].Selected = true;
					phras.list.EnsureVisible(i);
				}
		}

		private void keyTimer_Tick(object sender, EventArgs e)
		{
			keys.TryIntercept();
		}

		private void keys_Intercepted(object sender, EventArgs e)
		{
			// Without text on the clipboard, the search box and the pane are left as they are.
			if (!Clipboard.ContainsText()) return;
			search.Text = Clipboard.GetText().Trim();
			lookup();
			Activate();
		}

		private void mainform_FormClosed(object sender, FormClosedEventArgs e)
		{
			// The timer is stopped before saving, so no further intercept runs while the form
			// closes.
			keyTimer.Stop();
			persistobj.store<dictsettings>.BinSaveObj(perobj, settingsFile);
		}
	}
}
