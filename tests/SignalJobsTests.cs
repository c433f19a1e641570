// One test a job for the signal lists, run from the start as a user works the view.
using System;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Settings;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;
using Xunit;
using TpsComboBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox;

namespace IOView.Tests
{
    public class SignalJobsTests
    {
        [Fact]
        public void StartListsMostCommonSignalsWithTitleAndCount()
        {
            using (ViewHarness h = new ViewHarness())
            {
                // With nothing chosen, the view opens on Most common, with rows sorted by name.
                Assert.Equal(new[] { "ai1", "ao1", "di1", "di2", "do1", "do2", "do3", "gi1", "vDO1" }, h.Column(0));
                // Analog values print with two decimals.
                Assert.Equal("6.20", h.Cell("ai1", 1));
                Assert.Equal("d651", h.Cell("di1", 3));
                Assert.Equal("Most common", h.Heading().TitleText);
                Assert.Equal("9 items", h.Heading().BottomRightCornerText);
            }
        }

        [Fact]
        public void ViewMenuListsEachKindSortedByName()
        {
            using (ViewHarness h = new ViewHarness())
            {
                string[][] kinds =
                {
                    new[] { "Digital inputs", "DI" }, new[] { "Digital outputs", "DO" }, new[] { "Analog inputs", "AI" },
                    new[] { "Analog outputs", "AO" }, new[] { "Group inputs", "GI" }, new[] { "Group outputs", "GO" },
                };
                foreach (string[] kind in kinds)
                {
                    h.ViewList(kind[0]);
                    // For each kind, every Type cell must carry the kind's code and the names must
                    // be sorted ignoring case; NotEmpty keeps Assert.All from passing on an empty
                    // column.
                    Assert.NotEmpty(h.Column(2));
                    Assert.All(h.Column(2), type => Assert.Equal(kind[1], type));
                    Assert.Equal(h.Column(0).OrderBy(n => n, StringComparer.OrdinalIgnoreCase), h.Column(0));
                }
                h.ViewList("All signals");
                Assert.Equal(32, h.Column(0).Length);
                Assert.Equal(new[] { "Name", "Value", "Type", "Device" }, Enumerable.Range(0, 4).Select(i => h.List().Columns[i].Text));
                h.ViewList("Safety signals");
                // The order AUTO1, di4, ES1 is the case-insensitive one; an ordinal sort would put
                // di4 last.
                Assert.Equal(new[] { "AUTO1", "di4", "ES1", "ES2", "MAN1" }, h.Column(0));
            }
        }

        [Fact]
        public void SimulatedSignalsListShowsOnlyTheSimulatedOnes()
        {
            using (ViewHarness h = new ViewHarness())
            {
                // Simulating di2 from Most common makes it the only row in Simulated signals, with
                // its value marked " (Sim)".
                h.Tap("di2");
                h.Press(h.Bar(3));
                h.ViewList("Simulated signals");
                Assert.Equal(new[] { "di2" }, h.Column(0));
                Assert.Equal("0 (Sim)", h.Cell("di2", 1));
            }
        }

        [Fact]
        public void AliasListShowsVisibleDigitalAliasesAndRefreshes()
        {
            using (ViewHarness h = new ViewHarness())
            {
                h.ViewList("Alias I/O");
                Assert.Equal(new[] { "cellOk", "gripOpen", "partPresent" }, h.Column(0));
                Assert.Equal("1", h.Cell("partPresent", 1));

                // gripOpen follows do1; with the tab inactive the change is missed until Bar(4)
                // rereads the list, even before the tab is activated again.
                h.View.TabPageDeActivate();
                SimulatedController.SetSignalValue("do1", 1);
                Assert.Equal("0", h.Cell("gripOpen", 1));
                h.Press(h.Bar(4));
                Assert.Equal("1", h.Cell("gripOpen", 1));
            }
        }

        [Fact]
        public void NameAndCategoryFiltersAreKeptPerListAndSurviveARestart()
        {
            using (ViewHarness h = new ViewHarness())
            {
                h.ViewList("Digital inputs");
                // Filters belong to a list: the name filter on Digital inputs leaves Digital
                // outputs full, and it is back when Digital inputs is shown again.
                FilterPanel(h).Filter(0, "D");
                Assert.Equal(new[] { "di1", "di2", "di3", "di4" }, h.Column(0));

                h.ViewList("Digital outputs");
                Assert.Contains("vacOn", h.Column(0));
                h.ViewList("Digital inputs");
                Assert.Equal(new[] { "di1", "di2", "di3", "di4" }, h.Column(0));

                FilterPanel(h).Filter(1, "safety");
                Assert.Equal(new[] { "di4" }, h.Column(0));

                // RestartProgram builds the view anew, yet the category filter still applies, so
                // filters are kept beyond the view instance.
                h.RestartProgram();
                h.ViewList("Digital inputs");
                Assert.Equal(new[] { "di4" }, h.Column(0));
            }
        }

