/*
 * A tool window that shows the phrase list in a virtual ListView and, when a row is selected,
 * loads that phrase's article into the main form's browser. Typing, picking a history entry or
 * clicking the search button binary-searches phraseology and selects the nearest row.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using mfdb;

namespace dict
{
	public class ViewPhras : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStrip toolStrip1;
		internal System.Windows.Forms.ListView list;
		private System.Windows.Forms.ColumnHeader ph;
		private System.Windows.Forms.ToolStripButton sok;
		private System.Windows.Forms.ToolStripComboBox SearchCombo;
		/// <summary>
		/// Elements are cast to fdict.phrasdict.phraseology. The list must be assigned and in phcmp
		/// order before Load, which reads its Count.
		/// </summary>
		public System.Collections.ArrayList phraseology;
		internal short width = 782;       
		internal short height = 641;

		internal short topX;
		internal short topY;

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
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.sok = new System.Windows.Forms.ToolStripButton();
			this.SearchCombo = new System.Windows.Forms.ToolStripComboBox();
			this.list = new System.Windows.Forms.ListView();
			this.ph = new System.Windows.Forms.ColumnHeader();
			
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.sok,
			this.SearchCombo});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(249, 25);
			this.toolStrip1.TabIndex = 1;
			this.toolStrip1.Text = "toolStrip1";
			this.toolStrip1.Resize += new System.EventHandler(this.toolStrip1_Resize);
			// 
			// sok
			// 
			this.sok.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.sok.Image = global::dict.Properties.Resources.search;
			this.sok.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.sok.Name = "sok";
			this.sok.Size = new System.Drawing.Size(23, 22);
			this.sok.Click += new System.EventHandler(this.sok_Click);
			// 
			// SearchCombo
			// 
			this.SearchCombo.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.SearchCombo.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.SearchCombo.AutoSize = false;
			this.SearchCombo.Name = "SearchCombo";
			this.SearchCombo.Size = new System.Drawing.Size(160, 21);
			this.SearchCombo.SelectedIndexChanged += new System.EventHandler(this.SearchCombo_SelectedIndexChanged);
			this.SearchCombo.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SearchCombo_KeyUp);
               
			// 
			// list
			// 
			this.list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.ph});
			this.list.Dock = System.Windows.Forms.DockStyle.Fill;
			this.list.FullRowSelect = true;
			this.list.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.list.HideSelection = false;
			this.list.Location = new System.Drawing.Point(0, 25);
			this.list.MultiSelect = false;
			this.list.Name = "list";
			this.list.ShowItemToolTips = true;
			this.list.Size = new System.Drawing.Size(249, 347);
			this.list.TabIndex = 11;
			this.list.UseCompatibleStateImageBehavior = false;
			this.list.View = System.Windows.Forms.View.Details;
			this.list.Resize += new System.EventHandler(this.list_Resize);
			this.list.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(this.list_RetrieveVirtualItem_1);
			this.list.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.list_ItemSelectionChanged_1);
		
			// 
			// ph
			// 
			this.ph.Text = "";
			this.ph.Width = 220;
			// 
			// ViewPhras
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(249, 372);
			this.Controls.Add(this.list);
			this.Controls.Add(this.toolStrip1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ViewPhras";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Виберіть фразеологізм";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ViewPhras_FormClosing);
			this.Load += new System.EventHandler(this.ViewPhras_Load);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
 		public ViewPhras()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
        /// <summary>
        /// Virtual mode requests each visible row by index. The phrase text also serves as its
        /// tooltip.
        /// </summary>
        private void list_RetrieveVirtualItem_1(object sender,RetrieveVirtualItemEventArgs e)
        {
            fdict.phrasdict.phraseology p;
           
           p=(fdict.phrasdict.phraseology)phraseology[e.ItemIndex];
           e.Item = new ListViewItem(p.phras);
           e.Item.ToolTipText = p.phras;
	    }

        private void ViewPhras_Load(object sender, EventArgs e)
		{
			Font f=new Font(mainform.perobj.fontFamily,mainform.perobj.listSize);
			list.Font=f;
            this.Opacity=mainform.perobj.opacity/100d;
            list.VirtualMode = true;
            list.VirtualListSize = phraseology.Count;
		}
        private void list_ItemSelectionChanged_1(object sender, ListViewItemSelectionChangedEventArgs e)
		{
            if (e.IsSelected == false) return;
            string ss;
			fdict.phrasdict.phraseology p;
            p=(fdict.phrasdict.phraseology)phraseology[e.ItemIndex];

            ss=mainform.dict5.getpharticle(p.aid,p.l,mainform.wstyle,GVar.singledict);

			// The article string is encoded as UTF-16 bytes and handed to the browser as a stream.
			System.Text.UnicodeEncoding enc=new System.Text.UnicodeEncoding();
			byte[] r=enc.GetBytes(ss);
			MemoryStream mstem=new MemoryStream(r);
			mainform.web.DocumentStream=mstem;			
		}
        
		public void ViewPhras_FormClosing(object sender, 
			FormClosingEventArgs e)
		{
			// Only user closes are cancelled and turned into hiding, so the instance survives and
			// mainform.mf.phrasVisible is shown again.
			if(e.CloseReason == CloseReason.UserClosing) 
			{
				e.Cancel = true;
				this.Visible=false;
				mainform.mf.phrasVisible.Visible=true;
			}
		}

		#region поиск         
		private void sok_Click(object sender, System.EventArgs e)
		{            
			try
			{
               // Text that is not already in the combo is inserted at the top as search history.
               int index = this.SearchCombo.FindStringExact(this.SearchCombo.Text);
               if (index < 0) this.SearchCombo.Items.Insert(0, this.SearchCombo.Text);

				int nn;
				nn=phsearch(SearchCombo.Text);
				// Clearing the selection first means selecting always raises ItemSelectionChanged,
				// even for an already selected row, so the article reloads.
				list.SelectedIndices.Clear();
				list.Items[nn].Selected=true;
				list.EnsureVisible(nn);
				SearchCombo.Select(0,SearchCombo.Text.Length);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}
		/// <summary>
		/// A binary search that returns an exact match or the last probed index as the nearest row;
		/// an empty list returns 0. With 5 items, cu=2. If phcmp is negative, r=1 and cu=0. If that
		/// is positive, l=1 and cu=1, and l==r ends the loop, returning 1.
		/// </summary>
		private int phsearch(string word)
		{
			int d,a;
			int l=0;
			int r=0;
			int cu=0;

			d=phraseology.Count; //длинна индекса
			l=0;
			r=d-1;
			while (l<=r)
			{
				cu=((r+l)/2);
				a=mainform.dict5.phcmp(word,
					((fdict.phrasdict.phraseology)phraseology[cu]).phras);
				if ((a==0)||(l==r)) break;

				if (a<0)	r=(cu-1); else	l=(cu+1);
			}
            return cu;
		}
		#endregion
		
		private void list_Resize(object sender, EventArgs e)
		{
            list.Columns[0].Width = list.Width - GVar.VerticalScrollBarWidth - 10;

        }

        private void toolStrip1_Resize(object sender, System.EventArgs e)
        {
            // The combo takes the width left after the button and twice the scrollbar width.
            SearchCombo.Width = this.Width - sok.Width - GVar.VerticalScrollBarWidth * 2;
        }

        private void SearchCombo_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            int nn;
            nn = phsearch(SearchCombo.Text);
            list.SelectedIndices.Clear();
            list.Items[nn].Selected = true;
            list.EnsureVisible(nn);
        }

        private void SearchCombo_KeyUp(object sender, KeyEventArgs e)
        {
            int nn;
            // Every key release scrolls to the nearest match. Only Return also records history and
            // selects the row.
            nn = phsearch(SearchCombo.Text);
            list.EnsureVisible(nn);
            if (e.KeyCode == Keys.Return)
            {
                int index = this.SearchCombo.FindStringExact(this.SearchCombo.Text);
                if (index < 0) this.SearchCombo.Items.Insert(0, this.SearchCombo.Text);
                list.SelectedIndices.Clear();
                list.Items[nn].Selected = true;
                SearchCombo.Select(0, SearchCombo.Text.Length);
            }

        }
    }
}
