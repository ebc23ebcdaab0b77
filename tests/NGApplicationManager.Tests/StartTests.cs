using System;
using Xunit;

namespace NGApplicationManager.Tests
{
    public class StartTests
    {
        [Fact]
        public void InitSetsEveryAccessorAndRaisesNoForceExit()
        {
            ApplicationManager manager = TestEnvironment.Manager;
            bool forcedExit = false;
            manager.ForceExitEvent += (sender, e) => forcedExit = true;

            Assert.Same(manager, ApplicationManager.GetManager());
            Assert.False(forcedExit);
            Assert.NotNull(manager.Resources);
            Assert.NotNull(manager.RSMControl);
            Assert.NotNull(manager.SPCIControl);
            Assert.NotNull(manager.DSL);
            Assert.NotNull(manager.FlexiScriptManagerInstance);
            Assert.NotNull(manager.ScanTone);
            Assert.NotNull(manager.StatManager);
            Assert.Equal(new Version("2.0.0.1"), manager.RSMDriverVersion);
        }
    }
}
