/*
 * A base dialog builds a heading strip, a details-mode list view below it and a layout combo box
 * with a caption, all inside MainPanel. Derived tab pages override TabPageActivate and
 * TabPageDeActivate and call the protected helpers to swap the list's selection handler and the
 * command bar click handlers, each new handler replacing the one set before it. OnResize refits
 * the list to the panel, and Dispose releases the four child controls. Exceptions in each step are
 * passed to ExceptionHelp.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
	#region Using Directives

	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using DRAVEVIO.Robotics.Dcl;
	using DRAVEVIO.Robotics.Taf.Base;
	using DRAVEVIO.Robotics.Tps;
	using DRAVEVIO.Robotics.Tps.Resources;
	using DRAVEVIO.Robotics.Tps.Windows.Forms;
	using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
	using ComboBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox;
	using MainMenu = DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu;
	using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
	using Label = System.Windows.Forms.Label;
    #endregion

    public class TpsCtrlTbPgDlg : GTPUMasterDialog
    {
		//------------------------------TpsCtrlTbPgDlg - Protected Variables
		protected TpsResourceManager	_tpsRM;
		protected ListView				_listView;
		protected TpsCtrlTbPgDlgHeading	_tbPgHeading;
		protected ComboBox				_cbLayout;
		protected Label					_lblLayoutInfo;
        protected int					_paddingLeft = 10;
        private EventHandler            _curItemClickHandler;
		/// <summary>
		/// Holds the handler set for each command bar position through SetCmdBarItemClickHandler,
		/// so it can later be detached. Its length is 5, so an index outside 0 to 4 throws and is
		/// caught.
		/// </summary>
		private EventHandler[]			_curCmdBarItemHandlers;
		//------------------------------TpsCtrlTbPgDlg - Construction
        public TpsCtrlTbPgDlg()
        {
			try
			{
				_tpsRM				= new TpsResourceManager();
				// Both fields are set before _createControls runs, because it reads _tpsRM for the
				// title and icon.
				_curCmdBarItemHandlers	= new EventHandler[5] ;

				InitializeComponent();

				_createControls();
			}
			catch(Exception e)
			{
				ExceptionHelp.GenerateException(this, "TpsCtrlTbPgDlg", e);				
			}
        }
		//------------------------------TpsCtrlTbPgDlg - Private Methods
		private void _createControls()
		{
			try
			{
				Text			= _tpsRM.GetString("VIEWIO_TXT_TABVIEWER");
				Icon			= _tpsRM.GetImage("tpu-IOConfig32.png");
				Menu			= new MainMenu();

				_tbPgHeading	= new TpsCtrlTbPgDlgHeading();
				_tbPgHeading.Size	= new Size(416, _tbPgHeading.Height);
				MainPanel.Controls.Add(_tbPgHeading);

				//Create Table Content (including Titles).
				_listView		= new ListView();
				// The height is one pixel more than the space left below the heading. For example,
				// a panel height of 350 and a heading height of 40 give 311.
				_listView.Size				= new Size(Width, MainPanel.Height - _tbPgHeading.Height + 1);
				_listView.Location			= new Point(0, _tbPgHeading.Height);
				_listView.View				= View.Details;
				_listView.ForeColor			= Color.Green;
				_listView.ItemHeigth		= 24;
				_listView.Font				= TpsFont.Font11b;
				_listView.ShowSelection		= true;
				_listView.ShowNumberOfItems = false;
				MainPanel.Controls.Add(_listView);
                                                 
				_cbLayout					= new ComboBox();
				_cbLayout.Size				= new Size(224, 30);
				// Places the combo to the right of the 416-wide heading, with its bottom level
				// with the list's top. With a heading height of 40 and a combo height of 30, the
				// combo's y is 10.
				_cbLayout.Location			= new Point(416, _listView.Top - _cbLayout.Height);
				MainPanel.Controls.Add(_cbLayout);
				
				_lblLayoutInfo				= new Label();
				_lblLayoutInfo.Size			= new Size(250, 15);
				// Aligns the caption one pixel inside the combo's left edge, at the top of the
				// panel.
				_lblLayoutInfo.Location		= new Point(_cbLayout.Left+1, 2);
				_lblLayoutInfo.Font			= TpsFont.Font10b;
				_lblLayoutInfo.Text			= "Select Layout";
				MainPanel.Controls.Add(_lblLayoutInfo);
			}
			catch(Exception e)
			{
				ExceptionHelp.GenerateException(this, "_createControls", e);				
			}
		}
		//------------------------------Public Methods
		public virtual void TabPageDeActivate()
		{
		}
		public virtual void TabPageActivate()
		{
		}
		//------------------------------TpsCtrlTbPgDlg - Protected Methods
		protected void ResetCmdBar()
		{
			try
			{
				// Only positions 1 to 3 are cleared, so positions 0 and 4 keep their state.
				// Handlers stay attached; only the text and the flags are reset.
				for(int i = 1; i < 4; i++)
				{
                    MenuItem mi = Menu.MenuItems[i];
					mi.Toggle = false;
					mi.Enabled = false;
					mi.Pressed = false;
					mi.Text = string.Empty;
				}
				Invalidate();
			}
			catch(Exception e)
			{
				ExceptionHelp.GenerateException(this, "ResetCmdBar", e);
			}
		}
        protected void SetItemClickHandler(EventHandler handler)
        {
                       
            try
            {
                //empty the itemdelegats list
                if (_curItemClickHandler != null)
                    {
                        // Detaches the old delegate from the list first. Then the loop strips
                        // every delegate from the field so it is empty before the new one is
                        // added; otherwise the old handlers would be attached again together with
                        // the new one.
                        _listView.SelectedIndexChanged -= _curItemClickHandler;
                        foreach (EventHandler curHandler in _curItemClickHandler.GetInvocationList())
                        {
                        _curItemClickHandler -= curHandler;
                        }
                        
                    }
                //add new handler.
                _curItemClickHandler += handler;
                _listView.SelectedIndexChanged += _curItemClickHandler;
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "SetItemClickHandler", e);
            }
        }

		protected void SetCmdBarItemClickHandler(EventHandler handler, int index)
		{
			try
			{
				// one handler per command bar position: detach the old one, attach the new one
				MenuItem mi = Menu.MenuItems[index];
				if (_curCmdBarItemHandlers[index] != null)
					mi.Click -= _curCmdBarItemHandlers[index];
				_curCmdBarItemHandlers[index] = handler;
				if (handler != null)
					mi.Click += handler;
			}
			catch (Exception e)
			{
				ExceptionHelp.GenerateException(this, "SetCmdBarItemClickHandler", e);
			}
		}

		//------------------------------TpsCtrlTbPgDlg - Protected Methods (Virtual)
		protected override void OnResize(EventArgs e)
		{
			try
			{
				// The Size assignment in InitializeComponent triggers a resize before the list
				// exists, so the null check prevents a failure during construction.
				if(_listView != null)
				{
					_listView.Size = new Size(Width, MainPanel.Height - _tbPgHeading.Height + 1);
					// This works out to y equal to the heading height, the same position as at
					// creation. For example, 350 - 311 + 1 = 40.
					_listView.Location = new Point(0, MainPanel.Height - _listView.Height + 1);
				}
				base.OnResize(e);
			}
			catch(Exception ex)
			{
				ExceptionHelp.HandleException(this, "OnResize", ex);				
			}
		}
		//------------------------------TpsCtrlTbPgDlg - Deletion
		protected override void Dispose(bool disposing)
        {
			try
			{
				// A second call does nothing once the form is disposed.
				if(!IsDisposed)
				{
					if(disposing)
					{
						DclConsole.WriteLine("Dispose: TpsCtrlTbPgDlg");

						if(_cbLayout != null)
							_cbLayout.Dispose();
						_cbLayout = null;

						if(_lblLayoutInfo != null)
							_lblLayoutInfo.Dispose();
						_lblLayoutInfo = null;
						
						if(_listView != null)
							_listView.Dispose();
						_listView = null;

						if(_tbPgHeading != null)
							_tbPgHeading.Dispose();
						_tbPgHeading = null;
					}
					base.Dispose(disposing);
				}		
			}
			catch(Exception e)
			{
				ExceptionHelp.GenerateException(this, "Dispose", e);				
			}
		}
		/// <summary>
		/// Sets a fixed 640 by 390 size at the origin. The list's initial width in _createControls
		/// is taken from this size.
		/// </summary>
		private void InitializeComponent()
		{
			Size = new Size(640, 390);
			Location = new Point(0, 0);
		}

    }
}