        [Fact]
        public void FilterLimitIsEditedOnTheKeypadAndLongerListsOpenTheFilterPanel()
        {
            using (ViewHarness h = new ViewHarness())
            {
                FilterPanelDriver panel = FilterPanel(h);
                TabPage settings = panel.Page(2);
                // The settings tab's visible label shows the default limit of 100.
                Assert.Contains("100", settings.Controls.OfType<Label>().First(l => l.Visible).Text);

                TextBox limit = settings.Controls.OfType<TextBox>().Single();
                h.Press(panel.Button(2, "Change"));
                limit.SelectAll();
                // Each "<" erases one character, matching the length of the text typed before;
                // 3000 is above the 2048 maximum, so it turns red and Done keeps 100.
                h.Type("3000");
                Assert.Equal(System.Drawing.Color.Red, limit.ForeColor);
                h.Press(panel.Button(2, "Done"));
                Assert.Equal("100", new FPIOFilterSettings().FilterLimit);

                h.Type("<<<<5");
                h.Press(panel.Button(2, "Done"));
                Assert.Equal("5", new FPIOFilterSettings().FilterLimit);

                // Page(0) moves off the settings tab first, so finding index 2 afterwards shows
                // that the view selected it. All signals has 32 rows, over the limit of 5, so the
                // list stays empty and the panel opens.
                panel.Page(0);
                h.ViewList("All signals");
                Assert.Empty(h.Column(0));
                Assert.Equal("All signals", h.Heading().TitleText);
                Assert.True(panel.Panel.Visible);
                Assert.Equal(2, panel.Tabs.SelectedIndex);
            }
        }

        [Fact]
        public void LayoutChoiceShowsLabelsAndSurvivesARestart()
        {
            using (ViewHarness h = new ViewHarness())
            {
                h.ViewList("Digital inputs");
                TpsComboBox layouts = ViewHarness.All(h.View).OfType<TpsComboBox>().First();
                Assert.Equal(new[] { "Default", "Label" }, layouts.Items.Cast<object>().Select(i => i.ToString()));
                // The second layout entry renames column 2 to Label and shows each signal's label.
                layouts.SelectedIndex = 1;
                Application.DoEvents();
                Assert.Equal("Label", h.List().Columns[2].Text);
                Assert.Equal("Part present", h.Cell("di1", 2));

                // After the restart the combo still shows Label and the cell still shows the
                // label, so the layout choice is kept.
                h.RestartProgram();
                h.ViewList("Digital inputs");
                Assert.Equal("Label", ViewHarness.All(h.View).OfType<TpsComboBox>().First().SelectedItem.ToString());
                Assert.Equal("Part present", h.Cell("di1", 2));
            }
        }

        [Fact]
        public void DigitalOutputAndSimulatedInputAreSetWithZeroAndOne()
        {
            using (ViewHarness h = new ViewHarness())
            {
                h.ViewList("Digital outputs");
                h.Tap("do4");
                // Bar(2) sets the selected output to 1; switching away and back makes the list
                // read it again.
                h.Press(h.Bar(2));
                h.ViewList("Digital inputs");
                h.ViewList("Digital outputs");
                Assert.Equal("1", h.Cell("do4", 1));

                h.ViewList("Digital inputs");
                h.Tap("di2");
                // Bar(2) is disabled on a real input; once Bar(3) simulates di2, the same button
                // sets it.
                Assert.False(h.Bar(2).Enabled);
                h.Press(h.Bar(3));
                h.Press(h.Bar(2));
                Assert.Equal("1 (Sim)", h.Cell("di2", 1));
            }
        }

        [Fact]
        public void AnalogValueIsEnteredWithinItsLimitsOnTheNumericEditor()
        {
            using (ViewHarness h = new ViewHarness())
            {
                h.ViewList("Analog outputs");
                h.Tap("ao1");
                h.Press(h.Bar(1));
                TpsCtrlIONumEditor editor = h.Dialog<TpsCtrlIONumEditor>();
                // The limits come from the signal: -10 to 10 for ao1.
                Assert.Equal(-10, editor.MinValue);
                Assert.Equal(10, editor.MaxValue);

                // 20 is outside the limits, so OK gives a message and the editor stays open for
                // another try; "<<" then erases "20".
                h.Type("20");
                h.Press(EditorButton(editor, "OK"));
                Assert.Contains("outside the limits", h.Answer("OK"));
                Assert.True(editor.Visible);

                h.Type("<<-7.5");
                h.Press(EditorButton(editor, "OK"));
                // -7.5 is shown as "-7.50" and survives switching lists.
                Assert.Equal("-7.50", h.Cell("ao1", 1));
                h.ViewList("Analog inputs");
                h.ViewList("Analog outputs");
                Assert.Equal("-7.50", h.Cell("ao1", 1));
            }
        }

