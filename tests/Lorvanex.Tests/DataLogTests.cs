using System;
using System.Globalization;
using System.Threading;
using Lorvanex.UI;
using Xunit;

namespace Lorvanex.Tests
{
    [Collection("Database")]
    public class DataLogTests
    {
        // The dashboard logs each live reading with InsertDataLog and draws its sparklines from
        // FetchDataLogForSparkGraphs; on a decimal-comma system the reading must come back as it
        // was logged.
        [Fact]
        public void LoggedReadingComesBackUnderADecimalCommaCulture()
        {
            UserStoreTests.FreshDatabase();
            var dataLayer = new DataLayer();
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                dataLayer.InsertDataLog(new LogData { DateCreated = DateTime.Now, Velocity = 12.5f, Pressure = 1.013f });

                // Filler rows for the empty steps of the six hours carry Id 0.
                var logged = Assert.Single(dataLayer.FetchDataLogForSparkGraphs(), x => x.Id != 0);
                Assert.Equal(12.5f, logged.Velocity);
                Assert.Equal(1.013f, logged.Pressure);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
