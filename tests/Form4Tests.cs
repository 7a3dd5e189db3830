using System.Windows.Forms;
using Xunit;

namespace FavoriteLinkChecker.Tests
{
    public class Form4Tests
    {
        [Fact]
        public void InfoButtonShowsNameAndVersion()
        {
            using Form4 form4 = new();
            form4.Show();
            string shown = null;
            Ui.When<Form2>(f =>
            {
                shown = Ui.Get<Label>(f, "lblName").Text + " " + Ui.Get<Label>(f, "lblVersion").Text;
                Ui.Click(f, "btnOK");
            });
            Ui.Click(form4, "btnInfo");
            Assert.Equal("FavoriteLinkChecker バージョン 1.0.0", shown);
        }
    }
}
