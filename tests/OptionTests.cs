/*
 * Checks the options dialog frmOption as opened from two screens: the timeout label and value and
 * the checkboxes it shows for each owner, and that confirming the lowest timeout stores 1. As
 * elsewhere, the handler is registered before the click that opens the dialog modally.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FavoriteLinkChecker.Tests
{
    public class OptionTests : IDisposable
    {
        readonly Home home = new();

        public void Dispose() => home.Dispose();

        /// <summary>Opens the options of a screen and returns the label of the timeout and the options offered.</summary>
        static string Offered(Form screen)
        {
            screen.Show();
            string offered = null;
            Ui.When<frmOption>(o =>
            {
                // Only visible checkboxes count, so options hidden for this owner are left out;
                // the result is label, value, a colon, then the options joined by commas.
                offered = Ui.Get<Label>(o, "lblTimeout").Text + " " + Ui.Get<NumericUpDown>(o, "nudTimeout").Value + ": "
                    + string.Join(",", Ui.Get<FlowLayoutPanel>(o, "pnlOptions").Controls.OfType<CheckBox>().Where(c => c.Visible).Select(c => c.Text));
                Ui.Click(o, "btnCancel");
            });
            Ui.Click(screen, "btnOption");
            return offered;
        }

        [Fact]
        public void OnlyTheOwnersOptionsAreOffered()
        {
            using Form1 ie = new();
            Assert.Equal("タイムアウト（秒） 40: リンク切れの時上の階層をチェック,△も削除,リダイレクトを置き換える", Offered(ie));
            // Only the Packages folder is created before the old Edge screen is built; no
            // favorites are needed to open its options.
            Directory.CreateDirectory(Path.Combine(home.Data, "Packages"));
            using frmEdge edge = new();
            Assert.Equal("タイムアウト（ミリ秒） 10000: ", Offered(edge));
        }

        [Fact]
        public void TheTimeoutCannotGoBelowOne()
        {
            using Form1 ie = new();
            ie.Show();
            Ui.When<frmOption>(o =>
            {
                // The value is set to whatever Minimum the control has and confirmed;
                // TimeoutPeriod must then come out as 1.
                Ui.Get<NumericUpDown>(o, "nudTimeout").Value = Ui.Get<NumericUpDown>(o, "nudTimeout").Minimum;
                Ui.Click(o, "btnOK");
            });
            Ui.Click(ie, "btnOption");
            Assert.Equal(1, ie.TimeoutPeriod);
        }
    }
}
