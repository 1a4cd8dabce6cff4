using System.Linq;
using Xunit;

namespace FinancialCalculators.Tests
{
    public class StartPageTests
    {
        [Fact]
        public void StartListsTheCalculatorsInTheDefaultOrderWithTheirIcons()
        {
            var phone = Phone.Start();
            string[] lines = phone.Show().Split('\n');
            Assert.Equal("/MainPage.xaml", lines[0]);
            string[] rows = lines.Where(l => l.TrimStart().StartsWith("#")).ToArray();
            Assert.Equal(13, rows.Length);
            for (int i = 0; i < 13; i++)
                Assert.EndsWith("| " + MainViewModel.defaultAppList[i], rows[i]);
            Assert.Contains("Images/icon_tvm.png | TVM Calculator", rows[0]);
            Assert.Contains("Images/icon_irr_nvp.png | IRR NPV Calculator", rows[12]);
            Assert.True(App.ViewModel.IsDataLoaded);
            Assert.Equal(13, App.ViewModel.Items.Count);
        }
    }
}
