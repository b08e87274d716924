/*
 * Checks which first page the app shows for each stored backend address: nothing stored, null or a
 * non-string value opens ActivatePage, while a string opens MainPage.
 */
using Ascent.Ui.Mobile.Views;
using Xunit;

namespace Ascent.Ui.Mobile.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void NothingStoredOpensActivatePage()
        {
            Assert.IsType<ActivatePage>(Start().MainPage);
        }

        [Fact]
        public void StoredAddressOpensMainPageAfterRestart()
        {
            Assert.IsType<MainPage>(Restart(BackendUri).MainPage);
        }

        [Theory]
        [InlineData(null)]
        [InlineData(42)]
        public void StoredNullOrNonStringOpensActivatePage(object stored)
        {
            // The value is saved before Restart's second start, so that start is the one that
            // reads it.
            Assert.IsType<ActivatePage>(Restart(stored).MainPage);
        }
    }
}
