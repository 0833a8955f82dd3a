// Stand-in for the designer framework's feature and model API (Microsoft.Windows.Design.Features, .Model): the
// feature attribute that ties an initializer to a control, the default initializer and the model item it receives.
using System;

namespace Microsoft.Windows.Design.Features
{
    /// <summary>Names a feature provider (such as a default initializer) that the designer creates for the control.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class FeatureAttribute : Attribute
    {
        public FeatureAttribute(Type featureProviderType)
        {
            this.FeatureProviderType = featureProviderType;
        }

        public Type FeatureProviderType { get; private set; }
    }
}

namespace Microsoft.Windows.Design.Model
{
    /// <summary>The designer's editable view of one element placed on the design surface.</summary>
    public abstract class ModelItem
    {
    }

    /// <summary>Sets the values a new control gets when it is placed from the toolbox; the designer's own defaults set none.</summary>
    public abstract class DefaultInitializer
    {
        public virtual void InitializeDefaults(ModelItem item)
        {
        }
    }
}
