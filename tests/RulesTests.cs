using telbezo.besa.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace telbezo.besa.Tests
{
    public class RulesTests
    {
        [Fact]
        public void ConnectionStringHelper_drops_user_and_password()
        {
            var cs = ConnectionStringHelper.RemoveUserAndPasswordFromConnectionString("Data Source=db,1433;Initial Catalog=td45;User ID=u;Password=p");
            Assert.Equal("Data Source=db,1433;Initial Catalog=td45;", cs);
        }
    }
}
