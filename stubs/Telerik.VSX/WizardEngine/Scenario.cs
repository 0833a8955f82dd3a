// Stand-in for the extension framework's scenario definitions (Telerik.VSX.WizardEngine.Configuration): a scenario
// folder holds Scenario.xml, which lists the wizard's pages, their fields (controls) and the actions run at the end.
//   <Scenario>
//     <Page name="..." if="[!]Key" condition="TypeName">
//       <Field name="Key" editor="ControlType" default="Key" provides="Key,Key"> <Attribute name="" value=""/> <Arg .../> </Field>
//     </Page>
//     <Action type="ActionType" if="[!]Key" condition="TypeName"> <Arg name="Key" from="Key"/> <Arg name="Key" value="true" type="bool"/> </Action>
//   </Scenario>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Telerik.VSX.Internal;
using Telerik.WizardFramework;
using Telerik.WizardFramework.ScenarioDriven;

namespace Telerik.VSX.WizardEngine.Configuration
{
    /// <summary>A value handed to a control or an action: a constant, or the wizard value of another name.</summary>
    public class ArgInfo
    {
        public string Name { get; set; }

        public string From { get; set; }

        public object Value { get; set; }

        internal static List<ArgInfo> Read(XElement element)
        {
            return element.Elements("Arg").Select(a => new ArgInfo
            {
                Name = (string)a.Attribute("name"),
                From = (string)a.Attribute("from"),
                Value = a.Attribute("value") == null ? null : ConvertValue((string)a.Attribute("value"), (string)a.Attribute("type"))
            }).ToList();
        }

        private static object ConvertValue(string value, string type)
        {
            switch (type)
            {
                case "bool":
                    return bool.Parse(value);
                default:
                    return value;
            }
        }
    }

    /// <summary>Something shown or run only when its "if" value is true (or, with "!", false) and its condition type holds.</summary>
    public abstract class ConditionalInfo
    {
        public string If { get; set; }

        public string Condition { get; set; }

        public List<ArgInfo> Arguments { get; set; }

        /// <summary>All wizard values, overlaid with this item's arguments.</summary>
        public IPropertyDataDictionary GetArguments(IPropertyDataDictionary allPropertyValues)
        {
            var result = new PropertyDataDictionary(allPropertyValues);
            foreach (var arg in this.Arguments)
            {
                if (arg.From == null)
                {
                    result[arg.Name] = PropertyData.Create(arg.Value);
                }
                else if (allPropertyValues.ContainsKey(arg.From))
                {
                    result[arg.Name] = allPropertyValues[arg.From];
                }
            }

            return result;
        }

        public bool IsMet(IPropertyDataDictionary allPropertyValues)
        {
            var arguments = this.GetArguments(allPropertyValues);
            if (!string.IsNullOrEmpty(this.If))
            {
                bool negate = this.If.StartsWith("!");
                string key = this.If.TrimStart('!');
                PropertyData data;
                bool value = arguments.TryGetValue(key, out data) && data.Value != null && string.Equals(data.Value.ToString(), "true", StringComparison.OrdinalIgnoreCase);
                if (value == negate)
                {
                    return false;
                }
            }

            return string.IsNullOrEmpty(this.Condition) || CheckCondition(TypeResolver.Instance.Resolve(this.Condition), arguments);
        }

        /// <summary>A condition type either takes the values in its constructor and has Check(), or has Check(values).</summary>
        private static bool CheckCondition(Type conditionType, IPropertyDataDictionary arguments)
        {
            var withValues = conditionType.GetConstructor(new[] { typeof(IPropertyDataDictionary) });
            if (withValues != null)
            {
                var condition = withValues.Invoke(new object[] { arguments });
                return (bool)conditionType.GetMethod("Check", Type.EmptyTypes).Invoke(condition, null);
            }

            var instance = Activator.CreateInstance(conditionType);
            return (bool)conditionType.GetMethod("Check", new[] { typeof(IPropertyDataDictionary) }).Invoke(instance, new object[] { arguments });
        }
    }

    public class EditorInfo
    {
        public string TypeName { get; set; }

        public IDictionary<string, string> CustomAttributes { get; set; }
    }

    /// <summary>A page field: the control (editor) that supplies the values named by Provides (by default its own name).</summary>
    public class FieldInfo : ConditionalInfo
    {
        public string Name { get; set; }

        public EditorInfo Editor { get; set; }

        /// <summary>The name of the wizard value that preselects the control's value.</summary>
        public string DefaultValueKey { get; set; }

        public List<string> Provides { get; set; }

        internal static FieldInfo Read(XElement element)
        {
            var field = new FieldInfo
            {
                Name = (string)element.Attribute("name"),
                DefaultValueKey = (string)element.Attribute("default"),
                Editor = new EditorInfo
                {
                    TypeName = (string)element.Attribute("editor"),
                    CustomAttributes = element.Elements("Attribute").ToDictionary(a => (string)a.Attribute("name"), a => (string)a.Attribute("value"))
                }
            };
            string provides = (string)element.Attribute("provides");
            field.Provides = provides == null ? new List<string> { field.Name } : provides.Split(',').Select(p => p.Trim()).ToList();
            field.ReadConditionalFrom(element);
            return field;
        }
    }

    public class PageInfo : ConditionalInfo
    {
        public string Name { get; set; }

        public List<FieldInfo> Fields { get; set; }
    }

    public class ActionInfo : ConditionalInfo
    {
        public string TypeName { get; set; }
    }

    public class ScenarioDef : IScenarioDef
    {
        public const string ScenarioFileName = "Scenario.xml";

        public string BaseFolderPath { get; private set; }

        public IList<PageInfo> Pages { get; private set; }

        public IList<ActionInfo> Actions { get; private set; }

        public static ScenarioDef Load(string folder)
        {
            var root = XDocument.Load(Path.Combine(folder, ScenarioFileName)).Root;
            var scenario = new ScenarioDef
            {
                BaseFolderPath = folder,
                Pages = root.Elements("Page").Select(p =>
                {
                    var page = new PageInfo { Name = (string)p.Attribute("name"), Fields = p.Elements("Field").Select(FieldInfo.Read).ToList() };
                    page.ReadConditionalFrom(p);
                    return page;
                }).ToList(),
                Actions = root.Elements("Action").Select(a =>
                {
                    var action = new ActionInfo { TypeName = (string)a.Attribute("type") };
                    action.ReadConditionalFrom(a);
                    return action;
                }).ToList()
            };
            return scenario;
        }
    }

    internal static class ConditionalReader
    {
        internal static void ReadConditionalFrom(this ConditionalInfo info, XElement element)
        {
            info.If = (string)element.Attribute("if");
            info.Condition = (string)element.Attribute("condition");
            info.Arguments = ArgInfo.Read(element);
        }
    }
}
