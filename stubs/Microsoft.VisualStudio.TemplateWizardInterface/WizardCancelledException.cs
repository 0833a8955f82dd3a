// Stand-in for Visual Studio's Microsoft.VisualStudio.TemplateWizard.WizardCancelledException: a wizard throws it to cancel the template run.
using System;
using System.Runtime.Serialization;

namespace Microsoft.VisualStudio.TemplateWizard
{
    [Serializable]
    public class WizardCancelledException : Exception
    {
        public WizardCancelledException()
        {
        }

        public WizardCancelledException(string message)
            : base(message)
        {
        }

        public WizardCancelledException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected WizardCancelledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
