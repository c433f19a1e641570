// One test a job for devices (units) and networks (buses), run from the start as a user works the view.
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Cfg;
using DRAVEVIO.Robotics.Dcl.IOSystem;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;
using Button = System.Windows.Forms.Button;
using ComboBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox;

namespace IOView.Tests
{
    /// <summary>
    /// Each test builds its own ViewHarness inside a using block and disposes it at the end. Where
    /// a lambda is passed, it rewrites the text the harness is built from with string Replace, so a
    /// Replace that matches nothing leaves the setup unchanged and the related assertion then
    /// fails.
    /// </summary>
    public class DeviceJobsTests
    {
        [Fact]
        public void DevicesListShowsNetworkAddressAndState()
        {
            // The Replace includes the label along with the attribute, so only that entry is
            // edited; the device list must then show the edited value in EN_Internal_Device's
            // address cell.
            using (ViewHarness h = new ViewHarness(c => c.Replace("Label=\"EtherNet/IP scanner\" Address=\"192.0.2.10\"", "Label=\"EtherNet/IP scanner\" Address=\"192.0.2.11\"")))
            {
                h.ViewList("I/O devices");
                // The row count and the heading's corner text must agree; the corner gives the
                // count followed by "items".
                Assert.Equal(8, h.Column(0).Length);
                Assert.Equal("8 items", h.Heading().BottomRightCornerText);
                // Device columns after the name: 1 is the network, 2 the address and 3 the state,
                // as read here for d651.
                Assert.Equal(new[] { "DeviceNet", "10", "Running" }, new[] { h.Cell("d651", 1), h.Cell("d651", 2), h.Cell("d651", 3) });
                Assert.Equal("192.0.2.11", h.Cell("EN_Internal_Device", 2));
                Assert.Equal("Not connected", h.Cell("ENIP_Vision", 3));
            }
        }

        [Fact]
        public void NetworksListShowsAddressOrSimulatedAndState()
        {
            using (ViewHarness h = new ViewHarness())
            {
                h.ViewList("I/O networks");
                // The names are sorted before comparing because only the set of four networks is
                // checked, not the order the list is filled in.
                Assert.Equal(new[] { "DeviceNet", "EtherNetIP", "EtherNetIP_Anybus", "Local" }, h.Column(0).OrderBy(n => n));
                Assert.Equal("2", h.Cell("DeviceNet", 1));
                // Network column 1 holds the address, or "Simulated" for Local, while column 2
                // holds the state.
                Assert.Equal("Simulated", h.Cell("Local", 1));
                Assert.Equal("Running", h.Cell("EtherNetIP", 2));
            }
        }

        [Fact]
        public void DeviceIsDisabledAndEnabledFromTheBar()
        {
            using (ViewHarness h = new ViewHarness())
            {
                h.ViewList("I/O devices");
                h.Tap("d651");
                // Bar(2) names the action it will take, so its text flips between Disable and
                // Enable as the state cell goes to Deactivated and back to Running.
                Assert.Equal("Disable", h.Bar(2).Text);
                h.Press(h.Bar(2));
                Assert.Equal("Deactivated", h.Cell("d651", 3));
                Assert.Equal("Enable", h.Bar(2).Text);
                h.Press(h.Bar(2));
                Assert.Equal("Running", h.Cell("d651", 3));
                Assert.Equal("Disable", h.Bar(2).Text);
            }
        }

        [Fact]
        public void DeviceSignalsViewListsItsSignalsWithMapLayoutAndFilter()
        {
            using (ViewHarness h = new ViewHarness())
            {
                h.ViewList("I/O devices");
                h.Tap("d651");
                // Bar(3) opens the device's signals dialog; Dialog<T> fetches it so the later
                // Column and Cell calls can be aimed at the dialog's list rather than the main
                // view's.
                h.Press(h.Bar(3));
                TpsCtrlViewIOUnitSignals signals = h.Dialog<TpsCtrlViewIOUnitSignals>();
                Assert.Equal(12, h.Column(0, signals).Length);
                // Column 2 depends on the layout: with the first combo entry it holds the mapping
                // text, with the second the signal's label.
                Assert.Equal("GI: 8-15", h.Cell("gi1", 2, signals));

                // SelectedIndex is set from code, and DoEvents runs any queued work from the
                // change before the cell is read.
                ViewHarness.All(signals).OfType<ComboBox>().First().SelectedIndex = 1;
                Application.DoEvents();
                Assert.Equal("Recipe number", h.Cell("gi1", 2, signals));

                // The driver is given the dialog, so it opens and uses the dialog's own filter
                // panel; "a" leaves ai1 and ao1 of the twelve.
                new FilterPanelDriver(h, signals).Filter(0, "a");
                Assert.Equal(new[] { "ai1", "ao1" }, h.Column(0, signals));

                // Bar(5) of the dialog closes it; the form then holds no signals dialog, and the
                // device list is back with all eight rows.
                h.Press(h.Bar(5, signals));
                Assert.False(ViewHarness.All(h.Form).OfType<TpsCtrlViewIOUnitSignals>().Any());
                Assert.Equal(8, h.Column(0).Length);
            }
        }

