/*
 * Base dialog for the IO views. It builds a heading panel, a details-mode list view filling the
 * rest of the main panel, and a menu whose first item is a refresh entry. Subclasses label, enable
 * and handle that entry through Text_Refresh, Enable_Refresh and item_Click. The dialog works with
 * an IOSystem the caller may pass in; when given null it creates its own and disposes it later,
 * while a passed-in one is left to the caller.
 */
using System;
using System.Drawing;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.IOSystem;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Settings;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Summary description for TpsCtrlIOMasterDlg.
	/// </summary>
	internal class TpsCtrlIOMasterDlg : GTPUMasterDialog
	{
		protected TpsResourceManager	_tpsRM;

		protected IOSystem _dclIO;
		/// <summary>
		/// True only when the constructor created _dclIO itself; Dispose uses this to decide
		/// whether to dispose it.
		/// </summary>
		private bool _bDclIOCreatedLocally;
		
		protected ListView _listView;
		protected TpsCtrlTbPgDlgHeading _ctrlTbPgHeading;

		protected int _paddingLeft = 20;

		/// <summary>
		/// Verifies that an IOSystem object exits, and creates the view.
		/// </summary>
		/// <param name="ioSystemRef">
		/// A reference to an IOSystem.
		/// </param>
		public TpsCtrlIOMasterDlg(IOSystem ioSystemRef) : base()
		{
			try
			{
				_tpsRM = new TpsResourceManager();
				// Runs before the controls are created.
				InitializeComponent();

				// check if a IOSystem object was passed
				_dclIO = ioSystemRef;
				
				if (_dclIO == null)
				{
					_dclIO = new IOSystem();
					_bDclIOCreatedLocally = true;
				}

				// if IOSystem exists, create and adjust controls
				if (_dclIO != null)
					_createControlsAndAdjustMasterDlg();
			}
			catch(Exception e)
			{
				ExceptionHelp.GenerateException(this, "TpsCtrlIOMasterDlg", e);
			}
		}

		public string Text_Refresh
		{
			get
			{
				// Index 0 is the item added in _createControlsAndAdjustMasterDlg, so this needs
				// that method to have run.
				return Menu.MenuItems[0].Text;
			}
			set
			{
				Menu.MenuItems[0].Text = value;
			}
		}

		public bool Enable_Refresh
		{
			get
			{
				return Menu.MenuItems[0].Enabled; 
			}
			set
			{
				try
				{ 
					Menu.MenuItems[0].Enabled = value;
				}
				catch (System.Exception e)
				{
					ExceptionHelp.GenerateException(this, "TpsCtrlIOMasterDlg", e);
				}
			}
		}

		private void _createControlsAndAdjustMasterDlg()
		{
			try
			{
				// Create Menu
				this.Menu = new MainMenu();

				// Create tool bar panel
				_ctrlTbPgHeading = new TpsCtrlTbPgDlgHeading();
				MainPanel.Controls.Add(_ctrlTbPgHeading);

				// Create ListView
				_listView = new ListView();
				// The list view starts below the heading and takes the remaining panel height.
				_listView.Size = new System.Drawing.Size(MainPanel.Width, MainPanel.Height - _ctrlTbPgHeading.Height);
				_listView.Location = new System.Drawing.Point(0, _ctrlTbPgHeading.Height);
				_listView.View = System.Windows.Forms.View.Details;
				_listView.ForeColor = Color.Green;
				_listView.ItemHeigth = 22; 
				_listView.Font = TpsFont.Font10b;
				_listView.ShowSelection = false;

				_listView.ShowNumberOfItems = true;

				MainPanel.Controls.Add(_listView);
				
				// Item settings
				MenuItem item = new MenuItem();
				// Starts empty and disabled; subclasses set its text and enabled state through the
				// properties above.
				item.Text = string.Empty;
				item.Enabled = false;
				item.Click += new System.EventHandler(this.item_Click);
				Menu.MenuItems.Add(item);
	
				// Adjust settings for master dlg
				CancelItemEnabled = true;
				FormAppearance = false;

				// Set certain properties that are the same for all views.
				this.Text = _tpsRM.GetString("VIEWIO_TXT_MUNIT");

				this.Icon = _tpsRM.GetImage("tpu-IOConfig32.png");
			}
			catch(Exception e)
			{
				ExceptionHelp.GenerateException(this, "_createControlsAndAdjustMasterDlg", e);
			}
		}

		/// <summary>
		/// Empty handler for the menu item's Click; subclasses override it.
		/// </summary>
		protected virtual void item_Click(object sender, System.EventArgs e)
		{

		}

		protected override void ActionItem_Click(object sender, System.EventArgs e)
		{
			try
			{
				base.ActionItem_Click (sender, e);
			}
			catch (Exception exc)
			{
				ExceptionHelp.HandleException(this, "ActionItem_Click", exc);
			}
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				// The controls are released only on explicit disposal and only while not yet
				// disposed; base.Dispose runs in every case.
				if(this.IsDisposed == false)
				{
					if(disposing == true)
					{
						DclConsole.WriteLine("Dispose: TpsCtrlIOMasterDlg");

						if (_listView != null)
							_listView.Dispose();	
						_listView = null;
            
						if (_ctrlTbPgHeading != null)
							_ctrlTbPgHeading.Dispose();	
						_ctrlTbPgHeading = null;

						// An IOSystem supplied by the caller is not disposed here.
						if (_bDclIOCreatedLocally)
						{
							if(_dclIO != null)
								_dclIO.Dispose();
							_dclIO = null;
						}
					} //if
				} // if
				base.Dispose (disposing);
			}
			catch (Exception e)
			{
				ExceptionHelp.GenerateException(this, "Dispose", e);
			}
		}

		/// <summary>
		/// InitializeComponent
		/// </summary>
		private void InitializeComponent()
		{            
			this.Size = new System.Drawing.Size(640, 390);
			this.Location = new System.Drawing.Point(0, 0);
		}
	}
}