        [Fact]
        public void SimulateAndUnsimulateShowInTheValue()
        {
            using (ViewHarness h = new ViewHarness())
            {
                h.Tap("do2");
                Assert.Equal("Simulate", h.Bar(3).Text);
                // Simulating keeps do2's value 1 and adds the suffix; Bar(3) swaps its text
                // between Simulate and Unsimulate.
                h.Press(h.Bar(3));
                Assert.Equal("1 (Sim)", h.Cell("do2", 1));
                Assert.Equal("Unsimulate", h.Bar(3).Text);
                h.Press(h.Bar(3));
                Assert.Equal("1", h.Cell("do2", 1));
                Assert.Equal("Simulate", h.Bar(3).Text);
            }
        }

        [Fact]
        public void VisibleRowsFollowSignalUnitAndBusChangesAlsoAfterScrolling()
        {
            using (ViewHarness h = new ViewHarness())
            {
                SimulatedController.SetSignalValue("di2", 1);
                // A change to a visible row shows at once, with no refresh or DoEvents.
                Assert.Equal("1", h.Cell("di2", 1));

                h.ViewList("All signals");
                int row = Array.IndexOf(h.Column(0), "visTrig");
                // visTrig sits at row 10 or later, below the shown rows, so its change is not
                // shown until EnsureVisible scrolls it in and DoEvents lets the view pick it up.
                Assert.True(row >= 10);
                SimulatedController.SetSignalValue("visTrig", 1);
                Assert.Equal("0", h.Cell("visTrig", 1));
                h.List().EnsureVisible(row);
                Application.DoEvents();
                // The controller already holds 1, so setting 0 then 1 gives a real change for the
                // row that is now visible.
                SimulatedController.SetSignalValue("visTrig", 0);
                SimulatedController.SetSignalValue("visTrig", 1);
                Assert.Equal("1", h.Cell("visTrig", 1));

                h.ViewList("I/O devices");
                // Device and network states update in place while their lists are shown.
                SimulatedController.SetUnitPhysicalState("d651", DRAVEVIO.Robotics.Dcl.IOSystem.IOUnitPhysicalState.Error);
                Assert.Equal("Error", h.Cell("d651", 3));
                h.ViewList("I/O networks");
                SimulatedController.SetBusPhysicalState("EtherNetIP", DRAVEVIO.Robotics.Dcl.IOSystem.IOBusPhysicalState.Halted);
                Assert.Equal("Halted", h.Cell("EtherNetIP", 2));
            }
        }

        [Fact]
        public void AutoModeWritesFollowEachSignalsAccessAndTheKeyUpdatesTheBar()
        {
            using (ViewHarness h = new ViewHarness(c => c.Replace("OperatingMode=\"ManualReducedSpeed\"", "OperatingMode=\"Auto\"")))
            {
                // Turning the key with no row selected must not fail; Auto mode itself comes from
                // the edited configuration.
                SimulatedController.TurnKey(Controller.OperatingModeType.Auto); // no row selected yet
                h.ViewList("Digital outputs");
                h.Tap("do1");
                // In Auto mode do1 is refused with a message and keeps 0, while do3 is written, so
                // each signal's own access decides.
                h.Press(h.Bar(2));
                Assert.Contains("automatic mode", h.Answer("OK"));
                Assert.Equal("0", h.Cell("do1", 1));
                h.Tap("do3");
                h.Press(h.Bar(2));
                Assert.Equal("1", h.Cell("do3", 1));

                h.ViewList("Digital inputs");
                h.Tap("vDI1");
                // vDI1's Bar(1) is disabled in Auto and becomes enabled from the key turn alone,
                // with no new tap.
                Assert.False(h.Bar(1).Enabled);
                SimulatedController.TurnKey(Controller.OperatingModeType.ManualReducedSpeed);
                Assert.True(h.Bar(1).Enabled);
            }
        }

        [Fact]
        public void SystemFailureRefusesWritesWithAMessage()
        {
            using (ViewHarness h = new ViewHarness())
            {
                ((TpsCtrlIOSignals)h.View).InternalState = TpsCtrlIOSignals.InternalStateType.ReadOnlySystemFailure;
                // With the state set to read-only system failure, writes end in a message and the
                // value stays 0.
                h.Tap("do1");
                h.Press(h.Bar(2));
                Assert.Contains("system failure", h.Answer("OK"));
                Assert.Equal("0", h.Cell("do1", 1));
            }
        }