        [Fact]
        public void DeviceStateViewShowsBitsRefreshesAndReportsUnconnectedAndDisabled()
        {
            using (ViewHarness h = new ViewHarness())
            {
                h.ViewList("I/O devices");
                h.Tap("d651");
                h.Press(h.Bar(4));
                TpsCtrlViewIOUnitState state = h.Dialog<TpsCtrlViewIOUnitState>();
                // Row 0 covers input bits 7 down to 0, printed highest bit first, so the last
                // character is bit 0.
                Assert.Equal("Input Bits 007-000", h.Column(0, state)[0]);
                Assert.Equal("0 0 0 0 1 1 0 1", h.Column(1, state)[0]);

                // di2 drives bit 1: setting it turns "0 0 0 0 1 1 0 1" into "0 0 0 0 1 1 1 1";
                // DoEvents lets the dialog handle the change before the row is read.
                SimulatedController.SetSignalValue("di2", 1);
                Application.DoEvents();
                Assert.Equal("0 0 0 0 1 1 1 1", h.Column(1, state)[0]);

                // While the tab is deactivated the dialog stops following changes, so di1 going to
                // 0 stays hidden until the dialog's Bar(0) rereads the bits and clears bit 0.
                h.View.TabPageDeActivate();
                SimulatedController.SetSignalValue("di1", 0);
                Application.DoEvents();
                Assert.Equal("0 0 0 0 1 1 1 1", h.Column(1, state)[0]);
                h.Press(h.Bar(0, state));
                Assert.Equal("0 0 0 0 1 1 1 0", h.Column(1, state)[0]);

                h.Press(h.BarButton("CancelItem", state));
                h.View.TabPageActivate();
                h.Press(h.Bar(4));
                state = h.Dialog<TpsCtrlViewIOUnitState>();
                // An unconnected device shows X for every bit in every row instead of values.
                SimulatedController.SetUnitPhysicalState("d651", IOUnitPhysicalState.Unconnected);
                Application.DoEvents();
                Assert.All(h.Column(1, state), bits => Assert.Equal("X X X X X X X X", bits));

                SimulatedController.SetUnitPhysicalState("d651", IOUnitPhysicalState.Running);
                // A second IOSystem acts as another client of the controller. Its disable reaches
                // the open dialog with no press in the view, after which the dialog shows a label
                // saying the device is disabled.
                IOSystem other = new IOSystem();
                IODataInfo d651 = other.IOUnits.Cast<IODataInfo>().First(u => u.Name == "d651");
                other.DisableIOUnit(d651);
                Application.DoEvents();
                Assert.Contains(ViewHarness.All(state).OfType<System.Windows.Forms.Label>(), l => l.Text == "The I/O device d651 is disabled.");

                // Opened on the device disabled meanwhile (its row not yet updated), the view shows
                // the bits once the device is enabled again.
                h.Press(h.BarButton("CancelItem", state));
                other.EnableIOUnit(d651);
                h.View.TabPageDeActivate();
                // Both the enable and the disable happen while the tab is inactive, so the view
                // misses them, and the dialog below opens on a device the controller holds
                // disabled.
                other.DisableIOUnit(d651);
                h.View.TabPageActivate();
                h.Press(h.Bar(4));
                state = h.Dialog<TpsCtrlViewIOUnitState>();
                // Enabling with the dialog open must bring back the bits without any box
                // appearing; bit 0 is still cleared from the earlier di1 change and bit 1 is still
                // set from di2.
                other.EnableIOUnit(d651);
                Application.DoEvents();
                Assert.Empty(ViewHarness.Boxes());
                Assert.Equal("0 0 0 0 1 1 1 0", h.Column(1, state)[0]);
            }
        }

