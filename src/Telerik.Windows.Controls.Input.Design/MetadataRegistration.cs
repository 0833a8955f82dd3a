/*
 * Supplies design-time metadata for the input controls to the Microsoft.Windows.Design designer
 * framework through an AttributeTableBuilder. AddAttributes is the entry that fills the builder.
 * It calls one Register method per control in a fixed sequence, then HideControlsFromToolbox. Each
 * of those methods only queues a callback with AddCallback, so the attributes for a type are built
 * later, when the designer asks for that type's metadata. Controls a user places by hand are
 * marked toolbox-browsable and given default and binding properties, categories, property order,
 * display names and descriptions. Helper and item types are only marked as not browsable in the
 * toolbox, while TargetAssembly and the two type-list overrides name the assembly and the control
 * and part type lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using Telerik.Windows.Controls.Design.Common;
using Telerik.Windows.Controls.DataForm;
using Telerik.Windows.Controls.LoopingList;

namespace Telerik.Windows.Controls.Input.Design
{
    /// <summary>
    /// The visual editors's metadata registration.
    /// </summary>
    public class MetadataRegistration : MetadataRegistrationBase
    {
        /// <summary>
        /// Gets the assembly that provides the types configured by this class.
        /// </summary>
        /// <value>The target assembly.</value>
        protected override Assembly TargetAssembly
        {
            // Takes the assembly from RadCalendar's Type, so the target is whichever assembly
            // holds RadCalendar. If that control moved to a different assembly, the target would
            // move with it.
            get
            {
                return typeof(RadCalendar).Assembly;
            }
        }
        /// <summary>
        /// Adds the metadata.
        /// </summary>
        /// <param name="builder">The metadata table to append to.</param>
        protected override void AddAttributes(AttributeTableBuilder builder)
        {
            // Each Register call only queues a callback keyed by one control type, and no
            // attributes are created during this method. The nine control types used by these
            // calls are all different, so each visible control receives its attributes from
            // exactly one callback in this class.
            this.RegisterDateTimePickerMetadata(builder);
            this.RegisterDateTimeSelectorMetadata(builder);
            this.RegisterNumericUpDownMetadata(builder);
            this.RegisterListPickerMetadata(builder);
            this.RegisterCalendarMetadata(builder);
            this.RegisterAutoCompleteBoxMetadata(builder);
            this.RegisterRatingMetadata(builder);
            this.RegisterDataFormMetadata(builder);
            this.RegisterTimeSpanPickerMetadata(builder);

            // Runs after the visible controls are queued. The fifteen types it hides are all
            // different from the nine types above, so no type is given both
            // ToolboxBrowsableAttribute.Yes and ToolboxBrowsableAttribute.No by this class.
            this.HideControlsFromToolbox(builder);
        }
        /// <summary>
        /// Queues one callback per helper type, and each callback adds only
        /// ToolboxBrowsableAttribute.No, so the type is not offered as a toolbox item. Types are
        /// listed one by one, so a new type in the target assembly that should stay out of the
        /// toolbox needs its own line here.
        /// </summary>
        private void HideControlsFromToolbox(AttributeTableBuilder builder)
        {
            // Each hidden type gets its own deferred callback in the same way as the visible
            // controls, so nothing is built for it until the designer requests that type's
            // metadata.
            builder.AddCallback(typeof(LoopingPanel), b => b.AddCustomAttributes(ToolboxBrowsableAttribute.No));
            builder.AddCallback(typeof(DataField), b => b.AddCustomAttributes(ToolboxBrowsableAttribute.No));
            builder.AddCallback(typeof(DateTimeList), b => b.AddCustomAttributes(ToolboxBrowsableAttribute.No));
            builder.AddCallback(typeof(DateTimeListItem), b => b.AddCustomAttributes(ToolboxBrowsableAttribute.No));
            builder.AddCallback(typeof(RadRatingItem), b => b.AddCustomAttributes(ToolboxBrowsableAttribute.No));
            builder.AddCallback(typeof(RadListPickerItem), b => b.AddCustomAttributes(ToolboxBrowsableAttribute.No));
            builder.AddCallback(typeof(AutoCompleteBoxWindow), b => b.AddCustomAttributes(ToolboxBrowsableAttribute.No));
            // This entry and several below use fully qualified names, while the other entries
            // resolve through the using directives at the top of the file.
            builder.AddCallback(typeof(Telerik.Windows.Controls.AutoCompleteTextBox.AutoCompleteItemsControl), b => b.AddCustomAttributes(ToolboxBrowsableAttribute.No));
            builder.AddCallback(typeof(Telerik.Windows.Controls.AutoCompleteTextBox.AutoCompleteItem), b => b.AddCustomAttributes(ToolboxBrowsableAttribute.No));
            builder.AddCallback(typeof(DataFieldGroup), b => b.AddCustomAttributes(ToolboxBrowsableAttribute.No));
            builder.AddCallback(typeof(Telerik.Windows.Controls.TimeSpanPicker.TimeSpanLoopingList), b => b.AddCustomAttributes(ToolboxBrowsableAttribute.No));
            builder.AddCallback(typeof(Telerik.Windows.Controls.DataForm.DataFormField), b => b.AddCustomAttributes(ToolboxBrowsableAttribute.No));
            builder.AddCallback(typeof(Telerik.Windows.Controls.Calendar.CalendarButton), b => b.AddCustomAttributes(ToolboxBrowsableAttribute.No));
            builder.AddCallback(typeof(ValuePickerControl), b => b.AddCustomAttributes(ToolboxBrowsableAttribute.No));
            builder.AddCallback(typeof(TimeSpanListItem), b => b.AddCustomAttributes(ToolboxBrowsableAttribute.No));
        }

        /// <summary>
        /// Returns the sequence held in CoreTypes.ControlPartTypes as it is; this override neither
        /// adds to it nor filters it.
        /// </summary>
        protected override IEnumerable<Type> GetControlPartTypes()
        {
            return CoreTypes.ControlPartTypes;
        }

        /// <summary>
        /// Returns CoreTypes.ControlTypes unchanged, in the same way as the part-type override
        /// above.
        /// </summary>
        protected override IEnumerable<Type> GetControlTypes()
        {
            return CoreTypes.ControlTypes;
        }

        /// <summary>
        /// Queues the metadata for RadNumericUpDown. Every property registered here gets four
        /// things: a category, a display name equal to its own member name, an order created before
        /// PropertyOrder.Early so it sorts ahead of properties ordered Early, and a description for
        /// the property inspector.
        /// </summary>
        private void RegisterNumericUpDownMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(typeof(RadNumericUpDown),
                b =>
                {
                    // The overload without a member name attaches these attributes to the
                    // RadNumericUpDown type itself. Value becomes both the default property and
                    // the default binding property, and FeatureAttribute attaches
                    // NumericUpDownInitializer as a feature provider for the designer to use with
                    // this type.
                    b.AddCustomAttributes(ToolboxBrowsableAttribute.Yes,
                        new DefaultPropertyAttribute("Value"),
                        new FeatureAttribute(typeof(NumericUpDownInitializer)),
                        new DefaultBindingPropertyAttribute("Value"));

                    // The first argument is the member name as a plain string, and the compiler
                    // does not check it against the control. Renaming the property on
                    // RadNumericUpDown therefore needs the same rename here, or this metadata no
                    // longer reaches the property.
                    b.AddCustomAttributes("Value", Categories.CommonAttribute,
                        new DisplayNameAttribute("Value"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines the value of the RadNumericUpDown control."));


                    b.AddCustomAttributes("Header", Categories.CommonAttribute,
                        new DisplayNameAttribute("Header"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property defines a header text displayed on the control to describe the meaning of the exposed values."));

                    b.AddCustomAttributes("Change", Categories.CommonAttribute,
                        new DisplayNameAttribute("Change"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property defines the amount which will be used when incrementing/decrementing the currently selected value in the control."));

                    b.AddCustomAttributes("MinValue", Categories.CommonAttribute,
                        new DisplayNameAttribute("MinValue"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines the minimum allowed value of the RadNumericUpDown control, i.e. values smaller than this value cannot be selected in the control."));

                    b.AddCustomAttributes("MaxValue", Categories.CommonAttribute,
                        new DisplayNameAttribute("MaxValue"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines the maximum allowed value of the RadNumericUpDown control, i.e. values greater than this value cannot be selected in the control."));

                    // IsReadOnly is placed in the behavior category, unlike the value, range,
                    // format and repeat properties around it, which all go in the common category.
                    b.AddCustomAttributes("IsReadOnly", Categories.BehaviorAttribute,
                        new DisplayNameAttribute("IsReadOnly"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines whether the end user can change the value of the control. If this property is set to true, the user will not be able to select a new value."));

                    b.AddCustomAttributes("ValueString", Categories.CommonAttribute,
                        new DisplayNameAttribute("ValueString"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property returns a string representation of the current value formatted according to the control settings."));

                    b.AddCustomAttributes("ValueFormat", Categories.CommonAttribute,
                        new DisplayNameAttribute("ValueFormat"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property defines a format string used to display the currently selected value in the control."));

                    // InitialRepeatInterval, MinimumRepeatInterval and RepeatIntervalDecrementStep
                    // are registered as three separate properties with the same category and
                    // order. Their descriptions refer to one another, so renaming one means
                    // updating the description text of the others as well.
                    b.AddCustomAttributes("InitialRepeatInterval", Categories.CommonAttribute,
                        new DisplayNameAttribute("InitialRepeatInterval"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines the time interval (in milliseconds) in which the value in the control will be updated when one of the repeat buttons is hold."));

                    b.AddCustomAttributes("MinimumRepeatInterval", Categories.CommonAttribute,
                        new DisplayNameAttribute("MinimumRepeatInterval"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines the minimum time interval (in milliseconds) in which the value in the control will be updated when one of the repeat buttons is hold."));

                    b.AddCustomAttributes("RepeatIntervalDecrementStep", Categories.CommonAttribute,
                        new DisplayNameAttribute("RepeatIntervalDecrementStep"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property defines a step (in milliseconds) which will be used to eventually decrement the InitialRepeatInterval to the MinimumRepeatInterval when one of the repeat buttons is pressed."));
                });
        }

        private void RegisterRatingMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(typeof(RadRating),
                b =>
                {
                    b.AddCustomAttributes(ToolboxBrowsableAttribute.Yes,
                        new DefaultPropertyAttribute("Value"),
                        new DefaultBindingPropertyAttribute("Value"));

                    b.AddCustomAttributes("Value", Categories.CommonAttribute,
                        new DisplayNameAttribute("Value"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines the value of the RadRating control."));

                    b.AddCustomAttributes("AutoGeneratedItemsCount", Categories.CommonAttribute,
                        new DisplayNameAttribute("AutoGeneratedItemsCount"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the count of visual items that are created for rating. Can not be used when rating items are added manually."));

                    b.AddCustomAttributes("IsReadOnly", Categories.BehaviorAttribute,
                       new DisplayNameAttribute("IsReadOnly"),
                       new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                       new DescriptionAttribute("This property determines whether the end user can change the value of the control. If this property is set to true, the user will not be able to change the rating value."));

                    b.AddCustomAttributes("RatingDisplayPrecision", Categories.AppearanceAttribute,
                        new DisplayNameAttribute("RatingDisplayPrecision"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the precision for visualizing the value of the control."));

                    b.AddCustomAttributes("RatingSelectionMode", Categories.AppearanceAttribute,
                        new DisplayNameAttribute("RatingSelectionMode"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("Gets or sets the rating selection mode so that only one item at a time is filled or all the items before it are filled as well."));

                    b.AddCustomAttributes("Orientation", Categories.AppearanceAttribute,
                       new DisplayNameAttribute("Orientation"),
                       new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                       new DescriptionAttribute("Gets or sets the orientation."));

                    // The ItemShape properties that follow all use the same pattern as the rest of
                    // this callback. Each gets a category, a display name, an order before Early
                    // and a description.
                    b.AddCustomAttributes("ItemShapeGeometry", Categories.AppearanceAttribute,
                       new DisplayNameAttribute("ItemShapeGeometry"),
                       new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                       new DescriptionAttribute("Gets or sets the item shape geometry. This shape will be used for all rating items, unless they specify their own shape."));

                    b.AddCustomAttributes("ItemShapeSelectedStyle", Categories.AppearanceAttribute,
                       new DisplayNameAttribute("ItemShapeSelectedStyle"),
                       new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                       new DescriptionAttribute("Gets or sets the item shape selected style. This is the style that defines the look of the shape for all rating items, when they are selected."));

                    b.AddCustomAttributes("ItemShapeUnselectedStyle", Categories.AppearanceAttribute,
                         new DisplayNameAttribute("ItemShapeUnselectedStyle"),
                         new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                         new DescriptionAttribute("Gets or sets the item shape unselected style. This is the style that defines the look of the shape for all rating items, when they are not selected."));

                    b.AddCustomAttributes("ItemShapeHighlightedStyle", Categories.AppearanceAttribute,
                         new DisplayNameAttribute("ItemShapeHighlightedStyle"),
                         new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                         new DescriptionAttribute("Gets or sets the item shape highlighted style. This is the style that defines the look of the shape for all rating items, when a gesture is started."));

                    b.AddCustomAttributes("ItemShapeWidth", Categories.AppearanceAttribute,
                      new DisplayNameAttribute("ItemShapeWidth"),
                      new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                      new DescriptionAttribute("Gets or sets the width of the item shape. This property sets the width of the shape for all rating items."));

                    b.AddCustomAttributes("ItemShapeHeight", Categories.AppearanceAttribute,
                      new DisplayNameAttribute("ItemShapeHeight"),
                      new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                      new DescriptionAttribute("Gets or sets the height of the item shape. This property sets the height of the shape for all rating items."));

                    // IsPanEnabled is the last rating property and, like IsReadOnly, is grouped
                    // under behavior rather than appearance.
                    b.AddCustomAttributes("IsPanEnabled", Categories.BehaviorAttribute,
                      new DisplayNameAttribute("IsPanEnabled"),
                      new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                      new DescriptionAttribute("Gets or sets a value indicating whether the rating control responds to pan gesture."));
                });
        }

        /// <summary>
        /// Queues the metadata for DateTimePicker, with Value as the default and binding property
        /// and DateTimePickerInitializer attached through FeatureAttribute. Unlike the numeric and
        /// rating registrations, these properties get a category and an order but no
        /// DescriptionAttribute. Only Culture gets a DisplayNameAttribute.
        /// </summary>
        private void RegisterDateTimePickerMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(
                typeof(DateTimePicker),
                c => {
                    c.AddCustomAttributes(ToolboxBrowsableAttribute.Yes,
                        new DefaultPropertyAttribute("Value"),
                        new FeatureAttribute(typeof(DateTimePickerInitializer)),
                        new DefaultBindingPropertyAttribute("Value"));

                    // Each PropertyOrder.CreateBefore(PropertyOrder.Early) call creates a new
                    // order token placed before Early. That puts every property listed here ahead
                    // of any property on this control ordered Early or given no order attribute.
                    c.AddCustomAttributes("Value", Categories.CommonAttribute, new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)));
                    c.AddCustomAttributes("MinValue", Categories.CommonAttribute, new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)));
                    c.AddCustomAttributes("MaxValue", Categories.CommonAttribute, new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)));
                    // DisplayValueFormat and SelectorValueFormat are two separate format
                    // properties, both in appearance. The RadTimeSpanPicker registration uses the
                    // member name SelectorFormat at the same position instead.
                    c.AddCustomAttributes("DisplayValueFormat", Categories.AppearanceAttribute, new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)));
                    c.AddCustomAttributes("SelectorValueFormat", Categories.AppearanceAttribute, new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)));
                    c.AddCustomAttributes("Culture", Categories.BehaviorAttribute, new DisplayNameAttribute("Culture"), new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)));
                    c.AddCustomAttributes("IsReadOnly", Categories.BehaviorAttribute, new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)));
                    c.AddCustomAttributes("ValueString", Categories.CommonAttribute, new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)));
                    // EmptyContent gets ObjectTypeConverter as its type converter together with
                    // AlternateContentPropertyAttribute, which tells the designer the property can
                    // hold content the way a content property does. PopupHeader on RadListPicker
                    // uses the same pair of attributes.
                    c.AddCustomAttributes("EmptyContent", Categories.CommonAttribute, new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)), new TypeConverterAttribute(typeof(ObjectTypeConverter)), new AlternateContentPropertyAttribute());
                });
        }

        /// <summary>
        /// Queues the metadata for DateTimeSelector with SelectedValue, not Value, as the default
        /// and binding property. It attaches DateTimePickerInitializer through FeatureAttribute,
        /// the same feature provider given to DateTimePicker, so both types use one designer
        /// initializer type.
        /// </summary>
        private void RegisterDateTimeSelectorMetadata(AttributeTableBuilder builder) 
        {
            builder.AddCallback(
                typeof(DateTimeSelector),
                c => {
                    c.AddCustomAttributes(ToolboxBrowsableAttribute.Yes,
                        new DefaultPropertyAttribute("SelectedValue"),
                        new FeatureAttribute(typeof(DateTimePickerInitializer)),
                        new DefaultBindingPropertyAttribute("SelectedValue"));

                    // Unlike DateTimePicker's properties, each DateTimeSelector property gets an
                    // explicit display name and a description in addition to its category and
                    // order.
                    c.AddCustomAttributes("SelectedValue", Categories.CommonAttribute,
                        new DisplayNameAttribute("SelectedValue"), 
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines the value of the DateTimeSelector control."));

                    c.AddCustomAttributes("MinValue", 
                        Categories.CommonAttribute,
                        new DisplayNameAttribute("MinValue"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines the minimum allowed value of the DateTimeSelector control, i.e. values smaller than this value cannot be selected in the control."));

                    c.AddCustomAttributes("MaxValue",
                        Categories.CommonAttribute,
                        new DisplayNameAttribute("MaxValue"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines the maximum allowed value of the DateTimeSelector control, i.e. values greater than this value cannot be selected in the control."));


                    // ValueFormat is placed in appearance, while MinValue, MaxValue and
                    // SelectedValue stay in the common category. Its description states the letter
                    // codes the selector accepts.
                    c.AddCustomAttributes("ValueFormat",
                        Categories.AppearanceAttribute,
                        new DisplayNameAttribute("ValueFormat"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines which editable parts of the date will be visible and how they will be ordered in the selector box. The editable parts are the looping selectors representing a single editable portion of a date. You can use the d, m, y characters for RadDateSelector, and h, m, t characters for RadTimeSelector to define the order and the visibility of the editable portions. For instance, the dm string implies that the day editable portion will be first, and the month editable portion will be second. No year editable portion will be displayed in this case."));

                    c.AddCustomAttributes("Culture",
                        Categories.BehaviorAttribute,
                        new DisplayNameAttribute("Culture"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property defines the culture used in the control. By default the device culture is used. If set, this property overrides the device culture."));
                });
        }

        /// <summary>
        /// Queues RadListPicker's metadata with Items as the default and binding property. Here the
        /// display names differ from the member names; for example, InlineModeThreshold is shown as
        /// Inline Mode Item Count. The first string is the member that is looked up, and the
        /// DisplayNameAttribute is only the label in the inspector.
        /// </summary>
        private void RegisterListPickerMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(typeof(RadListPicker),
                c =>
                    {
                        c.AddCustomAttributes(ToolboxBrowsableAttribute.Yes,
                                              new DefaultPropertyAttribute("Items"),
                                              new DefaultBindingPropertyAttribute("Items"));

                        // InlineModeThreshold and IsExpanded are placed in the common category.
                        // The animation, popup header, popup item template and popup animation
                        // properties that follow are all placed in appearance.
                        c.AddCustomAttributes("InlineModeThreshold",
                            Categories.CommonAttribute,
                        new DisplayNameAttribute("Inline Mode Item Count"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines the threshold after which items will be displayed in a popup."));

                        c.AddCustomAttributes("IsExpanded",
                        Categories.CommonAttribute,
                        new DisplayNameAttribute("Is Expanded"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines if the list picker is expanded or collapsed."));

                        c.AddCustomAttributes("IsAnimationEnabled",
                        Categories.AppearanceAttribute,
                        new DisplayNameAttribute("Is Animation Enabled"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines whether the list picker will expand and collapse with an animation. This property is in effect for both popup and inline mode."));

                        c.AddCustomAttributes("PopupHeaderStyle",
                        Categories.AppearanceAttribute,
                        new DisplayNameAttribute("Popup Header Style"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines the style of the popup header."));

                        // PopupHeader gets the same ObjectTypeConverter and
                        // AlternateContentPropertyAttribute pair as EmptyContent on the pickers,
                        // which fits its description of holding either a string or a UIElement.
                        c.AddCustomAttributes("PopupHeader",
                        Categories.AppearanceAttribute,
                        new DisplayNameAttribute("Popup Header"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines the header of the popup. It can contain a string or any UIElement."),
                        new TypeConverterAttribute(typeof(ObjectTypeConverter)),
                        new AlternateContentPropertyAttribute());

                        c.AddCustomAttributes("PopupHeaderTemplate",
                        Categories.AppearanceAttribute,
                        new DisplayNameAttribute("Popup Header Template"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines the header template of the popup."));

                        c.AddCustomAttributes("PopupItemTemplate",
                        Categories.AppearanceAttribute,
                        new DisplayNameAttribute("Popup Item Template"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines how each item will be visually represented."));

                        c.AddCustomAttributes("PopupOpenAnimation",
                        Categories.AppearanceAttribute,
                        new DisplayNameAttribute("Popup Open Animation"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines the animation that will be used when the popup is opened."));

                        c.AddCustomAttributes("PopupCloseAnimation",
                        Categories.AppearanceAttribute,
                        new DisplayNameAttribute("Popup Close Animation"),
                        new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)),
                        new DescriptionAttribute("This property determines the animation that will be used when the popup is closed."));

                  });
        }

        /// <summary>
        /// Queues RadCalendar's metadata with SelectedValue as the default and binding property.
        /// Most properties get only a category, with no display name, description or order
        /// attribute. That keeps this registration much thinner than those for the numeric, rating,
        /// selector and list picker controls.
        /// </summary>
        private void RegisterCalendarMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(typeof(RadCalendar),
                c =>
                {
                    c.AddCustomAttributes(ToolboxBrowsableAttribute.Yes,
                                          new DefaultPropertyAttribute("SelectedValue"),
                                          new DefaultBindingPropertyAttribute("SelectedValue"));

                    c.AddCustomAttributes("SelectableDateEnd", Categories.CommonAttribute);
                    c.AddCustomAttributes("SelectableDateStart", Categories.CommonAttribute);
                    // SelectedValue and DisplayDate get PropertyOrder.Early itself rather than a
                    // token created before it. They therefore sort ahead of calendar properties
                    // without an order attribute, which the designer treats as
                    // PropertyOrder.Default.
                    c.AddCustomAttributes("SelectedValue", Categories.CommonAttribute, new PropertyOrderAttribute(PropertyOrder.Early));
                    c.AddCustomAttributes("DisplayDate", Categories.CommonAttribute, new PropertyOrderAttribute(PropertyOrder.Early));
                    c.AddCustomAttributes("AppointmentSource", Categories.CommonAttribute);

                    // CalendarWeekRule, IsReadOnly, FirstDayOfWeek and the DisplayDateStart and
                    // DisplayDateEnd pair are grouped in behavior. SelectableDateStart and
                    // SelectableDateEnd are placed in the common category above.
                    c.AddCustomAttributes("CalendarWeekRule", Categories.BehaviorAttribute);
                    c.AddCustomAttributes("IsReadOnly", Categories.BehaviorAttribute);
                    c.AddCustomAttributes("FirstDayOfWeek", Categories.BehaviorAttribute);
                    c.AddCustomAttributes("DisplayDateStart", Categories.BehaviorAttribute);
                    c.AddCustomAttributes("DisplayDateEnd", Categories.BehaviorAttribute);

                    // The template, highlighting, month info and visibility properties are grouped
                    // in appearance, and none of them gets an order attribute.
                    c.AddCustomAttributes("ItemTemplateSelector", Categories.AppearanceAttribute);
                    c.AddCustomAttributes("ItemTemplate", Categories.AppearanceAttribute);
                    c.AddCustomAttributes("IsTodayHighlighted", Categories.AppearanceAttribute);
                    c.AddCustomAttributes("MonthInfoDisplayMode", Categories.AppearanceAttribute);
                    c.AddCustomAttributes("DayNamesVisibility", Categories.AppearanceAttribute);
                    c.AddCustomAttributes("WeekNumbersVisibility", Categories.AppearanceAttribute);
                });
        }

        /// <summary>
        /// Queues RadAutoCompleteBox's metadata with SuggestionsSource as the default and binding
        /// property. Properties get only a category, apart from two that are hidden from the
        /// property inspector, and none gets an order, display name or description.
        /// </summary>
        private void RegisterAutoCompleteBoxMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(typeof(RadAutoCompleteBox),
                c =>
                    {
                        c.AddCustomAttributes(ToolboxBrowsableAttribute.Yes,
                                              new DefaultPropertyAttribute("SuggestionsSource"),
                                              new DefaultBindingPropertyAttribute("SuggestionsSource"));

                        // The filtering, comparison, completion mode and popup close and display
                        // mode properties go in behavior. FilterKeyPath, MaxPopupHeight and
                        // SuggestionsSource go in the common category.
                        c.AddCustomAttributes("FilterDelay", Categories.BehaviorAttribute);
                        c.AddCustomAttributes("StringComparisonMode", Categories.BehaviorAttribute);
                        c.AddCustomAttributes("AutoCompleteMode", Categories.BehaviorAttribute);
                        c.AddCustomAttributes("FilterKeyPath", Categories.CommonAttribute);
                        c.AddCustomAttributes("AutoCompletePopupCloseMode", Categories.BehaviorAttribute);

                        c.AddCustomAttributes("MaxPopupHeight",
                                              Categories.CommonAttribute);

                        c.AddCustomAttributes("AutoCompletePopupDisplayMode",
                                              Categories.BehaviorAttribute);

                        // BrowsableAttribute.No hides FilterKeyProvider and FilteredSuggestions
                        // from the property inspector only; it does not stop them being set in
                        // XAML or code.
                        c.AddCustomAttributes("FilterKeyProvider",
                            BrowsableAttribute.No);

                        c.AddCustomAttributes("FilteredSuggestions",
                            BrowsableAttribute.No);

                        // SuggestionsSource is both the default property and the default binding
                        // property set on the type above, and here it is also placed in the common
                        // category.
                        c.AddCustomAttributes("SuggestionsSource",
                            Categories.CommonAttribute);

                        // SuggestionItemTemplate is the only RadAutoCompleteBox property placed in
                        // the appearance category.
                        c.AddCustomAttributes("SuggestionItemTemplate",
                            Categories.AppearanceAttribute);
                    });
        }

        private void RegisterDataFormMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(typeof(RadDataForm), c =>
            {
            });
        }

        /// <summary>
        /// Queues RadTimeSpanPicker's metadata, matching DateTimePicker's registration property for
        /// property with two exceptions. The type-level call adds no FeatureAttribute, and the
        /// selector format member is SelectorFormat rather than SelectorValueFormat.
        /// </summary>
        private void RegisterTimeSpanPickerMetadata(AttributeTableBuilder builder)
        {
            builder.AddCallback(typeof(RadTimeSpanPicker),
                c =>
                {
                    // Value is the default and binding property here, as it is for DateTimePicker,
                    // RadNumericUpDown and RadRating.
                    c.AddCustomAttributes(ToolboxBrowsableAttribute.Yes,
                                          new DefaultPropertyAttribute("Value"),
                                          new DefaultBindingPropertyAttribute("Value"));

                    c.AddCustomAttributes("Value", Categories.CommonAttribute, new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)));
                    c.AddCustomAttributes("MinValue", Categories.CommonAttribute, new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)));
                    c.AddCustomAttributes("MaxValue", Categories.CommonAttribute, new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)));
                    c.AddCustomAttributes("DisplayValueFormat", Categories.AppearanceAttribute, new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)));
                    c.AddCustomAttributes("SelectorFormat", Categories.AppearanceAttribute, new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)));
                    // Culture is the only RadTimeSpanPicker property given a DisplayNameAttribute,
                    // and it is placed in behavior together with IsReadOnly.
                    c.AddCustomAttributes("Culture", Categories.BehaviorAttribute, new DisplayNameAttribute("Culture"), new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)));
                    c.AddCustomAttributes("IsReadOnly", Categories.BehaviorAttribute, new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)));
                    c.AddCustomAttributes("ValueString", Categories.CommonAttribute, new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)));
                    // EmptyContent gets ObjectTypeConverter and AlternateContentPropertyAttribute
                    // in the same way as on DateTimePicker, so both pickers treat it as alternate
                    // content in the designer.
                    c.AddCustomAttributes("EmptyContent", Categories.CommonAttribute, new PropertyOrderAttribute(PropertyOrder.CreateBefore(PropertyOrder.Early)), new TypeConverterAttribute(typeof(ObjectTypeConverter)), new AlternateContentPropertyAttribute());
                });
        }
    }
}
