/*
 * Chooses which view engines a project can use and which one to default to. MVC 5 offers Razor
 * only, so both default methods return it at once. For other versions, project items are scanned
 * recursively through physical folders. Razor is chosen if any .cshtml or .vbhtml file exists, or
 * if no view files of either kind exist; otherwise Aspx is chosen. The editor-templates variant
 * scans only Views\Shared\EditorTemplates when that folder is found, and falls back to the whole
 * project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.Helpers
{
	class ViewEngineHelper
	{
		public static IList<ViewEngine> GetAvailableViewEngines(TargetMvcVersion targetMVC)
		{
			// Any other value, including None, Mvc3 or Mvc4, gets both engines.
			if (targetMVC == TargetMvcVersion.Mvc5)
			{
				return new ViewEngine[] { ViewEngine.Razor };
			}

			// The css styles for ASP.NET MVC3 or 4 work both for the Webforms and Razor.
			return new ViewEngine[] { ViewEngine.Razor, ViewEngine.Aspx };
		}

		public static ViewEngine GetDefaultViewEngine(ProjectWrap project)
		{
			IList<ViewEngine> viewEngines = GetAvailableViewEngines(project.GetMvcVersion());
			if (viewEngines.Count == 1)
			{
				return viewEngines[0];
			}

			return GetDefaultViewEnginePrivate(project.DteProject.ProjectItems);
		}

		public static ViewEngine GetDefaultEditorTemplatesViewEngine(ProjectWrap project)
		{
			IList<ViewEngine> viewEngines = GetAvailableViewEngines(project.GetMvcVersion());
			if (viewEngines.Count == 1)
			{
				return viewEngines[0];
			}

			ProjectFileLocator fileLocator = new ProjectFileLocator(project);
			// The path is relative to the project; when no item is returned, the scan covers the
			// whole project instead.
			ProjectItem viewsSharedEditorTemplatesFolder = fileLocator.GetProjectItemForPath(@"Views\Shared\EditorTemplates");
			if (viewsSharedEditorTemplatesFolder != null)
			{
				return GetDefaultViewEngine(viewsSharedEditorTemplatesFolder.ProjectItems);
			}

			return GetDefaultViewEnginePrivate(project.DteProject.ProjectItems);
		}

		private static ViewEngine GetDefaultViewEnginePrivate(ProjectItems projectItems)
		{
			bool hasRazorViews = false;
			bool hasWebFormsViews = false;

			// get view types
			GetViewTypes(projectItems, ref hasRazorViews, ref hasWebFormsViews);

			// determine default view engine
			if (hasRazorViews || (!hasRazorViews && !hasWebFormsViews))
			{
				// Example: a project with only .aspx files gives Aspx; with both kinds, or with
				// neither, it gives Razor.
				return ViewEngine.Razor;
			}

			return ViewEngine.Aspx;
		}

		private static ViewEngine GetDefaultViewEngine(ProjectItems projectItems)
		{
			bool hasRazorViews = false;
			bool hasWebFormsViews = false;

			// get view types
			GetViewTypes(projectItems, ref hasRazorViews, ref hasWebFormsViews);

			// determine default view engine
			if (hasRazorViews || (!hasRazorViews && !hasWebFormsViews))
			{
				return ViewEngine.Razor;
			}

			return ViewEngine.Aspx;
		}

		private static void GetViewTypes(ProjectItems projectItems, ref bool hasRazorViews, ref bool hasWebFormsViews)
		{
			foreach (ProjectItem projectItem in projectItems)
			{
				// is a physical file
				if (projectItem.Kind == Constants.vsProjectItemKindPhysicalFile)
				{
					// The extension comes from the item's FullPath property; a value that is not a
					// string yields null, which matches neither engine.
					string extension = Path.GetExtension(projectItem.Properties.Item("FullPath").Value as string);

					if (!hasRazorViews && IsRazorView(extension))
						hasRazorViews = true;

					if (!hasWebFormsViews && IsWebFormsView(extension))
						hasWebFormsViews = true;
				}

				// physical folder
				if (projectItem.Kind == Constants.vsProjectItemKindPhysicalFolder)
				{
					// The recursion shares the same ref flags, so a find in a subfolder is seen by
					// the caller and can end its loop early.
					GetViewTypes(projectItem.ProjectItems, ref hasRazorViews, ref hasWebFormsViews);
				}

				if (hasRazorViews && hasWebFormsViews)
				{
					// Once both kinds are found the result can no longer change, so the scan
					// stops.
					break;
				}
			}
		}

		private static bool IsRazorView(string extension)
		{
			// Case is ignored, so .CSHTML also counts.
			return string.Equals(extension, ".cshtml", StringComparison.InvariantCultureIgnoreCase) || string.Equals(extension, ".vbhtml", StringComparison.InvariantCultureIgnoreCase);
		}

		private static bool IsWebFormsView(string extension)
		{
			return string.Equals(extension, ".aspx", StringComparison.InvariantCultureIgnoreCase) || string.Equals(extension, ".ascx", StringComparison.InvariantCultureIgnoreCase);
		}

	}
}