        [Fact]
        public void IdentificationShowsTheDevicesMacAddress()
        {
            using (ViewHarness h = new ViewHarness())
            {
                h.ViewList("I/O devices");
                h.Tap("LocalIO");
                h.Choose(4, "Identification");
                // Answer presses OK on the message and returns its text, which must name the
                // device and carry its hardware address line.
                string text = h.Answer("OK");
                Assert.Contains("LocalIO", text);
                Assert.Contains("MAC Address: 02 00 00 00 02 14", text);
            }
        }

        [Fact]
        public void NetworkIdentificationListsDevicesWithIpAndMacAddresses()
        {
            using (ViewHarness h = new ViewHarness())
            {
                h.ViewList("I/O networks");
                h.Tap("EtherNetIP");
                // On the networks list, Bar(3) reads Identification for EtherNetIP, while for
                // DeviceNet the same button reads Scan in the scan test.
                Assert.Equal("Identification", h.Bar(3).Text);
                h.Press(h.Bar(3));
                TpsCtrlViewIOUnitID ids = h.Dialog<TpsCtrlViewIOUnitID>();
                Assert.Equal(new[] { "ENIP_Gripper", "ENIP_Vision", "LocalIO" }, h.Column(0, ids).OrderBy(n => n));
                Assert.Equal("MAC address", h.List(ids).Columns[2].Text);
                Assert.Equal("192.0.2.20", h.Cell("LocalIO", 1, ids));
                Assert.Equal("02 00 00 00 02 14", h.Cell("LocalIO", 2, ids));
                // ENIP_Vision, which the device list shows as not connected, has Unknown in the
                // hardware address column.
                Assert.Equal("Unknown", h.Cell("ENIP_Vision", 2, ids));
            }
        }

        [Fact]
        public void DeviceNetInErrorIsStarted()
        {
            using (ViewHarness h = new ViewHarness())
            {
                // The network is put in Error before its list is first shown, so the first fill
                // already reads Error and Bar(2) offers Start.
                SimulatedController.SetBusPhysicalState("DeviceNet", IOBusPhysicalState.Error);
                h.ViewList("I/O networks");
                Assert.Equal("Error", h.Cell("DeviceNet", 2));
                h.Tap("DeviceNet");
                Assert.Equal("Start", h.Bar(2).Text);
                h.Press(h.Bar(2));
                Assert.Equal("Running", h.Cell("DeviceNet", 2));
                Assert.False(h.Bar(2).Enabled);
            }
        }

        [Fact]
        public void ScanIsConfirmedReportedAndFollowedByAWarmRestart()
        {
            using (ViewHarness h = new ViewHarness())
            {
                // AddSignal writes the configuration directly; the signal is found in All signals
                // after the restart that follows the scan, with d651 as its device.
                AddSignal("scan1", "d651", "7");
                h.ViewList("I/O networks");
                h.Tap("DeviceNet");
                Assert.Equal("Scan", h.Bar(3).Text);
                h.Press(h.Bar(3));
                // The press asks two questions, each answered Yes: first to confirm the scan, then
                // whether to restart so that the new configuration takes effect.
                Assert.Contains("scanned", h.Answer("Yes"));
                Assert.Equal("The network DeviceNet has been configured.\nThe change takes effect after a restart. Restart now?", h.Answer("Yes"));
                h.ViewList("All signals");
                Assert.Contains("scan1", h.Column(0));
                Assert.Equal("d651", h.Cell("scan1", 3));
            }
        }

