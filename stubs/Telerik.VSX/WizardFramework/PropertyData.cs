// Stand-in for the extension framework's wizard property model (Telerik.WizardFramework): named values that the
// pre-wizard data, the page controls and the actions share.
using System;
using System.Collections.Generic;

namespace Telerik.WizardFramework
{
    public class PropertyData
    {
        public object Value { get; set; }

        public static PropertyData Create(object value)
        {
            return new PropertyData { Value = value };
        }
    }

    public interface IPropertyDataDictionary : IDictionary<string, PropertyData>
    {
    }

    public class PropertyDataDictionary : Dictionary<string, PropertyData>, IPropertyDataDictionary
    {
        public PropertyDataDictionary()
        {
        }

        public PropertyDataDictionary(IDictionary<string, PropertyData> source)
            : base(source)
        {
        }
    }

    public static class Dispatcher
    {
        /// <summary>Copies every entry of source into target, replacing entries of the same key; a null source adds nothing.</summary>
        public static void MergePropertyData(IPropertyDataDictionary target, IPropertyDataDictionary source)
        {
            if (source == null)
            {
                return;
            }

            foreach (var pair in source)
            {
                target[pair.Key] = pair.Value;
            }
        }
    }
}

namespace Telerik.WizardFramework.ScenarioDriven
{
    using System.Collections.Generic;

    public interface IWizardControlModel
    {
    }

    public interface IWizardControlUI
    {
    }

    /// <summary>A control that asks the wizard to re-initialise the controls that depend on its values.</summary>
    public interface ISyncInitiator
    {
        event EventHandler SyncNeeded;
    }

    /// <summary>A scenario read from a folder: its pages of controls and the actions that run when the wizard finishes.</summary>
    public interface IScenarioDef
    {
        string BaseFolderPath { get; }

        IList<Telerik.VSX.WizardEngine.Configuration.PageInfo> Pages { get; }

        IList<Telerik.VSX.WizardEngine.Configuration.ActionInfo> Actions { get; }
    }
}

namespace Telerik.WizardEngine.Helpers
{
    using System.ComponentModel;

    public static class EventHelper
    {
        public static void RaiseEvent(Telerik.VSX.WizardEngine.Controls.WizardControlBase sender, object eventKey)
        {
            var handler = sender.Events[eventKey] as EventHandler;
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }
    }
}
