// The rules and error paths the jobs rest on: command-bar handlers, filter strings and the limit,
// the write refusals the view turns into messages, a failed scan, and DeviceAccess's packing.
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.IOSystem;
using DRAVEVIO.Robotics.Tps.Controls;
using Xunit;

namespace IOView.Tests
{
    public class RulesTests
    {
        [Fact]
        public void CommandBarButtonGetsTheNewKindsHandlerOnly()
        {
            using (ViewHarness h = new ViewHarness())
            {
                // do1 is tapped before gi1, so the bar is first set up for a digital signal. After
                // the switch, Bar(3) simulates gi1 and keeps its value 12, and Bar(1) opens the
                // numeric editor, with no digital handler acting as well.
                h.Tap("do1");
                h.Tap("gi1");
                h.Press(h.Bar(3));
                h.Press(h.Bar(1));
                Assert.True(h.Dialog<TpsCtrlIONumEditor>().Visible);
                Assert.Equal("12 (Sim)", h.Cell("gi1", 1));
            }
        }

        [Fact]
        public void FilterLimitCountsOnlyListsLongerThanItAndColoursOutOfRangeText()
        {
            using (ViewHarness h = new ViewHarness())
            {
                TpsCtrlIOFilterPanel panel = new FilterPanelDriver(h).Panel;
                // The limit applies only when it is strictly exceeded: with the default of 100, a
                // count of 100 leaves it unused and 101 uses it.
                Assert.False(panel.UseInteligence(100));
                Assert.True(panel.UseInteligence(101));

                FilterPanelDriver driver = new FilterPanelDriver(h);
                TextBox limit = driver.Page(2).Controls.OfType<TextBox>().Single();
                h.Press(driver.Button(2, "Change"));
                // While editing, values above 2048 turn the text red, and 2048 or 0 keep it black.
                foreach (string[] entry in new[] { new[] { "2049", "Red" }, new[] { "2048", "Black" }, new[] { "0", "Black" } })
                {
                    limit.Text = entry[0];
                    Assert.Equal(Color.FromName(entry[1]), limit.ForeColor);
                }
                // An empty box stored with Done reads back as a limit of "0".
                limit.Text = string.Empty;
                h.Press(driver.Button(2, "Done"));
                Assert.Equal("0", new FPIOFilterSettings().FilterLimit);
            }
        }

        [Fact]
        public void WritesRefusedByTheControllerBecomeMessages()
        {
            // Without the write grant the press must end in a message, and the value stays 0.
            using (ViewHarness h = new ViewHarness(c => c.Replace("<Grant Right=\"UAS_IO_WRITE\" />", "")))
            {
                h.Tap("do1");
                h.Press(h.Bar(2));
                Assert.Equal("You are not allowed to change I/O values.", h.Answer("OK"));
                Assert.Equal("0", h.Cell("do1", 1));
            }
            // In Auto mode, Bar(3) (simulate) is refused for do1 with its own message.
            using (ViewHarness h = new ViewHarness(c => c.Replace("OperatingMode=\"ManualReducedSpeed\"", "OperatingMode=\"Auto\"")))
            {
                h.Tap("do1");
                h.Press(h.Bar(3));
                Assert.Equal("This signal cannot be simulated in automatic mode.", h.Answer("OK"));
                Assert.Equal("0", h.Cell("do1", 1));
            }
        }

        [Fact]
        public void ScanOfANetworkThatFailedMeanwhileReportsTheFailure()
        {
            using (ViewHarness h = new ViewHarness())
            {
                h.ViewList("I/O networks");
                h.Tap("DeviceNet");
                // The failure comes after DeviceNet is selected, so the bar still offers the scan,
                // and the failure is reported only after the confirmation is answered.
                SimulatedController.SetBusPhysicalState("DeviceNet", IOBusPhysicalState.Error);
                h.Press(h.Bar(3));
                h.Answer("Yes");
                Assert.Equal("The configuration of DeviceNet failed.", h.Answer("OK"));
            }
        }

        [Fact]
        public void DeviceAccessBuildsPathsAndPacksRequests()
        {
            DeviceAccess access = new DeviceAccess();
            // The path is a byte count, a comma, then hex pairs. Each nonzero value adds a
            // two-byte segment, so a zero instance gives 4 bytes and all zeros give "0,".
            Assert.Equal("6,20 f6 24 01 30 03", access.CreateStringPath(0xF6, 0x01, 0x03));
            Assert.Equal("4,20 0a 30 03", access.CreateStringPath(0x0A, 0, 0x03));
            Assert.Equal("0,", access.CreateStringPath(0, 0, 0));

            byte[] packed;
            access.PackENIPHeader(0x0E, " 2,24 01 ", new byte[] { 7, 8 }, out packed);
            // The header is 1, the service 0x0E and the path length 7, which is " 2,24 01 " with
            // its outer spaces trimmed; then come the path characters and the data bytes 7, 8.
            Assert.Equal(new byte[] { 1, 0x0E, 7, (byte)'2', (byte)',', (byte)'2', (byte)'4', (byte)' ', (byte)'0', (byte)'1', 7, 8 }, packed);
        }

        [Fact]
        public void DeviceAccessReportsUnknownDevicesAndRefusedRequests()
        {
            using (new ViewHarness(null, false))
            using (DeviceAccess access = new DeviceAccess())
            {
                byte[] request, reply = new byte[64];
                int read;
                // No data is passed, so the request holds only the header and the path.
                access.PackENIPHeader(0x0E, access.CreateStringPath(0xF6, 0x01, 0x02), null, out request);
                access.DeviceName = "/FCI1:/LocalIO";
                Assert.True(access.SendAndReceive(request, reply, reply.Length, out read));
                Assert.Equal(1, read);
                // The reply is a single nonzero byte while SendAndReceive still returns true, so a
                // refusal shows in the reply, not in the return value.
                Assert.NotEqual(0, reply[0]);

                access.DeviceName = "/FCI1:/NoSuchDevice";
                // An unknown device name throws GeneralException instead of returning false.
                Assert.Throws<GeneralException>(() => access.SendAndReceive(request, reply, reply.Length, out read));
            }
        }
    }
}
