/*
 * Supplies fixed English interface texts through static read-only properties. Each getter returns
 * the same literal on every call, with no lookup, culture check or stored state, so changing a
 * text means editing the literal here.
 */
namespace Telerik.Windows.Controls.Cloud.Resources
{
    /// <summary>
    /// The texts the login, registration, feedback and slide page show; LocalizedStrings hands out one instance for
    /// binding.
    /// </summary>
    public class Resources
    {
        /// <summary>
        /// Being static, these properties are read through the type name and need no instance.
        /// </summary>
        public static string EnterEmailMessage
        {
            get { return "Enter the e-mail address of your account"; }
        }

        public static string CheckEmailMessage
        {
            get { return "Check your e-mail for the link to reset your password."; }
        }

        public static string EmailNotFoundMessage
        {
            get { return "No account was found for this e-mail address."; }
        }

        public static string PasswordsDoNotMatchMessage
        {
            get { return "The passwords do not match."; }
        }

        public static string NoFeedbackMessage
        {
            get { return "There is no feedback yet."; }
        }

        /// <summary>
        /// The three action labels below are single lowercase words, unlike the full-sentence
        /// messages above.
        /// </summary>
        public static string ShareText
        {
            get { return "share"; }
        }

        public static string EditText
        {
            get { return "edit"; }
        }

        public static string DeleteText
        {
            get { return "delete"; }
        }
    }
}
