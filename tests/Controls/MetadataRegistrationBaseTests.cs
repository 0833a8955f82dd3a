using Telerik.Windows.Controls.Design.Common;
using Xunit;

namespace Tests.Controls
{
    // The design metadata's base constructor touches no WPF type, so it runs under Mono (its tables don't).
    public class MetadataRegistrationBaseTests
    {
        private class RegistrationWithoutTarget : MetadataRegistrationBase
        {
        }

        [Fact]
        public void RegistrationWithoutTargetAssemblyIsCreated()
        {
            Assert.Null(Record.Exception(() => new RegistrationWithoutTarget()));
        }
    }
}
