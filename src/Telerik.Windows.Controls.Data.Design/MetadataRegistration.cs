/*
 * Supplies Visual Studio designer metadata for the assembly that holds RadJumpList by overriding
 * hooks of MetadataRegistrationBase. AddAttributes fills the AttributeTableBuilder it is given. It
 * first registers a deferred callback that tags named RadJumpList properties with a category, an
 * ordering token and a description. It then marks the two group picker types as hidden from the
 * toolbox. The other overrides hand the target assembly and the control and control-part type
 * lists back to the base class. No fields are kept: every method works only on the builder passed
 * in or on values read from other types.
 */
using System;
using System.Reflection;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Metadata;
using Telerik.Windows.Controls.Design.Common;
using System.Collections.Generic;
using Microsoft.Windows.Design.PropertyEditing;
using System.ComponentModel;

namespace Telerik.Windows.Controls.Data.Design
{
    /// <summary>
    /// Registers design-time metadata for the Data components
    /// </summary>
    public class MetadataRegistration : MetadataRegistrationBase
    {

        /// <summary>
        /// The assembly is found through a type it contains rather than by name, so it always
        /// matches the assembly RadJumpList is compiled into.
        /// </summary>
        protected override Assembly TargetAssembly
        {
            get
            {
                return typeof(Telerik.Windows.Controls.RadJumpList).Assembly;
            }
        }

        /// <summary>
        /// Each helper only adds entries to the builder and returns nothing, so more registrations
        /// can be added here as further calls.
        /// </summary>
        protected override void AddAttributes(AttributeTableBuilder builder)
        {
            this.RegisterJumpListMetadata(builder);
            // The jump list callback and the toolbox hiding touch different types, so neither call
            // depends on the other having run first.
            this.HideControlsFromToolbox(builder);
        }

        /// <summary>
        /// Each type gets its own AddCustomAttributes call carrying ToolboxBrowsableAttribute.No,
        /// which keeps the group picker and its item out of the designer toolbox.
        /// </summary>
        private void HideControlsFromToolbox(AttributeTableBuilder builder)
        {
            builder.AddCustomAttributes(
                typeof(Telerik.Windows.Controls.JumpList.JumpListGroupPicker),
                new Attribute[] { ToolboxBrowsableAttribute.No });

            builder.AddCustomAttributes(
                typeof(Telerik.Windows.Controls.JumpList.JumpListGroupPickerItem),
                new Attribute[] { ToolboxBrowsableAttribute.No });
        }

        /// <summary>
        /// Passed straight through from CoreTypes, so a type added there is picked up without any
        /// change to this class.
        /// </summary>
        protected override IEnumerable<Type> GetControlPartTypes()
        {
            return CoreTypes.ControlPartTypes;
        }

        protected override IEnumerable<Type> GetControlTypes()
        {
            return CoreTypes.ControlTypes;
        }

