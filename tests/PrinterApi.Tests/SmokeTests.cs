using Xunit;

namespace PrinterApi.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Gs1()
        {
            var parsed = Torrimex.Print.PrinterApi.Gs1.Parse("0109501101530003");
            Assert.Single(parsed);
        }
    }
}
