/*
 * Builds the designer attribute table for the cloud controls. For each control it adds toolbox
 * visibility, a default property or event where one is set, and a Common category plus a
 * description for selected properties. AddAttributes calls one registration method per control,
 * and each method adds a callback for its control type to the builder. The overrides hand the base
 * class the target assembly and the type lists kept in CoreTypes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Windows.Design.Metadata;
using System.ComponentModel;
using Microsoft.Windows.Design;
using Telerik.Windows.Controls.Design.Common;
using System.Reflection;
using System.Linq;

namespace Telerik.Windows.Controls.Cloud.Design
{
    public class MetadataRegistration : MetadataRegistrationBase
    {
        protected override Assembly TargetAssembly
        {
            get
            {
                // All category paths and the XML resource name derive from this assembly's name
                // and version.
                return typeof(RadCloudLogin).Assembly;
            }
        }

        /// <summary>
        /// Each Register call only adds a callback for its own type, so the order of these calls
        /// does not matter. A control with no call here gets no toolbox or default attributes from
        /// this class.
        /// </summary>
        protected override void AddAttributes(AttributeTableBuilder builder)
        {
            this.RegisterCloudLoginMetadata(builder);
            this.RegisterCloudRegistrationMetadata(builder);
            this.RegisterCloudDataFormMetadata(builder);
            this.RegisterCloudJumpListMetadata(builder);
            this.RegisterCloudPictureGalleryMetadata(builder);
            this.RegisterCloudPictureUploadMetadata(builder);
            this.RegisterCloudSettingsControlMetadata(builder);
            this.RegisterCloudCalendarMetadata(builder);

            this.HideControlsFromToolbox(builder);
        }

        private void HideControlsFromToolbox(AttributeTableBuilder builder)
        {
          
        }

        /// <summary>
        /// The list is empty, so no type is returned for the control parts group.
        /// </summary>
        protected override IEnumerable<Type> GetControlPartTypes()
        {
            return CoreTypes.ControlPartTypes;
        }

        /// <summary>
        /// Returns the eight controls listed in CoreTypes, which are the same types that the
        /// callbacks below configure.
        /// </summary>
        protected override IEnumerable<Type> GetControlTypes()
        {
            return CoreTypes.ControlTypes;
        }

        private void RegisterCloudCalendarMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(
                  typeof(RadCloudCalendar),
                  b =>
                  {
                      // The event name is a string and is not checked against the type. Renaming
                      // the event silently breaks this default.
                      b.AddCustomAttributes(ToolboxBrowsableAttribute.Yes, new DefaultEventAttribute("Success"));
                  });
        }

        private void RegisterCloudDataFormMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(
                  typeof(RadCloudDataForm),
                  b =>
                  {
                      // The data form gets only toolbox visibility and a default event. None of
                      // its properties get a category or description.
                      b.AddCustomAttributes(ToolboxBrowsableAttribute.Yes, new DefaultEventAttribute("Success"));
                  });
        }

        private void RegisterCloudJumpListMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(
                typeof(RadCloudJumpList),
                b =>
                {
                    // The default property names are plain strings, so they must match the
                    // property names declared on the control.
                    b.AddCustomAttributes(
                        ToolboxBrowsableAttribute.Yes,
                        new DefaultPropertyAttribute("ItemsType"));

                    // Property-level attributes are added by property name. Each named property is
                    // placed in the Common category with a description that property tools can
                    // show.
                    b.AddCustomAttributes(
                        "ItemsType",
                        new Attribute[] { Categories.CommonAttribute,
                         new DescriptionAttribute("Gets or sets the type of the items used by this RadCloudJumpList.") });

                    b.AddCustomAttributes(
                        "ItemsFilter",
                        new Attribute[] { Categories.CommonAttribute,
                            new DescriptionAttribute("Gets or sets a filter for choosing what items will be used by this RadCloudJumpList.") });

                    b.AddCustomAttributes(
                        "Sorting",
                        new Attribute[] { Categories.CommonAttribute,
                         new DescriptionAttribute("Gets or sets the type of sorting of the items used by this RadCloudJumpList") });

                    b.AddCustomAttributes(
                     "CurrentUserOnly",
                     new Attribute[] { Categories.CommonAttribute, 
                         new DescriptionAttribute("Gets or sets a property which specifies if the list should be populated with items created from the current user only. Used only if the ItemsFilter is not set.") });
                });
        }

        private void RegisterCloudLoginMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(
                typeof(RadCloudLogin),
                b =>
                {
                    // One call sets toolbox visibility, the default property and the default event
                    // together, because AddCustomAttributes accepts any number of attributes.
                    b.AddCustomAttributes(
                        ToolboxBrowsableAttribute.Yes,
                        new DefaultPropertyAttribute("CustomContent"),
                        new DefaultEventAttribute("LoggingIn"));

                    // The four login properties below get the same Common category. They differ
                    // only in their description text.
                    b.AddCustomAttributes(
                        "CustomContent", 
                        new Attribute[] { Categories.CommonAttribute, 
                            new DescriptionAttribute("Gets or sets the content object displayed in the custom content portion of the RadCloudLogin.") });

                    b.AddCustomAttributes(
                     "CustomContentTemplate",
                     new Attribute[] { Categories.CommonAttribute, 
                         new DescriptionAttribute("Gets or sets the DataTemplate that defines the visual appearance of the object set to the CustomContent.") });

                    b.AddCustomAttributes(
                     "SuccessNavigationUri",
                     new Attribute[] { Categories.CommonAttribute, 
                         new DescriptionAttribute("Gets or sets an instance of the Uri class that points to the page where the login control will navigate to in case of successful login.") });

                    b.AddCustomAttributes(
                    "RegisterNavigationUri",
                    new Attribute[] { Categories.CommonAttribute, 
                         new DescriptionAttribute("Gets or sets the URI of the new user registration page.") });
                });
        }

        private void RegisterCloudPictureGalleryMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(
                typeof(RadCloudPictureGallery),
                b =>
                {
                    b.AddCustomAttributes(
                        ToolboxBrowsableAttribute.Yes,
                        new DefaultPropertyAttribute("PictureContentType"));

                    // The requirement that the type inherit from Picture is stated only in the
                    // description text. Nothing in this class checks it.
                    b.AddCustomAttributes(
                        "PictureContentType", 
                        new Attribute[] { Categories.CommonAttribute, 
                            new DescriptionAttribute("Gets or sets the CLR type that corresponds to an Everlive content type for managing the pictures. This type must inherit from the Picture class.") });
                });
        }

        private void RegisterCloudPictureUploadMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(
                typeof(RadCloudPictureUpload),
                b =>
                {
                    // The default property and default event named here match the PictureInstance
                    // property and PictureUploaded event declared on RadCloudPictureUpload. The
                    // control's PictureUploadFailed event gets no attribute.
                    b.AddCustomAttributes(
                        ToolboxBrowsableAttribute.Yes,
                        new DefaultPropertyAttribute("PictureInstance"),
                        new DefaultEventAttribute("PictureUploaded"));

                    b.AddCustomAttributes(
                        "PictureInstance", 
                        new Attribute[] { Categories.CommonAttribute, 
                            new DescriptionAttribute("Gets or sets the CLR type describing the Everlive content type used for managing pictures. The Type must inherit from the Picture class.") });

                    // At run time the control falls back to the current provider's pictures type
                    // when this property is null.
                    b.AddCustomAttributes(
                        "PictureInstanceType", 
                        new Attribute[] { Categories.CommonAttribute, 
                            new DescriptionAttribute("Gets or sets the Type describing the Everlive content type used to manage pictures.") });

                });
        }

        private void RegisterCloudRegistrationMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(
                typeof(RadCloudRegistration),
                b =>
                {
                    // UserInfoType is both the default property and the only property of the
                    // registration control that is given a category and description.
                    b.AddCustomAttributes(
                        ToolboxBrowsableAttribute.Yes,
                        new DefaultPropertyAttribute("UserInfoType"));

                    b.AddCustomAttributes(
                        "UserInfoType", 
                        new Attribute[] { Categories.CommonAttribute, 
                            new DescriptionAttribute("Gets or sets the type of the user info.") });
                });
        }

        private void RegisterCloudSettingsControlMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(
                typeof(RadCloudSettingsControl),
                b =>
                {
                    // Only toolbox visibility is set. No default property, default event or
                    // descriptions are added for this control.
                    b.AddCustomAttributes(
                        ToolboxBrowsableAttribute.Yes);
                });
        }
    }
}
