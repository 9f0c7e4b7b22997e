using System;
using Framework.Core;
using SOLRANEX.Stubs;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// Starts the stand-ins of stubs/ in this process, unless their ports are taken because
    /// the stand-in program already runs.
    /// </summary>
    public class StandInsFixture
    {
        public StandInsFixture()
        {
            try { StandIns.StartAll(); }
            catch (Exception) { }
            FrameworkStartup.UseJobStorage();
        }
    }

    [CollectionDefinition("Hosts")]
    public class HostsCollection : ICollectionFixture<StandInsFixture> { }
}
