using System;
using System.IO;
using System.Linq;
using Telerik.WindowsPhone.VSPackage;
using Xunit;

namespace DeveloperTools.Tests.Phone
{
    /// <summary>
    /// The phone package loaded by the Visual Studio stand-in and its commands executed on copies of the sample phone projects.
    /// </summary>
    [Collection("PhoneExtension")]
    public class PhoneHostTests
    {
        [Fact]
        public void Convert_ReferencesTheNewestDistributionOfTheProjectsPhoneVersion()
        {
            using (var session = new PhoneSession("PhoneApp71", "PhoneApp80"))
            {
                PhoneExtensionData.PhoneData.Install(PhoneSession.Older71, PhoneSession.Newer71, PhoneSession.Older80, PhoneSession.Newer80);
                Assert.Equal(0, session.Exec(CommandIds.CommandName.ConvertProject));
                Assert.Equal(PhoneSession.Newer71, PhoneSession.Reference(session.Projects[0]).Version);

                session.VisualStudio.Select(session.Projects[1]);
                Assert.Equal(0, session.Exec(CommandIds.CommandName.ConvertProjectContext));
                Assert.Equal(PhoneSession.Newer80, PhoneSession.Reference(session.Projects[1]).Version);
            }
        }
    }
}