        [Fact]
        public void ReflectorMessagesUpdateTheBarAndTheMostCommonList()
        {
            using (ViewHarness h = new ViewHarness(c => c.Replace("<Grant Right=\"UAS_IO_WRITE\" />", ""), false))
            {
                // The level is stored before Start, so the view begins at User, where Bar(1) shows
                // the value 0.
                SetViewLevel("User");
                h.Start();
                h.Tap("do1");
                Assert.Equal("0", h.Bar(1).Text);
                // Storing Watch alone changes nothing; the XML_FILE_CHANGED message with "UAS",
                // which TafReflector delivers on this thread, makes the view apply it and blank
                // the bar texts.
                SetViewLevel("Watch");
                TafReflector.Send("XML_FILE_CHANGED", "UAS");
                Assert.Equal("", h.Bar(1).Text);
                Assert.Equal("", h.Bar(3).Text);

                // Changing the most-common flag and reactivating is not enough; only the
                // IO_MOST_COMMON message, received even while the tab is deactivated, makes the
                // next activation show do4.
                SimulatedController.SetMostCommon("do4", true);
                h.View.TabPageDeActivate();
                h.View.TabPageActivate();
                Assert.DoesNotContain("do4", h.Column(0));
                h.View.TabPageDeActivate();
                TafReflector.Send("IO_MOST_COMMON", "CHANGED");
                h.View.TabPageActivate();
                Assert.Contains("do4", h.Column(0));
            }
        }

        [Fact]
        public void DeactivatedTabGetsNoUpdatesUntilActivatedAgain()
        {
            using (ViewHarness h = new ViewHarness())
            {
                h.View.TabPageDeActivate();
                SimulatedController.SetSignalValue("di2", 1);
                Assert.Equal("0", h.Cell("di2", 1));
                h.View.TabPageActivate();
                // di1 starts at 1, the bit 0 seen in the device state test, so reading 0 here
                // shows that updates resumed after activation.
                SimulatedController.SetSignalValue("di1", 0);
                Assert.Equal("0", h.Cell("di1", 1));
            }
        }

        static void SetViewLevel(string level)
        {
            // Writes the level under UASViewLevel, and StoreSettings persists it for the view to
            // read on start or on the reflector message.
            TpsFPSystemSettings settings = new TpsFPSystemSettings(string.Empty);
            settings.SetProperty("UASViewLevel", "level", level);
            settings.StoreSettings();
        }

        static Button EditorButton(TpsCtrlIONumEditor editor, string text)
        {
            // The editor also holds an OK button in its NumPad; excluding buttons whose parent is
            // the pad picks the editor's own.
            return ViewHarness.All(editor).OfType<Button>().First(b => b.Text == text && !(b.Parent is DRAVEVIO.Robotics.Tps.Windows.Forms.NumPad));
        }

        internal static FilterPanelDriver FilterPanel(ViewHarness h)
        {
            return new FilterPanelDriver(h);
        }
    }

    /// <summary>Opens the view's filter panel and works its tabs as a user does.</summary>
    internal sealed class FilterPanelDriver
    {
        readonly ViewHarness _h;
        public readonly TpsCtrlIOFilterPanel Panel;
        public readonly TabControl Tabs;

        /// <summary>
        /// Uses the first filter panel under the dialog, or under the view when none is given; if
        /// the panel is hidden, Bar(0) of the same control opens it, and Tabs is looked up
        /// afterwards.
        /// </summary>
        public FilterPanelDriver(ViewHarness h, Control dialog = null)
        {
            _h = h;
            Panel = ViewHarness.All(dialog ?? h.View).OfType<TpsCtrlIOFilterPanel>().First();
            if (!Panel.Visible)
                h.Press(h.Bar(0, dialog));
            Tabs = ViewHarness.All(Panel).OfType<TabControl>().First();
        }

        public TabPage Page(int index)
        {
            // DoEvents lets the tab change be handled before the page's controls are used.
            Tabs.SelectedIndex = index;
            Application.DoEvents();
            return Tabs.TabPages[index];
        }

        public Button Button(int page, string text)
        {
            return Page(page).Controls.OfType<Button>().First(b => b.Text == text);
        }

        /// <summary>Types the filter text on a name (0) or category (1) tab and presses Filter.</summary>
        public void Filter(int page, string text)
        {
            // The first TextBox on the page takes the filter text, and the page's Filter button
            // applies it.
            Page(page).Controls.OfType<TextBox>().First().Text = text;
            _h.Press(Button(page, "Filter"));
        }
    }
}