        /// <summary>
        /// AddCallback defers building these attributes until the designer asks for RadJumpList
        /// metadata, instead of creating them when the table is built.
        /// </summary>
        private void RegisterJumpListMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(
                typeof(Telerik.Windows.Controls.RadJumpList),
                b =>
                {
                    // Members are named by string, so the compiler does not check them, and
                    // renaming a RadJumpList property needs the same rename here. Each entry pairs
                    // three things: a category attribute from Categories, an order token created
                    // before PropertyOrder.Early, and the text shown as the property's
                    // description. The order token sorts the property ahead of those that use
                    // Early.
                    b.AddCustomAttributes("IsGroupPickerEnabled",
                        Telerik.Windows.Controls.Design.Common.Categories.BehaviorAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets a boolean value determining whether the group picker panel can be shown by tapping on a group's header."));
                    // IsGroupPickerOpen goes under Common while IsGroupPickerEnabled goes under
                    // Behavior, so the two picker flags appear in different categories.
                    b.AddCustomAttributes("IsGroupPickerOpen",
                        Telerik.Windows.Controls.Design.Common.Categories.CommonAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets a boolean value determining whether the group picker window is currently opened."));
                    b.AddCustomAttributes("GroupPickerItemsPanel",
                        Telerik.Windows.Controls.Design.Common.Categories.CommonAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the group picker panel."));
                    // The open and close animations share the Behavior category with
                    // IsGroupPickerEnabled.
                    b.AddCustomAttributes("GroupPickerOpenAnimation",
                        Telerik.Windows.Controls.Design.Common.Categories.BehaviorAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the animation used to display the group picker."));
                    b.AddCustomAttributes("GroupPickerCloseAnimation",
                        Telerik.Windows.Controls.Design.Common.Categories.BehaviorAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the animation used to hide the group picker."));
                    // The item template and its template selector sit together under Appearance.
                    b.AddCustomAttributes("GroupPickerItemTemplate",
                        Telerik.Windows.Controls.Design.Common.Categories.AppearanceAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the template used to define the visual appearance of the group picker."));
                    b.AddCustomAttributes("GroupPickerItemTemplateSelector",
                        Telerik.Windows.Controls.Design.Common.Categories.AppearanceAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the template selector used to select a template for a group displayed in the group picker panel."));
                    b.AddCustomAttributes("GroupHeaderTemplateSelector",
                        Telerik.Windows.Controls.Design.Common.Categories.AppearanceAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the template selector used to select template for a group's header."));
                    // Listed under Common, alongside GroupPickerItemsPanel and the descriptor
                    // collections.
                    b.AddCustomAttributes("GroupPickerItemsSource",
                        Telerik.Windows.Controls.Design.Common.Categories.CommonAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets a used-defined collection of items to be displayed within the group picker. It this collection is specified, the user is responsible for handling the GroupPickerItemTap event."));
                    b.AddCustomAttributes("Footer",
                        Telerik.Windows.Controls.Design.Common.Categories.AppearanceAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the footer, displayed at the bottom part of the control."));
                    b.AddCustomAttributes("Header",
                        Telerik.Windows.Controls.Design.Common.Categories.AppearanceAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the header, displayed at the top part of the control."));
                    // Header and Footer are registered under Appearance, but HeaderTemplate and
                    // FooterTemplate are under Common, so each content property and its template
                    // show in different categories.
                    b.AddCustomAttributes("HeaderTemplate",
                        Telerik.Windows.Controls.Design.Common.Categories.CommonAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the template used to define the visual appearance of the header."));
                    b.AddCustomAttributes("FooterTemplate",
                        Telerik.Windows.Controls.Design.Common.Categories.CommonAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the template used to define the visual appearance of the footer."));
                    // GroupHeader, its template, its style and its template selector are all
                    // Appearance, so the group header settings are grouped in one category.
                    b.AddCustomAttributes("GroupHeader",
                        Telerik.Windows.Controls.Design.Common.Categories.AppearanceAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the header of each data group displayed in the control."));
                    b.AddCustomAttributes("GroupHeaderTemplate",
                        Telerik.Windows.Controls.Design.Common.Categories.AppearanceAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the template used to define the visual appearance of a group's header."));
                    b.AddCustomAttributes("GroupHeaderStyle",
                        Telerik.Windows.Controls.Design.Common.Categories.AppearanceAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the style instance to be applied to group headers."));
                    b.AddCustomAttributes("GroupPickerItemStyle",
                        Telerik.Windows.Controls.Design.Common.Categories.AppearanceAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the style instance to be applied to the group picker items."));
                    // The three descriptor collections share the Common category and differ only
                    // in their description text.
                    b.AddCustomAttributes("GroupDescriptors",
                        Telerik.Windows.Controls.Design.Common.Categories.CommonAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets a collection holding the group descriptors."));
                    b.AddCustomAttributes("SortDescriptors",
                        Telerik.Windows.Controls.Design.Common.Categories.CommonAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets a collection holding the sort descriptors."));
                    // This is the last entry in the callback. A new RadJumpList property can be
                    // registered as another call with the same category, order token and
                    // description pattern.
                    b.AddCustomAttributes("FilterDescriptors",
                        Telerik.Windows.Controls.Design.Common.Categories.CommonAttribute,
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets a collection holding the filter descriptors."));
                });
        }
    }
}
