/*
 * Lets an outside editor control and browse button float over a list view's second column. When
 * the view paints and has at least two columns, column 1 is stretched to fill the remaining width
 * and the editor is sized to fit it. On a vertical scroll or mouse wheel, the editor and button
 * are hidden and the editor's text is written back to the selected row and its Parameter. Ctrl,
 * BrowseButton and Param must be set for these steps to act. A small wrapper shows a folder dialog
 * with a fixed description.
 */
using System;
using System.Windows.Forms;

using System.Resources;
using TALLENEX.AppLauncher;

namespace TALLENEX.Controls.AppSettingsCtrl {
   public class ACListView : ListView {

      const int WS_VSCROLL  = 0x00200000;
      const int WS_HSCROLL  = 0x00100000;
      const int WM_PAINT    = 0x000F;

      const int WM_VSCROLL  = 0x0115;
      const int WM_HSCROLL  = 0x0114;
      const int WM_MOUSEWHEEL  = 0x020A;

      const int SB_LINEUP   = 0;
      const int SB_LINELEFT = 0;
      const int SB_LINEDOWN = 1;
      const int SB_LINERIGHT = 1;
      const int SB_PAGEUP   = 2;
      const int SB_PAGELEFT = 2;
      const int SB_PAGEDOWN = 3;
      const int SB_PAGERIGHT  = 3;
      const int SB_THUMBPOSITION  = 4;
      const int SB_THUMBTRACK = 5;
      const int SB_TOP        = 6;
      const int SB_LEFT       = 6;
      const int SB_BOTTOM     = 7;
      const int SB_RIGHT      = 7;
      const int SB_ENDSCROLL  = 8;

      protected Control _control;
      public Control Ctrl {
         get { return _control; }
         set { _control = value; }
      }
      protected Button _button;
      public Button BrowseButton {
         get { return _button; }
         set { _button = value; }
      }

      protected Parameter _param;
      public Parameter Param {
         get { return _param; }
         set { _param = value; }
      }
      protected Parameter _prevParam;
      public Parameter PrevParam{
         get { return _prevParam; }
         set { _prevParam = value; }
      }
      protected int _prevItemIndex;
      public int PrevItemIndex {
         get { return _prevItemIndex; }
         set { _prevItemIndex = value; }
      }

      protected override void WndProc(ref Message message)
      {
         switch (message.Msg)
         {
            case WM_PAINT:
               {
                  if (Columns.Count > 1)
                  {
                     // Column 1 takes what column 0 leaves: a 300-pixel view with a 100-pixel
                     // column 0 gets a 185-pixel column 1.
                     Columns[1].Width = Width - Columns[0].Width - 15;

                     if (_control != null) {
                        // With column 0 at 100 pixels, the editor starts at 111.
                        _control.Left = Columns[0].Width + 11;
                        if (_param != null) {
                           // For "file" and "dir" types the editor is made 20 pixels narrower than
                           // for other types.
                           if (_param.Type != "file" && _param.Type != "dir") {
                              // With more than 13 items the editor loses 5 more pixels. For a
                              // 185-pixel column and a "file" parameter this gives 159 instead of
                              // 165.
                              if (Items.Count > 13) {
                                 _control.Width = Columns[1].Width - 6;
                              } else {
                                 _control.Width = Columns[1].Width - 1;
                              }
                           } else {
                              if (Items.Count > 13) {
                                 _control.Width = Columns[1].Width - 6 - 20;
                              } else {
                                 _control.Width = Columns[1].Width - 20;
                              }
                           }
                        }
                     }
                  }
               } 
               break;
            case WM_VSCROLL: // = 277; //0x115
            case WM_MOUSEWHEEL: // = 522 // = 0x020A;
                  if (_control != null)
                  {
                    _control.Visible = false;
                  }
                  if (_button != null)
                  {
                     _button.Visible = false;
                  }
                  // The edit is committed before the rows move. The selected item needs a second
                  // subitem and a Parameter in its Tag, or the index or the cast throws.
                  if (SelectedIndices.Count != 0 && _control != null)
                  {
                     #region VALUE
                     Items[SelectedIndices[0]].SubItems[1].Text = _control.Text;
                     ListViewItem item = Items[SelectedIndices[0]];
                     Parameter param = (Parameter)item.Tag;
                     param.Value = _control.Text;
                     #endregion VALUE
                  }
                  break;
         }
         // Every message still reaches the base list view, so painting and scrolling go ahead
         // after the handling above.
         base.WndProc(ref message);
      }  // protected override void WndProc(ref Message message)
   } // class ACListView : ListView

	/// <summary>
	/// Wraps the folder browser dialog to give it a fixed description.
	/// </summary>
	public class FolderBrowser : System.Windows.Forms.Design.FolderNameEditor {

		FolderBrowserDialog _browser;
		string _description;
		public string DirName;
      
		public	FolderBrowser() {
			_description = "Select folder";
			_browser = new FolderBrowserDialog();
		}

		public string DirectoryPath {
			get {
				return(_browser.SelectedPath);
			}
		}

		public System.Windows.Forms.DialogResult ShowDialog() {
			// The description is set again just before each display. DirectoryPath then reads the
			// folder chosen in the last dialog.
			_browser.Description = _description;
			
			return(_browser.ShowDialog());
		}

	}
   
  
}