        [Fact]
        public void LocalDeviceIsConfiguredAndItsSignalsAppearAfterTheWarmRestart()
        {
            using (ViewHarness h = new ViewHarness())
            {
                ConfigureIODevice dialog = OpenConfigureLocalIO(h);
                Assert.Contains(ViewHarness.All(dialog).OfType<TpsLabel>(), l => l.Text == "Configured");
                // ActionItem applies the settings and asks about a warm restart; the signals below
                // are read after that restart is accepted.
                h.Press(h.BarButton("ActionItem", dialog));
                Assert.Contains("warm restart", h.Answer("Yes"));
                h.Press(h.BarButton("CancelItem", dialog));

                h.ViewList("All signals");
                // Only names starting with LocalIO are compared, so the other signals in All
                // signals don't affect the check.
                Assert.Equal(new[] { "LocalIOAI1", "LocalIOAO1", "LocalIODI1", "LocalIODI2", "LocalIODI3", "LocalIODI4", "LocalIODO1", "LocalIODO2", "LocalIODO3", "LocalIODO4" },
                    h.Column(0).Where(n => n.StartsWith("LocalIO")));
                Assert.Equal("LocalIO", h.Cell("LocalIODI1", 3));
            }
            // A device at an address no device is configured at is created under the typed name;
            // a module instance of no known kind gets no signal.
            using (ViewHarness h = new ViewHarness(c => c.Replace(">192.0.2.20</Parameter>", ">192.0.2.29</Parameter>").Replace("0B01 1000", "0501 1000")))
            {
                ConfigureIODevice dialog = OpenConfigureLocalIO(h);
                Assert.Contains(ViewHarness.All(dialog).OfType<TpsLabel>(), l => l.Text == "Not configured");
                // With no device configured at the edited address, the name is typed on the
                // AlphaPad opened by the text button; ActionItem on the pad accepts it before the
                // dialog's own ActionItem applies.
                h.Press(ViewHarness.All(dialog).OfType<Button>().First(b => b.Text == "ABC...."));
                AlphaPad pad = h.Dialog<AlphaPad>();
                pad.Controls.Find("Text", true).First().Text = "Cell_IO";
                h.Press(h.BarButton("ActionItem", pad));
                h.Press(h.BarButton("ActionItem", dialog));
                Assert.Contains("warm restart", h.Answer("Yes"));
                h.Press(h.BarButton("CancelItem", dialog));

                h.ViewList("I/O devices");
                Assert.Contains("Cell_IO", h.Column(0));
                h.ViewList("All signals");
                // There are nine names instead of ten: LocalIOAO1 is missing because of the second
                // Replace, and the remaining signals are now under Cell_IO.
                Assert.Equal(new[] { "LocalIOAI1", "LocalIODI1", "LocalIODI2", "LocalIODI3", "LocalIODI4", "LocalIODO1", "LocalIODO2", "LocalIODO3", "LocalIODO4" },
                    h.Column(0).Where(n => n.StartsWith("LocalIO")));
                Assert.Equal("Cell_IO", h.Cell("LocalIODI1", 3));
            }
        }

        static ConfigureIODevice OpenConfigureLocalIO(ViewHarness h)
        {
            h.ViewList("I/O devices");
            h.Tap("LocalIO");
            h.Choose(4, "Configure Local I/O");
            return h.Dialog<ConfigureIODevice>();
        }

        [Fact]
        public void ResourceManagerTurnsConfigurationNamesAndValuesIntoText()
        {
            // Passing false leaves the view unstarted, as the reflector test shows by calling
            // Start itself; the harness stays open for the resource manager's whole lifetime.
            using (new ViewHarness(null, false))
            using (TpsCtrlIOResourceManager texts = new TpsCtrlIOResourceManager())
            {
                // With a value, the text for that value is returned; without one, the parameter's
                // text. Anything unknown comes back as given, as "XY" and "Unheard" show.
                Assert.Equal("Digital Input", texts.GetString("EIO_SIGNAL", "SignalType", "DI"));
                Assert.Equal("Type of Signal", texts.GetString("EIO_SIGNAL", "SignalType"));
                Assert.Equal("XY", texts.GetString("EIO_SIGNAL", "SignalType", "XY"));
                Assert.Equal("Unheard", texts.GetString("EIO_SIGNAL", "Unheard"));
            }
        }

        /// <summary>Adds a signal to the configuration, as a configuration tool would.</summary>
        internal static void AddSignal(string name, string device, string map)
        {
            using (Cfg cfg = new Cfg())
            {
                CfgDomainInfo eio = cfg.Domains.First(d => d.Type == CfgDomainType.EIO);
                CfgType signals = new CfgType(new CfgDomain(eio).Types.First(t => t.Name == "EIO_SIGNAL"));
                // The instance has to exist before the SetParameter calls, which find it by name;
                // cfg is disposed only after all three parameters are set.
                signals.CreateDefaultInstance(name);
                signals.SetParameter(name, "SignalType", "DI");
                signals.SetParameter(name, "Device", device);
                signals.SetParameter(name, "DeviceMap", map);
            }
        }
    }
}
