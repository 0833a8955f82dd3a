/*
 * Decides which phone target frameworks are usable from a fixed set of checkers, each pairing a
 * framework version with its prerequisites. It lists the distinct versions whose checker passes,
 * and it tests a single version. For an unusable version it builds an error text naming the
 * missing prerequisites. Several checkers may share a version: one passing checker is enough for
 * support, and the message gathers missing items from all of them.
 */
namespace Telerik.WindowsPhone.VSX.TargetFrameworkDetection
{
    using System;
    using System.Linq;
    using System.Collections.Generic;

    internal class SupportedTargetFrameworksFilter
    {
        private const char MissingPrerequisitesDelimiter = ',';
        private const string ErrorMessageFormatString = "{0} installation(s) could not be detected. Please install {0}.";
        private const string AndReplaceString = " and";
        private readonly TargetFrameworkSupportedChecker[] targetFrameworks;

        public SupportedTargetFrameworksFilter(params TargetFrameworkSupportedChecker[] targetFrameworks)
        {
            this.targetFrameworks = targetFrameworks;
        }

        public IList<Version> GetSupportedTargetFrameworks()
        {
            // Prerequisites are checked anew on each call. Distinct drops a version that two
            // passing checkers both list.
            return this.targetFrameworks
                .Where(x => x.CheckPrerequisitesMet())
                .Select(x => x.TargetFramework)
                .Distinct()
                .ToList();
        }

        public bool IsTargetFrameworkSupported(Version projectTargetFramework)
        {
            return this.targetFrameworks.Any(x => x.TargetFramework == projectTargetFramework && x.CheckPrerequisitesMet());
        }

        public string GetNotSupportedTargetFrameworkMessage(Version projectTargetFramework)
        {
            var matchingTargetFrameworks = this.targetFrameworks
                .Where(x => x.TargetFramework == projectTargetFramework);
            // An unknown version, or one whose checkers report nothing missing, yields an empty
            // string rather than a message.
            if (matchingTargetFrameworks.Count() == 0)
            {
                return string.Empty;
            }

            var missingPrerequisites = matchingTargetFrameworks
                .SelectMany(x => x.GetMissingPrerequisites());
            if (missingPrerequisites.Count() == 0)
            {
                return string.Empty;
            }

            // Example: items A, B and C join to "A, B, C", which becomes "A, B and C". The message
            // then reads "A, B and C installation(s) could not be detected. Please install A, B
            // and C." A single item has no comma and is kept as it is.
            string missingPrerequisitesString = missingPrerequisites.Aggregate((x, y) => x + MissingPrerequisitesDelimiter + ' ' + y);
            if (missingPrerequisitesString.Contains(MissingPrerequisitesDelimiter))
            {
                missingPrerequisitesString = ReplaceLastDelimiterWithAnd(missingPrerequisitesString);
            }

            return string.Format(ErrorMessageFormatString, missingPrerequisitesString);
        }

        private string ReplaceLastDelimiterWithAnd(string message)
        {
            // Removes only the last comma and inserts " and" at its index, keeping the space that
            // follows: "A, B" becomes "A B" and then "A and B".
            int lastDelimiterIndex = message.LastIndexOf(MissingPrerequisitesDelimiter);
            string messageWithoutDelimiter = message.Remove(lastDelimiterIndex, 1);
            return messageWithoutDelimiter.Insert(lastDelimiterIndex, AndReplaceString);
        }
    }
}
