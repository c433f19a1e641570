/*
 * Keeps the IO view's signal list layouts: which named column layout is selected, and which
 * layouts are available. The selected layout name and the configuration file location are kept in
 * the FlexPendant system settings. The layouts themselves are held in a Hashtable filled lazily
 * from the FlexPendant configuration XML; when that yields nothing, two built-in layouts are
 * created and written back. The class passes itself to TpsFPConfigurationsXML and implements the
 * ITpsFPConfigXML read and write members, which parse and emit a CONFIGURATION/SETTING/COL element
 * tree. Every method hands a GeneralException to ExceptionHelp.ReThrowException and any other
 * exception to ExceptionHelp.GenerateException.
 */
using System;
using System.Xml;
using System.Collections;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Settings;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Settings for the IO view
	/// </summary>
	public class TpsCtrlIOFPSettings : IDisposable, ITpsFPConfigXML
	{
		/// <summary>
		/// Section and key names used in the system settings; the last two name the configuration
		/// group and the layout configuration inside the XML file.
		/// </summary>
		private const string IOVIEW              = "IO View";
		private const string CONFIG_FILE         = "Configurations file";
		private const string SIGNAL_LAYOUT       = "Signal view layout";
		private const string IOVIEW_CONFIGS      = "IOViewConfigs";
		private const string SIG_VIEW_LAYOUTS    = "SignalViewLayouts";

		TpsFPSystemSettings      _fpSysSettings   = null;
		TpsFPConfigurationsXML   _fpConfXml       = null;
		/// <summary>
		/// Maps a layout key to its IOListViewLayout; stays null until
		/// InitSignalLayoutSettingsTable runs.
		/// </summary>
		Hashtable                _htSigViewLayouts   = null;

		IOListViewLayout _signalLayout = null;

		/// <summary>
		/// Static, so once set, either by DefaultLayout or by CreateAndStoreDefSettings, the same
		/// default layout is shared by every instance.
		/// </summary>
		static IOListViewLayout _defaultLayout = null;

		/// <summary>
		/// Construct an instance of this class
		/// </summary>
		public TpsCtrlIOFPSettings()
		{
			try
			{
				// Read and sets settings from flexpendant system settings file.
				_fpSysSettings = new TpsFPSystemSettings(String.Empty);

				// Create the FlexPendant configuration file
				_fpConfXml = new TpsFPConfigurationsXML(this);

				// Check if there exist any settings for the IO view
				String cfgFile = _fpSysSettings.GetProperty(IOVIEW, CONFIG_FILE);
				// First run: no configuration file entry exists yet, so the XML file location and
				// the Default layout name are recorded and saved before any layout is read.
				if (cfgFile == null)
				{
					_fpSysSettings.SetProperty(IOVIEW, CONFIG_FILE, _fpConfXml.Url);
					_fpSysSettings.SetProperty(IOVIEW, SIGNAL_LAYOUT, "Default");
					_fpSysSettings.StoreSettings();
				}
				
				// Must come after the settings above, because GetSignalViewLayout reads the stored
				// layout name and may trigger creation of the layout table.
				_signalLayout = GetSignalViewLayout();
			}
			catch (GeneralException  e)
			{
				ExceptionHelp.ReThrowException(this, "TpsCtrlIOFPSettings", e);
			}
			catch (Exception e)
			{
				ExceptionHelp.GenerateException(this, "TpsCtrlIOFPSettings", e);
			}
		}
    
		//---------------------------------------------------------
		//
		internal IOListViewLayout SignalViewLayout
		{
			get
			{
				return _signalLayout;
			}
			// The name is persisted first, and _signalLayout changes only if StoreSettings did not
			// throw; a null value fails on SettingName and reaches the generic exception branch.
			set
			{
				try
				{
					// Store new setting
					_fpSysSettings.SetProperty(IOVIEW, SIGNAL_LAYOUT, value.SettingName);
					_fpSysSettings.StoreSettings();
					_signalLayout = value;
				}
				catch (GeneralException  e)
				{
					ExceptionHelp.ReThrowException(this, "set SignalViewLayout", e);
				}
				catch (Exception  e)
				{
					ExceptionHelp.GenerateException(this, "set SignalViewLayout", e);
				}
			}
		}
		/// <summary>
		/// Returns the default layout settings for the signal list view
		/// </summary>
		internal IOListViewLayout DefaultLayout
		{
			get
			{
				// The layout is looked up under the key Default; if the table lacks that key the
				// indexer yields null, so the property returns null and tries the lookup again on
				// the next call.
				if(_defaultLayout == null)
				{
					InitSignalLayoutSettingsTable();
					_defaultLayout = (IOListViewLayout)_htSigViewLayouts["Default"];
				}
				return _defaultLayout;
			}
		}
		/// <summary>
		/// Return an array with the available signal view layouts
		/// </summary>
		/// <returns></returns>
		internal IOListViewLayout[] GetSignalViewLayouts()
		{
			IOListViewLayout[] names = null;
			try
			{
				InitSignalLayoutSettingsTable();
	  
				// The array is sized to the table count and filled in Hashtable enumeration order,
				// which need not match insertion order; if an exception is handled without being
				// rethrown, null is returned.
				names = new IOListViewLayout[_htSigViewLayouts.Count];

				// Iterate trough the hastable	
				int i = 0;
				foreach (IOListViewLayout ioLayout in _htSigViewLayouts.Values)
				{
					names[i++] = ioLayout;
				}
			}
			catch (GeneralException  e)
			{
				ExceptionHelp.ReThrowException(this, "GetSignalViewLayouts", e);
			}
			catch (Exception  e)
			{
				ExceptionHelp.GenerateException(this, "GetSignalViewLayouts", e);
			}

			return names;
		}
		/// <summary>
		/// Return the current signal view layout settings
		/// </summary>
		/// <returns></returns>
		private IOListViewLayout GetSignalViewLayout()
		{
			// This default-constructed layout is what comes back when a stored name is not a key
			// in the table, for example a name saved for a layout that is not in the file.
			IOListViewLayout ioLayout = new IOListViewLayout();
			try
			{
				String s = _fpSysSettings.GetProperty(IOVIEW, SIGNAL_LAYOUT);
	  
				InitSignalLayoutSettingsTable();

				// Check if the settings exist
				if (s != null)
				{
					// Check if the entry name exist and get the properties
					if(_htSigViewLayouts.Contains(s))
					{
						ioLayout = (IOListViewLayout)_htSigViewLayouts[s];
					}
				}
				else
				{
					// No name has been stored yet: the setting is set to Default here, and a
					// Default entry must exist, otherwise an InvalidOperationException is raised
					// and passed to GenerateException.
					_fpSysSettings.SetProperty(IOVIEW, SIGNAL_LAYOUT, "Default");

					if(_htSigViewLayouts.Contains("Default"))
					{
						ioLayout = (IOListViewLayout)_htSigViewLayouts["Default"];
					}
					else
					{
						throw new InvalidOperationException(
							" Could not find IO signal view configurations! "); 
					}
				}
			}
			catch (GeneralException  e)
			{
				ExceptionHelp.ReThrowException(this, "GetSignalViewLayout", e);
			}
			catch (Exception  e)
			{
				ExceptionHelp.GenerateException(this, "GetSignalViewLayout", e);
			}
			return ioLayout;
		}
		//---------------------------------------------------------
		//
		private void InitSignalLayoutSettingsTable()
		{
			try
			{
				// Lazy and one-time: while the table is non-null, later calls do nothing.
				if (_htSigViewLayouts == null)
				{
					//
					//	NOTE: it is assumed that there exist a configuration by name IOViewConfigs
					//	in the FlexPendant configuration file. The existence of
					//	the configuration should not be confused with the DATA entities inside the 
					//	configuration file. These must be created.
					//
					_htSigViewLayouts = (Hashtable)_fpConfXml.GetConfiguration(IOVIEW_CONFIGS, SIG_VIEW_LAYOUTS);

					// check if there exist layout configurations, if not create them
					if(_htSigViewLayouts == null)
					{
						// No layout configuration was read, so the defaults are created and
						// written, and then the configuration is fetched again.
						CreateAndStoreDefSettings();
						_htSigViewLayouts = (Hashtable)_fpConfXml.GetConfiguration(IOVIEW_CONFIGS, SIG_VIEW_LAYOUTS);
					}
				}
			}
			catch (GeneralException  e)
			{
				ExceptionHelp.ReThrowException(this, "InitSignalLayoutSettingsTable", e);
			}
			catch (Exception  e)
			{
				ExceptionHelp.GenerateException(this, "InitSignalLayoutSettingsTable", e);
			}
		}
		/// <summary>
		/// Created the default setting option for the signal list view
		/// </summary>
		private void CreateAndStoreDefSettings()
		{
			try
			{
				if(_htSigViewLayouts == null)
				{
					// The table must be assigned before StoreAllConfigurations runs, because that
					// method calls InitSignalLayoutSettingsTable, which returns at once only
					// because this field is no longer null.
					_htSigViewLayouts = new Hashtable();
				}
				// Create the default column settings
				_defaultLayout = new IOListViewLayout(
				"Default", new ColumnSetting(2, "Value", 115), new ColumnSetting(3, "Type", 79), new ColumnSetting(4, "Device", 142));
				// Create the ValuesLabelType column settings
				IOListViewLayout valueLabelType = new IOListViewLayout("ValueLabelType",
					new ColumnSetting(2,"Value",100),new ColumnSetting(3,"SignalLabel",167), new ColumnSetting(4,"Type",59));

				// Add the new list view layout to the hash table
				_htSigViewLayouts.Add(_defaultLayout.SettingName, _defaultLayout);
				// This entry's key is Label, while the SETTING name written for it by
				// WriteSignalViewLayouts is its SettingName, ValueLabelType.
				_htSigViewLayouts.Add("Label", valueLabelType);

				StoreAllConfigurations();
			}
			catch (GeneralException  e)
			{
				ExceptionHelp.ReThrowException(this, "CreateAndStoreDefSettings", e);
			}
			catch (Exception  e)
			{
				ExceptionHelp.GenerateException(this, "CreateAndStoreDefSettings", e);
			}
		}
    
		private void StoreAllConfigurations()
		{
			try
			{
				// Makes sure the table exists, since WriteSignalViewLayouts enumerates it.
				InitSignalLayoutSettingsTable();
				_fpConfXml.WriteConfiguration(IOVIEW_CONFIGS);
			}
			catch (GeneralException  e)
			{
				ExceptionHelp.ReThrowException(this, "StoreAllConfigurations", e);
			}
			catch (Exception  e)
			{
				ExceptionHelp.GenerateException(this, "StoreAllConfigurations", e);
			}
		}
		//---------------------------------------------------------
  
		private Hashtable GetIOViewLayoutConfigs(XmlTextReader r, string layout)
		{
			// Parses the layout tree that WriteSignalViewLayouts emits. Inside the CONFIGURATION
			// whose name attribute equals layout, each SETTING becomes one IOListViewLayout keyed
			// by its name attribute and built from its COL elements in document order. Each nested
			// loop stops at the end tag of its own element, and elements it does not recognise are
			// skipped whole. Returns null when no matching SETTING is found.
			String name = String.Empty;
			int colId = 0;
			String prop = String.Empty;
			int width = 0;

			// Collects the columns of the current SETTING and is cleared after each one; a SETTING
			// with fewer than three COL elements makes the index access below throw, and that
			// exception goes to GenerateException.
			ArrayList dSettings = new ArrayList(3);
			Hashtable ht = null;

			try
			{
				// Read all nodes until the end of the IOViewConfigs element is found	
				while (r.Read() && r.NodeType != XmlNodeType.EndElement)
				{
					// Check if configuration element
					if (r.NodeType == XmlNodeType.Element && r.Name == "CONFIGURATION")
					{
						// if the attribute matches the layout
						if (r.GetAttribute("name") == layout)
						{
							while (r.Read() && r.NodeType != XmlNodeType.EndElement)
							{
								if (r.NodeType == XmlNodeType.Element)
								{
									if (r.Name == "SETTING")
									{
										name = r.GetAttribute("name");
										while (r.Read() && r.NodeType != XmlNodeType.EndElement)
										{
											// if column setting is found
											if (r.NodeType == XmlNodeType.Element)
											{
												if (r.Name == "COL")
												{
													// Convert.ToInt32 gives 0 for a missing attribute
													// and throws on non-numeric text. prop and width are
													// not reset per column, so a COL with no PROP or
													// WIDTH keeps the previous column's value.
													colId = Convert.ToInt32(r.GetAttribute("id"));
													
													while (r.Read() && r.NodeType != XmlNodeType.EndElement)
													{
														if (r.NodeType == XmlNodeType.Element)
														{
															if (r.Name == "PROP")
															{
																prop = r.GetAttribute("value");
															}
															else if (r.Name == "WIDTH")
															{
																width = Convert.ToInt32(r.GetAttribute("value"));
															}
															else
															{
																r.Skip();
															}
														}
													}
													dSettings.Add(new ColumnSetting(colId, prop, width));

													if (dSettings.Count == 3)
													{
														r.Skip();
													}
												}
												else
												{
													r.Skip();
												}
											}
										}
										if (ht == null)
										{
											ht = new Hashtable();
										}
										// A duplicate SETTING name makes Hashtable.Add throw.
										// Example: SETTING Default with COL 2 Value 115, COL 3
										// Type 79 and COL 4 Device 142 becomes the key Default
										// with those three columns.
										ht.Add(name,  new IOListViewLayout(name, (ColumnSetting)dSettings[0],
											(ColumnSetting)dSettings[1], (ColumnSetting)dSettings[2]));
										dSettings.Clear();
									}
									else
									{
										r.Skip();
									}
								}
							}
						}
						else
						{
							// skip the configuration node
							r.Skip();
						}
					}	
				}
			}
			catch (GeneralException  e)
			{
				ExceptionHelp.ReThrowException(this, "GetIOViewLayoutConfigs", e);
			}
			catch (Exception  e)
			{
				ExceptionHelp.GenerateException(this, "GetIOViewLayoutConfigs", e);
			}
			return ht;
		}

		private void WriteSignalViewLayouts(XmlTextWriter w)
		{
			try
			{
				// Writes CONFIGURATION name=SignalViewLayouts, then for each layout a SETTING
				// holding three COL elements with ids 2, 3 and 4. Each COL has a PROP and a WIDTH
				// child carrying a value attribute, which is the shape GetIOViewLayoutConfigs
				// reads back. The table must be non-null.
				w.WriteStartElement("CONFIGURATION");
				w.WriteAttributeString("name", SIG_VIEW_LAYOUTS);
				w.WriteComment(String.Format("Comments: {0} view layouts.", SIG_VIEW_LAYOUTS));
	  
				foreach (IOListViewLayout layout in _htSigViewLayouts.Values)
				{
					w.WriteStartElement("SETTING");
					w.WriteAttributeString("name", layout.SettingName);

					// write column 2
					w.WriteStartElement("COL");
					w.WriteAttributeString("id", "2");
					w.WriteStartElement("PROP");
					w.WriteAttributeString("value", layout.Column2.Property);
					w.WriteEndElement();
					w.WriteStartElement("WIDTH");
					w.WriteAttributeString("value", layout.Column2.Width.ToString());
					w.WriteEndElement();
					w.WriteEndElement();
		  
					// write column 3
					w.WriteStartElement("COL");
					w.WriteAttributeString("id", "3");
					w.WriteStartElement("PROP");
					w.WriteAttributeString("value", layout.Column3.Property);
					w.WriteEndElement();
					w.WriteStartElement("WIDTH");
					w.WriteAttributeString("value", layout.Column3.Width.ToString());
					w.WriteEndElement();
					w.WriteEndElement();

					// write column 4
					w.WriteStartElement("COL");
					w.WriteAttributeString("id", "4");
					w.WriteStartElement("PROP");
					w.WriteAttributeString("value", layout.Column4.Property);
					w.WriteEndElement();
					w.WriteStartElement("WIDTH");
					w.WriteAttributeString("value", layout.Column4.Width.ToString());
					w.WriteEndElement();
					w.WriteEndElement();

					w.WriteEndElement();
				}
				w.WriteEndElement();//CONFIGURATION
			}
			catch (GeneralException  e)
			{
				ExceptionHelp.ReThrowException(this, "WriteSignalViewLayouts", e);
			}
			catch (Exception  e)
			{
				ExceptionHelp.GenerateException(this, "WriteSignalViewLayouts", e);
			}
		}

		#region ITpsFPConfigXML Members

		object ITpsFPConfigXML.ReadConfiguration(XmlTextReader r, string config)
		{
			object configEntity = null;
			try
			{
				// Only SignalViewLayouts is recognised; any other configuration name yields null.
				switch (config)
				{
					case SIG_VIEW_LAYOUTS:
						configEntity = GetIOViewLayoutConfigs(r, SIG_VIEW_LAYOUTS);
						break;
					default:
						break;
				}
			}
			catch (GeneralException  e)
			{
				ExceptionHelp.ReThrowException(this, "IFPConfigXML.ReadConfiguration", e);
			}
			catch (Exception  e)
			{
				ExceptionHelp.GenerateException(this, "IFPConfigXML.ReadConfiguration", e);
			}
			return configEntity;
		}

		void ITpsFPConfigXML.WriteConfigurations(XmlTextWriter w)
		{	
			try
			{
				// Writes a comment followed by the single layout configuration.
				w.WriteComment("Comments: Settings for the FlexPendant IO Signal view.");
				WriteSignalViewLayouts(w);
			}
			catch (GeneralException  e)
			{
				ExceptionHelp.ReThrowException(this, "IFPConfigXML.WriteConfigurations", e);
			}
			catch (Exception  e)
			{
				ExceptionHelp.GenerateException(this, "IFPConfigXML.WriteConfigurations", e);
			}
		}
		#endregion

		/// <summary>
		/// Disposes of the resources (other than memory) used by 
		/// the <see cref="TpsCtrlIOFPSettings"/>.
		/// </summary>
		public void Dispose()
		{
			// Only the configuration XML object is released; because the field is nulled, a second
			// Dispose call skips it.
			if (_fpConfXml != null)
			{
				_fpConfXml.Dispose();
			}
			_fpConfXml = null;
		}

	} // class
} // namespace
