// Stand-in for Visual Studio's open solution (EnvDTE.Solution, EnvDTE80.Solution2) and its project list (EnvDTE.Projects): the projects the host
// opened or created from a template (HostTemplates.cs).
using System.Collections;
using System.Collections.Generic;

namespace VisualStudioHost
{
    public partial class HostSolution : EnvDTE.Solution, EnvDTE80.Solution2
    {
        private readonly VisualStudio dte;

        public HostSolution(VisualStudio dte, string fullName)
        {
            this.dte = dte;
            this.FullName = fullName;
            this.Projects = new HostProjects(this);
        }

        public List<HostProject> ProjectList { get; } = new List<HostProject>();

        public string FullName { get; }

        public EnvDTE.Projects Projects { get; }

        internal HostProject AddProject(string projectFullName)
        {
            var project = new HostProject(this.dte, projectFullName);
            this.ProjectList.Add(project);
            return project;
        }
    }

    public partial class HostProjects : EnvDTE.Projects
    {
        private readonly HostSolution solution;

        public HostProjects(HostSolution solution)
        {
            this.solution = solution;
        }

        public IEnumerator GetEnumerator() => this.solution.ProjectList.GetEnumerator();
    }
}
